/*
 * Drives the player's cue for a pool game. Each frame, scroll-rect velocity, mouse states from
 * InputOutput and clicks on balls turn the cue pivot and pull the slider back, and the pullback
 * becomes a 0–1 force. Each physics step, TryCalculateShot sphere-casts from the cue ball along
 * the aim, draws the aim, deflection and target-ball lines, and hands a provisional Impulse to the
 * PhysicsManager. WaitAndStartShot is reached from the UI shot event, a mouse release, the stretch
 * slider or the AI handler. It animates the cue forward, builds the final impulse, saves it for
 * replay, sends it when this side has network control, and calls PhysicsManager.StartShot.
 * Physics, AI and shot-ended callbacks then reset the cue, cameras and ball-in-hand state for the
 * next turn, while the inShot and inMove flags block aiming and repeated starts.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BallPool;
using BallPool.Mechanics;
using NetworkManagement;
using BallPool.AI;
using System.Threading.Tasks;

namespace BallPool
{
    public class ShotController : MonoBehaviour
    {
        /// <summary>
        /// Bit mask for a single layer index; only the ball-click raycast in IsBallClicked uses it.
        /// </summary>
        int layerMask = (1 << 18);

        /// <summary>
        /// Picks between the first-person and third-person input branches in ControlIn3D and
        /// InputOutput_OnMouseState.
        /// </summary>
        public enum CueControlType
        {
            FirstPerson,
            ThirdPerson
        }

        /// <summary>
        /// Input phase of the cue: ControlIn3D sets it on Down and Up and branches on it for Press
        /// and Move events. Shot starts on mouse-up accept only Non, TargetingAtTargetBall and
        /// StretchCue.
        /// </summary>
        public enum CueStateType : int
        {
            Non,
            TargetingAtCueBall,
            TargetingAtTargetBall,
            TargetingFromTop,
            StretchCue,
        }

        /// <summary>
        /// Static, so it is shared by every instance; while it is false, InputOutput_OnMouseState
        /// returns before storing the mouse state or moving the cue.
        /// </summary>
        public static bool canControl = true;
        public CueControlType cueControlType;

        /// <summary>
        /// Layers the desktop third-person raycast may hit when the cue is turned toward the mouse
        /// pointer.
        /// </summary>
        [SerializeField] private LayerMask cueThirdPersonControlMask;

        /// <summary>
        /// Rebuilt each frame in CueUpdate as scroll-rect horizontal velocity times
        /// CurrentAimSpeed, and zeroed on mouse Down. A non-zero value turns the pivot and drops
        /// smoothTime to 0.
        /// </summary>
        [SerializeField] private float RotatesSpeed = 0f;
        bool _mouseState;
        public Vector3 screenSpace;
        public Vector3 offset;

        public bool CheckisRotating = false;
        [SerializeField] private float CurrentRotatesSpeed;
        [SerializeField] private float MaxRotatesSpeed;
        /// <summary>
        /// Copied from the cue's control metadata in SetCueValue, clamped between 0.5 and 1.
        /// </summary>
        [SerializeField] private float SpinMultiplyer;
        [SerializeField] private float SpinSpeed;

        /// <summary>
        /// Cue power computed in SetCueValue and copied into cueBallMaxVelocity, so it caps the
        /// speed used for every non-AI impulse.
        /// </summary>
        [SerializeField] private float Strength;

        [SerializeField] private float DropChance;
        /// <summary>
        /// Cue ball speed at full force; SetCueValue overwrites it with Strength whenever the
        /// equipped cue has metadata.
        /// </summary>
        [SerializeField] private float cueBallMaxVelocity;
        /// <summary>
        /// Speed at full force for AI shots, read through maxAIVelocity by the AI end handler.
        /// </summary>
        [SerializeField] private float cueBallMaxVelocityAI = 8f;
        /// <summary>
        /// Base value that SetCueValue adds the player and cue strength bonuses to before clamping.
        /// </summary>
        [SerializeField] private float cueBallMinVelocity = 5f;

        /// <summary>
        /// Speed used instead of the normal maximum when jumpFactor is 1 and the cue is raised
        /// steeply enough (see maxVelocity).
        /// </summary>
        [SerializeField] private float cueBallJumpVelocity;
        [SerializeField] private float rotationSpeed3D;
        [SerializeField] private float rotationSpeed2D;
        /// <summary>
        /// Lowest pitch the cue-reset routine will bring the vertical cue down to; maxVelocity also
        /// uses it with maxVertical to normalise pitch.
        /// </summary>
        [SerializeField] public float minVertical;
        [SerializeField] private float maxVertical;
        [SerializeField] private AnimationCurve rotationSpeedCurve;
        /// <summary>
        /// Scale applied to mouse screen speed when the tip offset is dragged across the cue ball
        /// face in the TargetingAtCueBall state.
        /// </summary>
        [SerializeField] private float targetingDisplacementSpeed;
        /// <summary>
        /// Scale applied to mouse screen speed when a drag changes the slider pullback.
        /// </summary>
        [SerializeField] private float cueSlideSpeed;
        [Header("CUE AIM SETTINGS")]
        [Space(10)]
        [SerializeField] private float TargetlineLength;
        /// <summary>
        /// Length of the aim sphere cast and of the straight line drawn when it hits nothing.
        /// SetAimLines sets it from remote settings or cue accuracy and raises it to the configured
        /// minimum.
        /// </summary>
        [SerializeField] private float line2Length;
        /// <summary>
        /// Length factor of the cue ball's deflection or cushion-reflection line drawn from the
        /// ghost-ball point.
        /// </summary>
        [SerializeField] private float lineLengthTargetBall;
        /// <summary>
        /// Largest pullback, in slider local units. Force is -cueSliderDisplacementZ divided by
        /// this value, clamped to 0..1, so half the maximum pullback gives force 0.5.
        /// </summary>
        [SerializeField] private float cueSlidingMaxDisplacement;
        /// <summary>
        /// Read from the cue ball's SphereCollider in Awake. It is the sphere-cast radius for the
        /// aim and grab raycasts and the bound for the tip offset on the ball.
        /// </summary>
        public float cueBallRadius;
        public float cueBallRadiusMultiplier;

        /// <summary>
        /// Physics side of a shot: receives provisional and final impulses and raises the start,
        /// end, pocket-exit and replay events handled here.
        /// </summary>
        public BallPool.Mechanics.PhysicsManager physicsManager;
        [SerializeField] private GameManager gameManager;
        [SerializeField] private AightBallPoolAIManager aiManager;
        [SerializeField] private GameUIController uiController;

        /// <summary>
        /// Created in Awake with AddComponent, then used only by PhysicsManager_OnStartShot to play
        /// the hit sound at a volume equal to the force.
        /// </summary>
        AudioSource cueHitBall;
        [SerializeField] AudioClip hitBallClip;

        /// <summary>
        /// Sound of the cue sliding, scrubbed to follow the force slider in CueSlideSoundStart.
        /// </summary>
        [SerializeField] private AudioSource CueSlideSound;

        [SerializeField] private float BreakAccuracy = 0.1f;
        /// <summary>
        /// 0 or 1, set by OnJumpToggle; multiplies the Lerp factor in maxVelocity and
        /// maxAIVelocity, so the jump speed applies only while it is 1.
        /// </summary>
        private float jumpFactor = 0;

        [SerializeField] private Transform cameraThirdPersonPosition;

        [SerializeField] GameObject CueAimImage;

        [Header("V CAMERAS")]
        [Space(10)]
        public CinemachineVirtualCamera shotCam;

        public CinemachineVirtualCamera shotCam2;
        public CinemachineVirtualCamera AFTER_SHOT_CAM;

        public CinemachineVirtualCamera CUE_CAM;

        public CinemachineVirtualCamera CUE_CAM2;

        public CinemachineVirtualCamera CUE_CAM3;

        /// <summary>
        /// Transposer of shotCam, fetched in GetCameraSettings.
        /// </summary>
        public CinemachineTransposer ShotCAMTransposer;

        public CinemachineVirtualCamera TOP_CAM2;

        public CinemachineVirtualCamera TOP_CAM;

        public CinemachineVirtualCamera MoveCueBallCam;

        /// <summary>
        /// CUE_CAM components and their offsets as first read in GetCameraSettings. CueUpdate
        /// rebuilds the live offsets from these start values every frame, so they must be captured
        /// before any change.
        /// </summary>
        public CinemachineComposer cueCamComposer;
        public CinemachineTransposer cueCamTransposer;

        public Vector3 CamComposerStartPos;
        public Vector3 CamTransposerStartPos;

        /// <summary>
        /// Same cached components and start offsets for CUE_CAM2.
        /// </summary>
        public CinemachineComposer cueCamComposer2;
        public CinemachineTransposer cueCamTransposer2;

        public Vector3 CamComposerStartPos2;
        public Vector3 CamTransposerStartPos2;
        [Header("TABLE AND CUE")]
        [Space(10)]
        [SerializeField] private Quaternion cueVerticalStartRotation;

        /// <summary>
        /// Box the cue ball is kept inside while the table is open: random AI placement and in-hand
        /// placement are clamped into it.
        /// </summary>
        public Transform firstMoveSpace;
        /// <summary>
        /// Box for the whole playing cloth. Balls that are reactivated, and in-hand positions on a
        /// table that is not open, are clamped into it.
        /// </summary>
        [SerializeField] private Transform clothSpace;
        [SerializeField] private Camera cueCamera;

        /// <summary>
        /// Pivot yaw buffer; not read by the methods shown.
        /// </summary>
        float cameraPivotRotationY;
        /// <summary>
        /// Pitch in degrees that a vertical drag in first-person simple control gives the cue.
        /// </summary>
        [SerializeField] public float cameraRotationZ;

        /// <summary>
        /// Tip offset on the cue ball face. In TargetingAtCueBall it follows the drag and is
        /// clamped to a disk of cueBallRadius; SetCueTargetingPosition sets it from a normalised
        /// point.
        /// </summary>
        public Vector3 cueDisplacementOnBall = Vector3.zero;

        public CueStateType cueStateType = CueStateType.Non;

        /// <summary>
        /// Cue ball model; its listener carries the collider, rigidbody and transform that physics
        /// moves, and its position anchors the cue pivot.
        /// </summary>
        public BallPool.Mechanics.Ball cueBall;
        /// <summary>
        /// Ghost object dragged around while the ball is in hand. Its position becomes the cue ball
        /// position when the player confirms the placement.
        /// </summary>
        public GameObject cueBallPositionSetter;
        public Animator cueBallPositionAnim;
        [SerializeField] private Transform hand;
        [SerializeField] private GameObject handText;
        [SerializeField] TMPro.TextMeshProUGUI ballInHandIndicatorText;

        public GameObject placeBallButton;
        [SerializeField] private Button mainCameraToggleButton;
        /// <summary>
        /// False until MoveCueBall has run once for the current in-hand placement. Until then,
        /// leaving ball-in-hand is refused, and the main camera button stays disabled outside
        /// online matches.
        /// </summary>
        public bool isPlacedTable = false;

        [Header("CUE AIM lines")]
        [Space(10)]
        [SerializeField] public LineRenderer cueBallSimpleLine;
        [SerializeField] public LineRenderer targetBallSimpleLine;

        [SerializeField] public LineRenderer CueReflectLine;

        /// <summary>
        /// Two side lines drawn 0.2 units left and right, along world X, of the target line's end
        /// point.
        /// </summary>
        [SerializeField] private LineRenderer[] targetBallLines;

        /// <summary>
        /// Chooses the simple first-person branch in ControlIn3D.
        /// </summary>
        private bool isSimpleControl = true;

        /// <summary>
        /// Last slider position written by a pullback. The targeting methods restore it after the
        /// slider is zeroed while the tip position is chosen.
        /// </summary>
        private Vector3 savedCueSliderLocalPosition;

        /// <summary>
        /// Shot strength from 0 to 1, derived from the pullback. Values of 0.03 or less never start
        /// a shot or set the provisional impulse.
        /// </summary>
        public float force;

        /// <summary>
        /// Per-frame copy of force, written at the start of CueUpdate.
        /// </summary>
        public float Currentforce;

        /// <summary>
        /// Marker placed at the ghost-ball point the aim line ends at. Shown only when aim lines
        /// are enabled, and hidden once the shot starts.
        /// </summary>
        [SerializeField] private Transform ballChecker;
        [SerializeField] private MeshRenderer ballCheckerRenderer;

        /// <summary>
        /// World position of the cue tip (cueDisplacement). TryCalculateShot refreshes it, and it
        /// is the contact point of every impulse built here.
        /// </summary>
        [SerializeField] public Vector3 shotPoint;
        [SerializeField] public Vector3 shotSpin;

        [SerializeField] public Vector3 shotPointAddedSpin;
        /// <summary>
        /// shotPoint as it was 0.3 seconds after SetControl started.
        /// </summary>
        [SerializeField] public Vector3 CenterCueshotPoint;

        /// <summary>
        /// 2D targeting helper; Resset is called whenever the tip offset is cleared after a shot or
        /// when time runs out.
        /// </summary>
        [SerializeField] private Targeting2DManager targeting2DManager;

        /// <summary>
        /// Scroll rect whose horizontal velocity turns the cue in CueUpdate. UpdateAimBarUI points
        /// it at either the shown or the hidden rect.
        /// </summary>
        [SerializeField] ScrollRect CueRotator;
        [SerializeField] ScrollRect CueRotatorShown;
        [SerializeField] ScrollRect CueRotatorHidden;

        [SerializeField] GameObject BallClicker;

        [SerializeField] GameObject BallInHandButtonSelected;
        [SerializeField] GameObject BallInHandButton;

        /// <summary>
        /// Normalised screen direction of the cue's forward, captured on Down in third-person
        /// desktop control. StretchCue drags are projected onto it.
        /// </summary>
        Vector3 cueForwardInScreen;

        /// <summary>
        /// Snapshot compared by the changed property; RessetChanged rewrites it.
        /// </summary>
        Vector3 oldShotPoint;

        Vector3 oldCueBallPosition;
        float oldForce;
        Vector3 oldForward;

        [SerializeField] RectTransform CueBallPositionSetter;

        /// <summary>
        /// When true, a mouse release or leaving TargetingAtCueBall sets the UI back to 2D through
        /// CameraToggle and clears the flag.
        /// </summary>
        bool from2D;
        /// <summary>
        /// Set the first time a desktop drag pulls the slider past -0.2, and then used to disable
        /// the shot cameras only once.
        /// </summary>
        public bool HasPulledCueBack = false;
        /// <summary>
        /// True while a first-person drag is pulling the cue back. Turning or the forward stroke in
        /// WaitAndStartShot clear it.
        /// </summary>
        public bool PulledCueBack = false;
        public bool IsTurningCue = false;
        /// <summary>
        /// While true, CheckCuePosition lowers the cue pitch each physics step; touching the ball
        /// or reaching minVertical clears it.
        /// </summary>
        public bool IsResetingCue = false;
        public bool BallGrabbed = false;
        public bool ShotWasTaken = false;

        /// <summary>
        /// Set by the StretchCue slider handler. While it is true, mouse events other than Up and
        /// Down return early, and on mobile an Up with enough force fires the shot.
        /// </summary>
        [SerializeField]
        bool stretchCue = false;

        [SerializeField]
        Slider forceSlider = null;

        /// <summary>
        /// Drag handle for the cue; OnEnableControl resets it and StretchCue calls TakeShot on it.
        /// </summary>
        public DragCue CueDragger;

        [SerializeField] Text haveReplayText = null;

        /// <summary>
        /// Text shown when the online opponent has not signalled readiness within 2 seconds (see
        /// SetControl).
        /// </summary>
        [SerializeField] Text waitingOpponent;

        /// <summary>
        /// Set when AI calculation starts; lets the UI shot event start a shot even in
        /// shot-on-mouse-up mode.
        /// </summary>
        [SerializeField] private bool shotFromAI;

        /// <summary>
        /// True while the power control is held (StartCuePower and StopCuePower). It drives the
        /// slide sound and stops mouse Down and Press from aiming.
        /// </summary>
        [SerializeField] public bool TakingShot = false;

        public float moveSpeed = 3f;
        public float turnSpeed = 3f;
        public float angleLimit = 5f;

        public float height = 1f;

        public bool waitForRotation = true;

        /// <summary>
        /// 0.25 while the cue is not turning, 0 while it is; CueUpdate recomputes it each frame.
        /// </summary>
        public float smoothTime = .25f;
        Vector3 velocity = Vector3.zero;
        /// <summary>
        /// Multiplier on fixedDeltaTime per frame in RotateToFaceBall, which sets how fast the turn
        /// toward a clicked ball finishes.
        /// </summary>
        private readonly float cueToBallSpeed = 15f;

        /// <summary>
        /// Single-bit layer masks built in Awake from layer names. They are combined with | for the
        /// sphere casts and ball reactivation.
        /// </summary>
        public int clothLayer { get; set; }
        public int boardLayer { get; set; }
        public int ballLayer { get; set; }
        public int cueBallLayer { get; set; }
        public int PocketLayer { get; set; }

        /// <summary>
        /// Pullback of the slider in its local Z. It is never positive and is clamped to
        /// [-cueSlidingMaxDisplacement, 0] wherever drags change it.
        /// </summary>
        public float cueSliderDisplacementZ { get; private set; } = 0.0f;

        /// <summary>
        /// Unit direction of the drawn target-ball line. TryCalculateShot zeroes it each time and
        /// sets it only when the aim hits a ball.
        /// </summary>
        public Vector3 targetBallSavedDirection { get; private set; } = Vector3.zero;

        /// <summary>
        /// Ball the aim line currently hits, or null; cleared and set alongside
        /// targetBallSavedDirection.
        /// </summary>
        public BallListener tragetBallListener { get; set; }

        /// <summary>
        /// Set as soon as a shot is requested and cleared once WaitAndStartShot has handed the
        /// impulse to physics. While it is set, aiming, aim recalculation and a second start are
        /// blocked.
        /// </summary>
        public bool inShot { get; private set; } = false;

        /// <summary>
        /// Set with inShot but cleared only when the shot has ended. While it is set, ball-in-hand
        /// cannot toggle and TryCalculateShot skips its final SetImpulse.
        /// </summary>
        public bool inMove { get; private set; } = false;

        /// <summary>
        /// Set when the AI has posed the cue and control was re-enabled so the player fires the
        /// shot; cleared by shot, time-out and turn resets.
        /// </summary>
        public bool activateAfterCalculateAI { get; private set; } = false;

        /// <summary>
        /// True while the cue ball is being placed by hand; this blocks aiming, aim recalculation
        /// and shots, and sends mouse events to GrabBall.
        /// </summary>
        public bool ballInHand { get; private set; } = false;

        /// <summary>
        /// Last mouse state that passed the filters in InputOutput_OnMouseState; StretchCue reads
        /// it to reset the slider after a release.
        /// </summary>
        MouseState mouseState;

        /// <summary>
        /// Marks that the AI produced the current shot, so DecreaseAICount can charge it once and
        /// clear it.
        /// </summary>
        bool useAI;

        public event System.Action OnEndCalculateAI = null;
        public event System.Action OnSelectBall = null;
        public event System.Action OnUnselectBall = null;

        public Vector3 TargetLinePosition { get; private set; }

        /// <summary>
        /// Set when the opponent picks the cue ball up and cleared when they set it down;
        /// UpdateFromNetwork reapplies the ball state only while it is set.
        /// </summary>
        public bool canUpdateBallFromNetwork { get; set; } = false;

        /// <summary>
        /// Last cue transform values reported by cueChanged; Awake seeds them from the rig.
        /// </summary>
        private float cuePivotLocalRotationY;
        [SerializeField] private float cueVerticalLocalRotationX;
        private Vector2 cueDisplacementLocalPositionXY;
        private float cueSliderLocalPositionZ;

        /// <summary>
        /// Compares the pivot yaw, the vertical pitch, the tip offset XY and the slider Z with the
        /// last snapshot, using exact float equality. On any difference it stores the new values
        /// and returns true, so a second read with no movement returns false.
        /// </summary>
        public bool cueChanged
        {
            get
            {
                if (cuePivotLocalRotationY != CurrentPlayerController.cuePivot.localRotation.eulerAngles.y ||
                    cueVerticalLocalRotationX != CurrentPlayerController.cueVertical.localRotation.eulerAngles.x ||
                    cueDisplacementLocalPositionXY != new Vector2(CurrentPlayerController.cueDisplacement.localPosition.x, CurrentPlayerController.cueDisplacement.localPosition.y) ||
                    cueSliderLocalPositionZ != CurrentPlayerController.cueSlider.localPosition.z)
                {
                    cuePivotLocalRotationY = CurrentPlayerController.cuePivot.localRotation.eulerAngles.y;
                    cueVerticalLocalRotationX = CurrentPlayerController.cueVertical.localRotation.eulerAngles.x;
                    cueDisplacementLocalPositionXY = new Vector2(CurrentPlayerController.cueDisplacement.localPosition.x, CurrentPlayerController.cueDisplacement.localPosition.y);
                    cueSliderLocalPositionZ = CurrentPlayerController.cueSlider.localPosition.z;
                    return true;
                }
                return false;
            }
        }

        private Vector3 ballPosition;
        Vector3 chackPosition;
        /// <summary>
        /// True when the cue ball has moved more than a tenth of its radius from the last checked
        /// position. With radius 0.03 the threshold is 0.003. A true result also stores the new
        /// position, so later reads measure from there.
        /// </summary>
        public bool ballChanged
        {
            get
            {
                if (Vector3.Distance(chackPosition, cueBall.position) > 0.1f * cueBall.radius)
                {
                    chackPosition = cueBall.position;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Smoothed ball position, reset to the cue ball's position whenever the ball is placed or
        /// a shot ends.
        /// </summary>
        private Vector3 smoothBallPosition;

        /// <summary>
        /// Impulse decoded from the opponent's replay-start message, kept for WaitAndStartShot.
        /// </summary>
        private Mechanics.Impulse impulseFromNetwork;

        /// <summary>
        /// Always false while the component is disabled. Otherwise it compares the shot point, the
        /// force, the slider forward and the cue ball position with the snapshot and, like
        /// cueChanged, stores the new values when it reports a change. TryCalculateShot checks it
        /// when not forced.
        /// </summary>
        public bool changed
        {
            get
            {
                if (!enabled)
                {
                    return false;
                }
                if (oldShotPoint != shotPoint ||
                    oldForce != force ||
                    oldForward != CurrentPlayerController.cueSlider.forward ||
                    oldCueBallPosition != cueBall.position)
                {
                    oldShotPoint = shotPoint;
                    oldForce = force;
                    oldForward = CurrentPlayerController.cueSlider.forward;
                    oldCueBallPosition = cueBall.position;
                    return true;
                }
                return false;
            }
        }

        [Header("AIM SETTINGS")]
        public Toggle FineAimToggler;
        public Toggle AimBarToggler;

        bool UsingFineAim = false;


        /// <summary>
        /// Normal aim speed, multiplied by the touch sensitivity setting to give CurrentAimSpeed.
        /// </summary>
        [SerializeField]
        float AimSpeed;

        /// <summary>
        /// Aim speed used as it is, without sensitivity scaling, while fine aim is on.
        /// </summary>
        [SerializeField]
        float AimSpeedFine;

        /// <summary>
        /// Speed factor that turns scroll velocity into cue rotation in CueUpdate.
        /// </summary>
        [SerializeField]
        float CurrentAimSpeed;
        [Space(15)]
        [SerializeField]
        Quaternion CurrentRot;
        [SerializeField]
        Quaternion CheckRots;
        [SerializeField]
        public bool IsRoatingVert = false;
        [SerializeField]
        Vector3 lookPos;
        Vector3 BallClickPos;

        [SerializeField]
        public float LastCuePos;

        [SerializeField]
        float CueliftTime = 0;

        /// <summary>
        /// Seconds of slide clip per unit of slider value, computed in Start.
        /// </summary>
        [SerializeField]
        float CueSlideTime = 0;
        [SerializeField]
        float CueAudioTime = 0;
        [SerializeField]
        float CurrentCueAudioTime = 0;
        /// <summary>
        /// Clip time that matches the current slider value; CueSlideSoundStart plays up to it and
        /// then parks there.
        /// </summary>
        [SerializeField]
        float CueSlideTime2 = 0;

        /// <summary>
        /// End point used only for the debug line drawn from the target ball.
        /// </summary>
        public Vector3 LastBallLinePosition;
        Vector3 BallLineStartPosition;
        Quaternion BallLineStartROT;

        /// <summary>
        /// True while the aim sphere cast is hitting a ball, false once it hits a cushion, a pocket
        /// or nothing.
        /// </summary>
        bool LineTouchingBall = false;

        /// <summary>
        /// Preview impulse rebuilt in every Update from the tip position, with a floor of half
        /// strength.
        /// </summary>
        public Impulse ImpulseSimulate;
        public Vector3 forceVectorSimulate;

        [SerializeField]
        int currentLineCheckNumber = 0;
        [SerializeField]
        int lastLineCheckNumber = 0;

        public float moveCueSpeed;

        Vector3 LastPostions;

        /// <summary>
        /// Handle of the running RotateToFaceBall coroutine. It is stopped before a new click
        /// starts another one, so two turns never fight over the pivot.
        /// </summary>
        private Coroutine lastrOTRoutine;
        [SerializeField]
        private bool HitTarget1 = false;
        [SerializeField]
        private bool HitTarget2 = false;

        /// <summary>
        /// Active cue rig. cuePivot sits at the cue ball and carries yaw, cueVertical carries
        /// pitch, cueDisplacement is the tip offset and cueSlider moves along local Z for the
        /// pullback. Almost every method here reads or writes it.
        /// </summary>
        public SetPlayer CurrentPlayerController;
        /// <summary>
        /// Rig disabled when SetPlayerAndCameras switches to another player's rig.
        /// </summary>
        public SetPlayer DefaultPlayerController;


        /// <summary>
        /// Id of the ball the aim line last hit.
        /// </summary>
        public int BallListenerID;

        /// <summary>
        /// Pending ToggleAimLine coroutine. A new ToggleAimLines call stops it, so only the latest
        /// request takes effect.
        /// </summary>
        Coroutine AimLineCO = null;


        [SerializeField]
        float LineTangent;

        [SerializeField]
        Vector3 CueBallResetPosition;

        bool _opponenIsReadToPlay;

        [SerializeField] Image aimLineToggleImage;
        [SerializeField] Image aimLineToggleImageHighlight;
        [SerializeField] Sprite aimLineOffImage;
        [SerializeField] Sprite aimLineOnImage;
        /// <summary>
        /// Whether the visible aim bar is used; read from the PlayerPrefs key "isAimBarEnabled" in
        /// Awake, where a missing key reads as 0, meaning off.
        /// </summary>
        bool isAimBarOn = false;

        public GameObject placeBallArea;
        Vector3 targetPosition;
        Plane plane;
        int shotNumber = 0;
        public float currentdis = 0;
        /// <summary>
        /// Handle of the SwitchCam coroutine. OnEnable stops it before ResetCameras so a delayed
        /// priority change cannot undo the reset.
        /// </summary>
        Coroutine CurrentCamSwitch;
        float cueBallCheckBallDistance;
        /// <summary>
        /// Upper bound for the distance from the cue ball to the aim marker.
        /// </summary>
        public float cueBallCheckBallDistanceMax;
        /// <summary>
        /// Timer and duration for the turn toward a clicked ball, both in the scaled units used by
        /// RotateToFaceBall.
        /// </summary>
        float cueToBallElapsedTime = 0.0f;
        float cueToBallFullTime = 0;
        /// <summary>
        /// The pitch angle divided by (maxVertical - minVertical) is turned into 0 or 1 with a 0.7
        /// threshold, so the Lerp returns either the normal maximum or the jump speed. With min 0,
        /// max 60 and pitch 45 the ratio is 0.75, and with jumpFactor 1 the jump speed is used.
        /// </summary>
        float maxVelocity
        {
            get
            {
                float your_normalize_float = CurrentPlayerController.cueVertical.localRotation.eulerAngles.x / (maxVertical - minVertical) > 0.7f ? 1.0f : 0.0f;
                return Mathf.Lerp(cueBallMaxVelocity, cueBallJumpVelocity, jumpFactor * your_normalize_float);

            }
        }
        /// <summary>
        /// Same 0.7 pitch threshold as maxVelocity, but the base is cueBallMaxVelocityAI; used only
        /// when the AI result is turned into an impulse.
        /// </summary>
        float maxAIVelocity
        {
            get
            {
                float your_normalize_float = CurrentPlayerController.cueVertical.localRotation.eulerAngles.x / (maxVertical - minVertical) > 0.7f ? 1.0f : 0.0f;
                return Mathf.Lerp(cueBallMaxVelocityAI, cueBallJumpVelocity, jumpFactor * your_normalize_float);

            }
        }

        /// <summary>
        /// Read-only view of the current rotation speed.
        /// </summary>
        public float CurrentRotateSpeed { get { return RotatesSpeed; } }

        [SerializeField]
        public bool FirstShotTaken { get; private set; } = false;
        /// <summary>
        /// Remembers that the camera was in 3D when the ball was picked up, so placing the ball
        /// toggles it back.
        /// </summary>
        public bool was3D;

        /// <summary>
        /// True only around the camera toggle that ToggleBallInHand makes, so camera code can tell
        /// that switch apart from a user toggle.
        /// </summary>
        public bool revertingTo3D = false;

        /// <summary>
        /// Spectators skip all setup. Other players get cached camera components, layer masks and
        /// cue snapshots, and this object subscribes to the UI, physics and AI events. Replay mode
        /// disables the controller and listens only to the replay shot events.
        /// </summary>
        private void Awake()
        {
            if (ModeSelector.IsSpectating) return;
            // Must run before anything reads the camera start offsets, since CueUpdate builds
            // every camera offset from them.
            GetCameraSettings();

            targetBallSavedDirection = Vector3.zero;
            useAI = false;
            activateAfterCalculateAI = false;
            cueBallRadius = cueBall.listener.col.GetComponent<SphereCollider>().radius;
            // Each mask holds one bit for the named layer, so masks can be joined with | in the
            // casts.
            clothLayer = 1 << LayerMask.NameToLayer("Cloth");
            boardLayer = 1 << LayerMask.NameToLayer("Board");
            ballLayer = 1 << LayerMask.NameToLayer("Ball");
            cueBallLayer = 1 << LayerMask.NameToLayer("CueBall");
            PocketLayer = 1 << LayerMask.NameToLayer("Pocket");
            waitingOpponent.enabled = false;

            canUpdateBallFromNetwork = false;
            ballPosition = cueBall.position;
            smoothBallPosition = cueBall.position;
            cuePivotLocalRotationY = CurrentPlayerController.cuePivot.localRotation.eulerAngles.y;
            cueVerticalLocalRotationX = CurrentPlayerController.cueVertical.localRotation.eulerAngles.x;
            cueDisplacementLocalPositionXY = new Vector2(CurrentPlayerController.cueDisplacement.localPosition.x, CurrentPlayerController.cueDisplacement.localPosition.y);
            cueSliderLocalPositionZ = CurrentPlayerController.cueSlider.localPosition.z;
            targetPosition = transform.position;

            // Horizontal plane at the configured height.
            plane = new Plane(Vector3.up, new Vector3(0, height, 0));

            // Stores the quaternion x component of the starting pitch.
            LastCuePos = CurrentPlayerController.cueVertical.localRotation.x;

            inShot = false;
            inMove = false;

            mouseState = MouseState.Down;

            // With follow set, the UI starts the shot directly. Otherwise the shot needs the
            // controller enabled (or Practice), idle physics, no shot in progress and force above
            // 0.03, and in shot-on-up mode it must come from the AI. Force is recomputed from the
            // pullback first: -0.15 of a 0.3 maximum gives 0.5.
            uiController.OnShot += follow =>
            {
                activateAfterCalculateAI = false;
                if (follow)
                {
                    inShot = true;
                    inMove = true;
                    shotFromAI = false;
                    // Started by name so that UndoShot's StopCoroutine("WaitAndStartShot") can
                    // cancel it.
                    StartCoroutine("WaitAndStartShot");
                }
                else if (enabled || ModeSelector.MatchType == MatchTypeSelected.Practice)
                {
                    if (!physicsManager.inMove)
                    {
                        force = Mathf.Clamp01(-cueSliderDisplacementZ / cueSlidingMaxDisplacement);
                        cueStateType = CueStateType.Non;
                        if (!inShot && force > 0.03f)
                        {
                            if (!uiController.shotOnUp || shotFromAI)
                            {
                                inShot = true;
                                inMove = true;
                                shotFromAI = false;
                                StartCoroutine("WaitAndStartShot");
                            }
                        }
                    }
                }
            };

            // Replay: the cue and hand UI are hidden and the component is disabled, so shots come
            // only from replay playback.
            if (ModeSelector.MatchType == MatchTypeSelected.Replay)
            {
                physicsManager.OnStartShot += Replay_PhysicsManager_OnStartShot;
                physicsManager.OnEndShot += Replay_PhysicsManager_OnEndShot;

                hand.gameObject.SetActive(false);
                handText.SetActive(false);
                BallInHandButtonSelected.SetActive(false);
                BallInHandButton.SetActive(false);
                placeBallButton.SetActive(false);
                enabled = false;
                physicsManager.replayManager.GetReplayDataCount();

                ballChecker.gameObject.SetActive(false);
            }
            else
            {
                // Aim lines follow the global game setting from the start.
                if (!GameModeSettings.instance.IsAimLineEnabled)
                {
                    cueBallSimpleLine.enabled = false;
                    CueReflectLine.enabled = false;
                    targetBallSimpleLine.enabled = false;
                }
                else
                {
                    this.cueBallSimpleLine.enabled = true;
                    this.CueReflectLine.enabled = true;
                    this.targetBallSimpleLine.enabled = true;

                }


                isAimBarOn = PlayerPrefs.GetInt("isAimBarEnabled") == 1;
                UpdateAimBarUI();

                isPlacedTable = false;
                ballInHand = false;
                // Seeds the changed snapshot, so the first comparison is against the starting
                // pose.
                RessetChanged();
                from2D = false;

                savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;


                physicsManager.OnStartShot += PhysicsManager_OnStartShot;
                physicsManager.OnBallExitFromPocket += PhysicsManager_OnBallExitFromPocket;
                aiManager.OnStartCalculateAI += AIManager_OnStartCalculateAI;
                aiManager.OnEndCalculateAI += AIManager_OnEndCalculateAI;

                // Audio source created here for the cue-hit sound; playOnAwake is off so it stays
                // silent until PhysicsManager_OnStartShot.
                cueHitBall = gameObject.AddComponent<AudioSource>();
                cueHitBall.playOnAwake = false;


                // Online only: the opponent's replay-start message carries the impulse that starts
                // the mirrored shot.
                if (BallPoolGameLogic.isOnLine)
                {
                    physicsManager.OnSaveEndStartReplay += PhysicsManager_OnSaveEndStartReplay;
                }

                // Shot-ended callbacks from the game manager reset the cue and table for the next
                // turn.
                if (BallPoolGameManager.Instance != null)
                    BallPoolGameManager.Instance.OnShotEnded += BallPoolGameManager_instance_OnShotEnded;
            }
        }

        /// <summary>
        /// Runs whenever control is turned on, usually at the start of a turn. It clears shot
        /// flags, hides aim lines, may reset the cue ball, puts the pivot on the ball, re-enables
        /// sliders, rebuilds ball-in-hand UI, resets cameras and cue stats, and schedules the lines
        /// to reappear.
        /// </summary>
        private void OnEnable()
        {
            inShot = false;
            ToggleAimLines(false,0);

            // A cue ball whose listener has alreadyadded set is put back on the cloth before the
            // pivot is moved onto it.
            if (cueBall.listener.alreadyadded) { ResetCueBall(); }

            inMove = false;
            CurrentPlayerController.cuePivot.position = cueBall.position;


            forceSlider.enabled = true;

            CueRotator.horizontal = true;
            CueRotatorHidden.horizontal = true;
            CueRotatorShown.horizontal = true;

            TakingShot = false;

            CurrentPlayerController.poolPlayerPos.NewShotCue();
            CurrentPlayerController.AfterShotCameraAim.position = CurrentPlayerController.cueHolder.position;
            CurrentPlayerController.AfterShotCameraAim.eulerAngles = CurrentPlayerController.cueHolder.eulerAngles;

            BallInHandButtonSelected.SetActive(false);
            BallInHandButton.SetActive(false);
            handText.SetActive(false);
            placeBallButton.SetActive(false);
            CueBallPositionSetter.localPosition = Vector3.zero;

            // While the game state says the ball is in hand, the hand hint and button are shown.
            // Outside online play, the place-ball button also appears until the ball has been
            // placed.
            if (AightBallPoolGameLogic.gameState.cueBallInHand)
            {
                BallInHandButton.SetActive(true);
                hand.gameObject.SetActive(true);
                handText.SetActive(true);
                if (isPlacedTable == false && ModeSelector.MatchType != MatchTypeSelected.online)
                {
                    placeBallButton.SetActive(true);
                }
            }

            // Stops a camera switch that may still be pending from the last shot, so its delayed
            // priority changes cannot override ResetCameras.
            if (CurrentCamSwitch != null)
            {
                StopCoroutine(CurrentCamSwitch);
            }
            ResetCameras();

            // Added here and removed in OnDisable, so the mouse handler runs only while the
            // controller is enabled and is never subscribed twice.
            InputOutput.OnMouseState += InputOutput_OnMouseState;
            SetCueValue();

            // The pitch starts lowering now; ReturnCueVert sets the flag again after 0.5 seconds
            // and re-enables the cue's contact checks.
            IsResetingCue = true;
            StartCoroutine(ReturnCueVert());


            LastBallLinePosition = Vector3.zero;
            LastPostions = Vector3.zero;
            ShowLines();
        }
        /// <summary>
        /// Turns off the cue contact checks, the force slider and the rotation scroll rects, then
        /// unsubscribes from mouse events and hides the game controls.
        /// </summary>
        private void OnDisable()
        {
            if (CurrentPlayerController != null) { CurrentPlayerController.CueRadiusCheck.enabled = false; CurrentPlayerController.CueCheck.enabled = false; }

            if (forceSlider != null)
            {
                forceSlider.enabled = false;
            }
            if (CueRotator.horizontal || CueRotatorHidden.horizontal || CueRotatorShown.horizontal)
            {
            CueRotator.horizontal = false;
            CueRotatorHidden.horizontal = false;
            CueRotatorShown.horizontal = false;
            }

            InputOutput.OnMouseState -= InputOutput_OnMouseState;
            gameManager.ToggleControls(false);
        }
        /// <summary>
        /// Sets the aim speed and slide volume. CueSlideTime is clip length divided by the slider
        /// maximum: a 2-second clip with maximum 1 gives 2 seconds per unit, so slider 0.5 maps to
        /// 1 second. SetControl also starts here.
        /// </summary>
        void Start()
        {
            FineAimToggler.isOn = false;
            CurrentAimSpeed = AimSpeed * GameModeSettings.instance.TouchSensitivity;
            CueSlideSound.volume = AudioManager.instance.SoundVolume / 2;
            CueSlideTime = CueSlideSound.clip.length / forceSlider.maxValue;
            StartCoroutine(SetControl());

            if (isAimBarOn)
            {
                ToggleAimBar();
            }
        }

        /// <summary>
        /// Keeps the ball-in-hand button visible, rebuilds the preview impulse, sets whether the
        /// camera button can be used, then runs cue input and ball-click handling.
        /// </summary>
        void Update()
        {

            if (AightBallPoolGameLogic.gameState.cueBallInHand)
                if (!BallInHandButton.activeSelf)
                {
                    BallInHandButton.SetActive(true);
                }

            // The direction keeps the horizontal part of the slider's forward and only half its
            // vertical part, then normalises. Forward (0,-0.6,0.8) becomes (0,-0.3,0.8), about
            // (0,-0.35,0.94). At force 0.1 or less the preview uses half strength instead of the
            // real force.
            if (force > 0.1f)
            {
                forceVectorSimulate = force * (maxVelocity * physicsManager.ballMass) * (Vector3.ProjectOnPlane(CurrentPlayerController.cueSlider.forward, Vector3.up) + 0.5f * Vector3.Project(CurrentPlayerController.cueSlider.forward, Vector3.up)).normalized;
            }
            else
            {
                forceVectorSimulate = 0.5f * (maxVelocity * physicsManager.ballMass) * (Vector3.ProjectOnPlane(CurrentPlayerController.cueSlider.forward, Vector3.up) + 0.5f * Vector3.Project(CurrentPlayerController.cueSlider.forward, Vector3.up)).normalized;
            }
            ImpulseSimulate = new Impulse(shotPoint, forceVectorSimulate);

            // Outside online play the camera toggle is usable only after the cue ball is placed;
            // online it is always usable.
            if(ModeSelector.MatchType != MatchTypeSelected.online)
            {
                if (!isPlacedTable)
                {
                    mainCameraToggleButton.interactable = false;
                }
                else if (isPlacedTable)
                {
                    mainCameraToggleButton.interactable = true;
                }
            }
            else
            {
                mainCameraToggleButton.interactable = true;
            }

            CueUpdate();

            CheckBallClicked();

        }
        /// <summary>
        /// Lowers the cue pitch in physics steps, then recomputes the aim whenever this side
        /// controls the cue and is neither shooting nor holding the ball.
        /// </summary>
        private void FixedUpdate()
        {

            CheckCuePosition();

            if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
            {
                if (!inShot && !ballInHand)
                {
                    TryCalculateShot(true);
                }
            }
        }


        /// <summary>
        /// While IsResetingCue is set and the pitch is above minVertical, the new pitch is the
        /// rotation's x component minus 0.2 times fixedDeltaTime, clamped to [minVertical, 70]. It
        /// is applied as an Euler X angle only when this side controls the cue.
        /// </summary>
        private void CheckCuePosition()
        {
            if (CurrentPlayerController == null) { return; }
            // Contact with a ball ends the reset at once, so the cue stops lowering as soon as it
            // touches.
            if (CurrentPlayerController.CueCheck.IsTouchingBall || CurrentPlayerController.CueRadiusCheck.IsTouchingBall)
            {
                if (IsResetingCue == true) { IsResetingCue = false; }
            }

            if (IsResetingCue == true && CurrentPlayerController.cueVertical.localEulerAngles.x > minVertical)
            {
                float x = CurrentPlayerController.cueVertical.localRotation.x - 0.2f * Time.fixedDeltaTime;
                x = Mathf.Clamp(x, minVertical, 70f);
                if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
                {
                    CurrentPlayerController.cueVertical.localRotation = Quaternion.Euler(x, 0, 0);
                }
            }
            else if (IsResetingCue == true && CurrentPlayerController.cueVertical.localEulerAngles.x <= minVertical)
            {
                IsResetingCue = false;
            }


        }
        /// <summary>
        /// On a fresh click that is not over UI, and online only when this side has control, a ball
        /// hit by the click raycast makes the cue turn to face it. Nothing happens while the ball
        /// is in hand.
        /// </summary>
        private void CheckBallClicked()
        {
            if (!IsBallClick()) { return; }
            if (ModeSelector.MatchType == MatchTypeSelected.online)
            {
                if (!BallPoolGameLogic.controlInNetwork)
                { return; }

            }
            if (IsBallClicked() == true && !ballInHand)
            {
                // Stops a previous turn, if any, so only the newest click steers the pivot.
                if (lastrOTRoutine != null)
                {
                    StopCoroutine(lastrOTRoutine);
                }

                // Turning the marker off and on restarts it, so it replays at the new spot even if
                // it is still active from an earlier click.
                BallClicker.SetActive(false);
                BallClicker.SetActive(true);
                BallClicker.transform.position = new Vector3(BallClickPos.x, BallClicker.transform.position.y, BallClickPos.z);



                AudioManager.instance.playOnce("ballselect");

                // Flattens the look vector and drops the quaternion's x and z, so the pivot turns
                // only around the vertical axis.
                lookPos.y = 0;
                Quaternion q = Quaternion.LookRotation(lookPos);
                q.z = 0;
                q.x = 0;


                CurrentRot = q;

                lastrOTRoutine = StartCoroutine(RotateToFaceBall());

            }
        }
        /// <summary>
        /// Raycasts from the current UI camera through the mouse against layerMask. A hit counts
        /// only when the collider is tagged "Ball", and then the look vector and the ball's
        /// position are stored for CheckBallClicked.
        /// </summary>
        private bool IsBallClicked()
        {
            RaycastHit hit;
            if (Physics.Raycast(GameUIController.Instance.CurrentCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, layerMask))
            {
                if (hit.collider.CompareTag("Ball"))
                {

                    lookPos = hit.point - CurrentPlayerController.cuePivot.transform.position;
                    BallClickPos = hit.collider.transform.position;


                    return true;
                }
                else
                {
                    return false;
                }
            }
            else { return false; }
        }
        /// <summary>
        /// Duration is the turn angle divided by 120, clamped to 0.3–1.5: 90 degrees gives 0.75, 20
        /// degrees gives 0.3. The timer grows by fixedDeltaTime × 15 per frame, 0.3 with a 0.02
        /// step, so 0.75 ends on the third frame, where Lerp's clamped factor reaches 1. The aim is
        /// recomputed each frame.
        /// </summary>
        IEnumerator RotateToFaceBall()
        {
            cueToBallElapsedTime = 0;
            cueToBallFullTime = Mathf.Clamp(Vector3.Angle(lookPos, CurrentPlayerController.cuePivot.transform.forward) / 120, 0.3f, 1.5f);

            yield return new WaitForSeconds(0.01f);

            while (cueToBallElapsedTime < cueToBallFullTime)
            {

                cueToBallElapsedTime += Time.fixedDeltaTime * cueToBallSpeed;
                CurrentPlayerController.cuePivot.rotation = Quaternion.Lerp(CurrentPlayerController.cuePivot.rotation, CurrentRot, cueToBallElapsedTime / cueToBallFullTime);
                TryCalculateShot(true);

                yield return null;
            }
        }

        /// <summary>
        /// Per-frame cue work called from Update: it mirrors the force, scrubs the slide sound
        /// while power is held, moves both cue cameras with the pitch and turns the pivot from
        /// scroll velocity.
        /// </summary>
        public void CueUpdate()
        {
            Currentforce = force;
            if (TakingShot)
            {
                CueSlideSoundStart();
            }

            if (RotatesSpeed == 0) { smoothTime = 0.25f; } else { smoothTime = 0f; }
            IsBallClick();
            if (CurrentPlayerController == null) { return; }
            if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
            {
                // Only while the cue is not touching a ball, and only on the side that controls
                // it.
                if (CurrentPlayerController.CueCheck.IsTouchingBall == false && CurrentPlayerController.cueVertical.eulerAngles.x >= 0)
                {
                    // Up to 5 degrees of pitch the first camera keeps its start offset. Above that
                    // it drops by pitch/120 in Y and pitch/250 in Z, so 30 degrees gives -0.25 and
                    // -0.12, and Z is then kept between 0.15 and the start value.
                    if (CurrentPlayerController.cueVertical.localEulerAngles.x <= 5.0f)
                    { cueCamTransposer.m_FollowOffset = new Vector3(0, CamTransposerStartPos.y, CamTransposerStartPos.z); }
                    else { cueCamTransposer.m_FollowOffset = new Vector3(0, CamTransposerStartPos.y + (-CurrentPlayerController.cueVertical.eulerAngles.x / 120), CamTransposerStartPos.z + (-CurrentPlayerController.cueVertical.eulerAngles.x / 250)); }
                    cueCamComposer.m_TrackedObjectOffset = new Vector3(0, Mathf.Clamp(cueCamComposer.m_TrackedObjectOffset.y, CamComposerStartPos.y, 5), 0);
                    cueCamTransposer.m_FollowOffset = new Vector3(0, cueCamTransposer.m_FollowOffset.y, Mathf.Clamp(cueCamTransposer.m_FollowOffset.z, 0.15f, CamTransposerStartPos.z));

                    // The second camera moves back by pitch/140 and aims higher by pitch/200. At
                    // 28 degrees that is +0.2 and 0.14; aim height is clamped to 0–0.6 and
                    // distance to 0.6–1.2.
                    cueCamTransposer2.m_FollowOffset = new Vector3(0, CamTransposerStartPos2.y, CamTransposerStartPos2.z + (CurrentPlayerController.cueVertical.eulerAngles.x / 140));
                    cueCamComposer2.m_TrackedObjectOffset = new Vector3(0, CurrentPlayerController.cueVertical.eulerAngles.x / 200, 0);
                    cueCamComposer2.m_TrackedObjectOffset = new Vector3(0, Mathf.Clamp(cueCamComposer2.m_TrackedObjectOffset.y, 0, 0.6f), 0);
                    cueCamTransposer2.m_FollowOffset = new Vector3(0, cueCamTransposer2.m_FollowOffset.y, Mathf.Clamp(cueCamTransposer2.m_FollowOffset.z, 0.6f, 1.2f));
                }
            }


            if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
            {
                if (!inShot && !ballInHand)
                {
                    // Scroll velocity times aim speed gives degrees per second after the 0.2
                    // factor. Velocity 500 at aim speed 1 turns the pivot 100 degrees per second.
                    // Roll is zeroed afterwards so repeated turns about the pivot's up axis cannot
                    // tilt it.
                    RotatesSpeed = CueRotator.velocity.x * CurrentAimSpeed;

                    if (RotatesSpeed != 0.00f)
                    {
                        CurrentPlayerController.cuePivot.Rotate(CurrentPlayerController.cuePivot.up, RotatesSpeed * 0.2f * Time.deltaTime);
                        CurrentPlayerController.cuePivot.localEulerAngles = new Vector3(CurrentPlayerController.cuePivot.localEulerAngles.x, CurrentPlayerController.cuePivot.localEulerAngles.y, 0f);
                    }
                }
            }

        }

        /// <summary>
        /// True only on the frame the left button goes down, and only when the pointer is not over
        /// blocking UI.
        /// </summary>
        private bool IsBallClick()
        {
            return Input.GetMouseButtonDown(0) && !IsPointerOverUIObject();
        }
        /// <summary>
        /// True if the mouse is over UI, or if touch i has just begun over UI.
        /// </summary>
        public static bool IsPointerOverGameObject(int i)
        {
            if (EventSystem.current.IsPointerOverGameObject()) {  return true; }
            if (Input.touchCount > 0 && Input.touches[i].phase == TouchPhase.Began && EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Raycasts every UI element under the mouse; EventSystem sorts the results so index 0 is
        /// the topmost. Any hit blocks world input, except when the topmost hit's raycaster is
        /// named "Cue Rotate Hidden" or "PlaceBallArea", so clicks through those areas reach the
        /// table.
        /// </summary>
        public static bool IsPointerOverUIObject()
        {

            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);


            if (results.Count > 0)
            {
                if (results[0].module.name  == "Cue Rotate Hidden" || results[0].module.name == "PlaceBallArea")
                {
                    return false;
                }
            }

            return results.Count > 0;
        }
        /// <summary>
        /// Called when control of the cue changes. It shows controls and aim lines when it is the
        /// local player's turn (or Practice or Arcade) and aims the cue at a ball. It sets enabled,
        /// which runs OnEnable or OnDisable, and zeroes the force. It leaves ball-in-hand and
        /// restarts SetControl. When control is removed, it resets the cue pose 1.5 seconds later.
        /// </summary>
        public void OnEnableControl(bool value)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // calls that arrive after destruction stop here.
            if (this == null)
            {
                return;
            }
            if (ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade || AightBallPoolPlayer.mainPlayer.myTurn)
            {
                gameManager.ToggleControls(true);

                // The 4000 ms delay becomes 4 whole seconds inside ToggleAimLines.
                if (GameModeSettings.instance.IsAimLineEnabled)
                {
                    ToggleAimLines(true, 4000);
                }
                else
                {
                    ToggleAimLines(false, 0);
                }
            }

            // Online on the local turn the aim waits 0.1 seconds, so it runs after the state
            // changes above; otherwise it aims now for the opponent's balls.
            if (ModeSelector.MatchType == MatchTypeSelected.online && AightBallPoolPlayer.mainPlayer.myTurn)
            {
                StartCoroutine(StartLookTowardsBallDelay());
            }
            else
            {
                LookTowardsBall(false);
            }


            this.enabled = value;

            cueStateType = CueStateType.Non;

            if (CueDragger) CueDragger.ResetPos();


            // Slider and force return to zero before SetCueValue rebuilds the cue stats.
            forceSlider.value = 0.0f;
            force = 0.0f;
            SetCueValue();

            SetAimLines();

            // Without control, every ball-in-hand and placement control is hidden.
            if (!value)
            {
                hand.gameObject.SetActive(false);
                handText.SetActive(false);
                BallInHandButtonSelected.SetActive(false);
                BallInHandButton.SetActive(false);
                placeBallButton.SetActive(false);
            }
            if (ballInHand)
            {
                UnselectBall();
            }
            if (cueStateType == CueStateType.TargetingAtCueBall)
            {
                RessetFromTargetingAtCueBall();
            }

            StartCoroutine(SetControl());

            if (!value)
            {
                StartCoroutine(ActivateCue());
            }
        }

        /// <summary>
        /// Puts the cue back into its new-shot pose 1.5 seconds after control is removed.
        /// </summary>
        IEnumerator ActivateCue()
        {
            yield return new WaitForSeconds(1.5f);

            CurrentPlayerController.poolPlayerPos.NewShotCue();
        }

        /// <summary>
        /// Swaps in a new cue rig and hides the default one. Cameras are retargeted 0.5 seconds
        /// later through Invoke by method name.
        /// </summary>
        public void SetPlayerAndCameras(SetPlayer s)
        {
            CurrentPlayerController = s;
            DefaultPlayerController.gameObject.SetActive(false);
            Invoke("SetCameras", 0.5f);
            CurrentPlayerController.poolPlayerPos.NewShotCue();
        }

        /// <summary>
        /// Points the three cue cameras and the after-shot camera at the new rig. Each enabled
        /// camera is switched off and on so it restarts with the new targets, and the cue models
        /// are reloaded after 1 second.
        /// </summary>
        private void SetCameras()
        {
            CUE_CAM.m_Follow = CurrentPlayerController.cueHolder;
            CUE_CAM2.m_Follow = CurrentPlayerController.cueHolder;
            CUE_CAM3.m_Follow = CurrentPlayerController.cueHolder;

            CUE_CAM.m_LookAt = CurrentPlayerController.cueHolder;
            CUE_CAM2.m_LookAt = CurrentPlayerController.cueHolder;
            CUE_CAM3.m_LookAt = CurrentPlayerController.cueHolder;

            AFTER_SHOT_CAM.m_Follow = CurrentPlayerController.AfterShotCameraAim;
            AFTER_SHOT_CAM.LookAt = CurrentPlayerController.AfterShotCameraAim;

            if (CUE_CAM.enabled) { CUE_CAM.enabled = false; CUE_CAM.enabled = true; }
            if (CUE_CAM2.enabled) { CUE_CAM2.enabled = false; CUE_CAM2.enabled = true; }
            if (CUE_CAM3.enabled) { CUE_CAM3.enabled = false; CUE_CAM3.enabled = true; }


            gameManager.CueLoader.LoadCuesDelayed(1f);

        }

        /// <summary>
        /// Caches the composer and transposer of the cue cameras and their start offsets, which
        /// CueUpdate uses as the baseline for all later offsets.
        /// </summary>
        void GetCameraSettings()
        {
            cueCamComposer = CUE_CAM.GetCinemachineComponent<CinemachineComposer>();
            CamComposerStartPos = cueCamComposer.m_TrackedObjectOffset;
            cueCamTransposer = CUE_CAM.GetCinemachineComponent<CinemachineTransposer>();
            CamTransposerStartPos = cueCamTransposer.m_FollowOffset;

            ShotCAMTransposer = shotCam.GetCinemachineComponent<CinemachineTransposer>();

            cueCamComposer2 = CUE_CAM2.GetCinemachineComponent<CinemachineComposer>();
            CamComposerStartPos2 = cueCamComposer2.m_TrackedObjectOffset;
            cueCamTransposer2 = CUE_CAM2.GetCinemachineComponent<CinemachineTransposer>();
            CamTransposerStartPos2 = cueCamTransposer2.m_FollowOffset;
        }

        /// <summary>
        /// Inclusive range test that accepts the bounds in either order: IsBetween(5, 10, 0) and
        /// IsBetween(5, 0, 10) are both true.
        /// </summary>
        public bool IsBetween(float testValue, float bound1, float bound2)
        {
            if (bound1 > bound2) { return (testValue >= bound2) && (testValue <= bound1); }
            return (testValue >= bound1) && (testValue <= bound2);
        }

        /// <summary>
        /// Only waits three physics steps.
        /// </summary>
        public IEnumerator RotateOnBallClick()
        {
            yield return new WaitForSeconds(3 * Time.fixedDeltaTime);
        }

        /// <summary>
        /// Runs each frame while power is held. The slider value times CueSlideTime gives the
        /// target clip time, 0.5 × 2 = 1 second. Until the playhead is within 5 ms of the target
        /// the clip plays forward; after that it is set to the target and paused, so the sound
        /// follows the pull.
        /// </summary>
        private void CueSlideSoundStart()
        {
            if (forceSlider)
            {
                CueSlideTime2 = forceSlider.value * CueSlideTime;
            }

            CueAudioTime = CueSlideSound.time;

            if (CueSlideSound.time < CueSlideTime2 - 0.005f)
            {
                if (!CueSlideSound.isPlaying)
                {
                    CueSlideSound.Play();
                }

                if (CueSlideSound.time < CueSlideTime2)
                {
                    CueSlideSound.pitch = 1;
                }
                else
                {
                    CueSlideSound.pitch = -1;
                }
            }
            else
            {
                CueSlideSound.time = CueSlideTime2;
                CueSlideSound.Pause();
            }
        }

        /// <summary>
        /// Sets CheckisRotating for i == 0 when this player may act (offline, or online on their
        /// turn); any other i, or the opponent's turn, clears it.
        /// </summary>
        public void SetRoation(int i)
        {
            if ((ModeSelector.MatchType == MatchTypeSelected.online && AightBallPoolPlayer.mainPlayer.myTurn) == true || ModeSelector.MatchType != MatchTypeSelected.online)
            {

                if (i == 0)
                {
                    CheckisRotating = true;
                }
                else
                {
                    CheckisRotating = false;
                }
            }
            else
            {
                CheckisRotating = false;
            }

        }

        /// <summary>
        /// Fine aim uses AimSpeedFine without touch-sensitivity scaling; the choice is saved under
        /// the PlayerPrefs key "FineAim".
        /// </summary>
        public void ToggleAim()
        {
            if (FineAimToggler.isOn)
            {
                CurrentAimSpeed = AimSpeedFine;
                PlayerPrefs.SetInt("FineAim", 1);
            }
            else
            {
                CurrentAimSpeed = AimSpeed * GameModeSettings.instance.TouchSensitivity;
                PlayerPrefs.SetInt("FineAim", 0);
            }

        }

        public void ToggleAimBar()
        {
            isAimBarOn = !isAimBarOn;
            PlayerPrefs.SetInt("isAimBarEnabled", isAimBarOn ? 1 : 0); // Save the toggle state as 1 (on) or 0 (off)
            UpdateAimBarUI();
        }
        /// <summary>
        /// Shows one of the two rotation scroll rects and points CueRotator at it, so CueUpdate
        /// reads the visible one; the toggle icon matches the state.
        /// </summary>
        void UpdateAimBarUI()
        {
            CueRotatorHidden.gameObject.SetActive(!isAimBarOn);
            CueRotatorShown.gameObject.SetActive(isAimBarOn);
            CueRotator = isAimBarOn ? CueRotatorShown : CueRotatorHidden;

            if (!isAimBarOn)
            {
                aimLineToggleImage.sprite = aimLineOffImage;
                aimLineToggleImageHighlight.sprite = aimLineOffImage;
            }
            else
            {
                aimLineToggleImage.sprite = aimLineOnImage;
                aimLineToggleImageHighlight.sprite = aimLineOnImage;
            }
        }

        /// <summary>
        /// In 2D it flips both top-down cameras, and in 3D both cue cameras. With exactly one of
        /// each pair enabled this swaps them, and the one left enabled is recorded as current in
        /// GameUIController.
        /// </summary>
        public void ToggleCueCam()
        {
            if (!GameUIController.Instance.is3D)
            {
                TOP_CAM2.enabled = !TOP_CAM2.enabled;
                TOP_CAM.enabled = !TOP_CAM.enabled;
                if (TOP_CAM2.enabled)
                {
                    GameUIController.Instance.CurrentTOP_DOWNCam = TOP_CAM2;
                }
                else
                {
                    GameUIController.Instance.CurrentTOP_DOWNCam = TOP_CAM;
                }
            }
            else
            {
                CUE_CAM2.enabled = !CUE_CAM2.enabled;
                CUE_CAM.enabled = !CUE_CAM.enabled;


                if (CUE_CAM2.enabled)
                {
                    GameUIController.Instance.CurrentCam = CUE_CAM2;
                }
                else
                {
                    GameUIController.Instance.CurrentCam = CUE_CAM;
                }
            }
        }

        /// <summary>
        /// Waits delay seconds, then sets the three aim lines and the marker to the requested
        /// state; a shot in progress always forces them off.
        /// </summary>
        public IEnumerator ToggleAimLine(bool enables, int delay)
        {
            yield return new WaitForSeconds(delay);

            if (inShot)
            {
                enables = false;
            }
            if (enables && ballInHand)
            {
                yield return null;
            }
            if (!GameModeSettings.instance.IsAimLineEnabled)
            {
                yield return null;
            }

            cueBallSimpleLine.enabled = enables;
            CueReflectLine.enabled = enables;
            targetBallSimpleLine.enabled = enables;
            ballChecker.gameObject.SetActive(enables);
        }

        /// <summary>
        /// The delay is in milliseconds and is integer-divided into whole seconds: 4000 gives 4,
        /// 3500 gives 3 and 999 gives 0. The 10 ms await continues on Unity's main thread, so the
        /// destroyed check and coroutine calls are valid. The previous pending toggle is stopped
        /// first.
        /// </summary>
        public async void ToggleAimLines(bool enables, int delay)
        {
            await Task.Delay(10);
            if (this == null)
            {
                return;
            }
            if (AimLineCO != null)
            {
                StopCoroutine(AimLineCO);
            }
            AimLineCO = StartCoroutine(ToggleAimLine(enables, delay / 1000));
        }

        /// <summary>
        /// Sets aim-line lengths. With remote settings they come from the stat values; otherwise
        /// they come from the equipped cue's accuracy metadata and the player's accuracy. Both are
        /// raised to the game's minimums.
        /// </summary>
        private void SetAimLines()
        {
            if (!GameModeSettings.instance.IsAimLineEnabled)
            {
                cueBallSimpleLine.enabled = false;
                CueReflectLine.enabled = false;
                targetBallSimpleLine.enabled = false;
            }

            if (GameModeSettings.instance.SPStatsSettings != null)
            {
                if (GameModeSettings.instance.SPStatsSettings.UseRemoteSettings)
                {
                    // Stat divided by 20, times 0.25, clamped: a value of 80 gives 1.0.
                    line2Length = Mathf.Clamp(GameModeSettings.instance.SPStatsSettings.Cue / 20 * 0.25f, 0.8f, 2f);
                    lineLengthTargetBall = Mathf.Clamp(GameModeSettings.instance.SPStatsSettings.Player / 20 * 0.25f, 0.25f, 1f);
                    DropChance = GameModeSettings.instance.SPStatsSettings.Karma;
                }
                else
                {
                    if (InventoryManager.Instance.CurrentNFTCue.metadata != null)
                    {
                        // int.Parse then /20 is integer division, so accuracy 90 becomes 4 and
                        // then 1.0, inside the 0.8–2 clamp.
                        line2Length = Mathf.Clamp(int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["accuracy"].ToString()) / 20 * 0.25f, 0.8f, 2f);
                    }
                    lineLengthTargetBall = Mathf.Clamp(AccountProfile.instance.Playeratrrib.Accuracy / 20 * 0.25f, 0.25f, 1f);
                }
            }

            if (line2Length < GameModeSettings.instance.MinimumAimLineLength)
            {
                line2Length = GameModeSettings.instance.MinimumAimLineLength;
            }
            if (TargetlineLength < GameModeSettings.instance.MinimumAimTargetLineLength)
            {
                TargetlineLength = GameModeSettings.instance.MinimumAimTargetLineLength;
            }
        }

        /// <summary>
        /// Only an equipped cue with metadata changes the stats. Strength is the minimum speed plus
        /// player, level and cue bonuses, clamped to the game's cue power range. It becomes the
        /// full-force velocity. Aim lines are refreshed in every case.
        /// </summary>
        public void SetCueValue()
        {
            if (InventoryManager.Instance.CurrentNFTCue.metadata != null)
            {
                // The cue's strength metadata goes through int.Parse and integer /20, so 55 adds
                // 2.
                Strength = Mathf.Clamp(cueBallMinVelocity + (AccountProfile.instance.Playeratrrib.strength / 20 + AccountProfile.instance.PlayerStats.PlayerLevel / 100 + int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["strength"].ToString()) / 20), GameModeSettings.instance.MinCuePower, GameModeSettings.instance.MaxCuePower);
                cueBallMaxVelocity = Strength;
                SpinSpeed = (AccountProfile.instance.Playeratrrib.Control / 20 + int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["control"].ToString()) / 20) * 0.5f;
                // Integer /100 gives 0 below 100 and 1 at 100, so after the clamp the multiplier
                // is 0.5 or 1.
                SpinMultiplyer = Mathf.Clamp(int.Parse(InventoryManager.Instance.CurrentNFTCue.metadata["control"].ToString()) / 100, 0.5f, 1f);
            }
            SetAimLines();
        }

        /// <summary>
        /// Runs when the opponent's shot arrives. The impulse is decoded only when control comes
        /// from the network, and the shot starts by name so UndoShot can stop it.
        /// </summary>
        private void PhysicsManager_OnSaveEndStartReplay(string impulse)
        {
            if (BallPoolGameLogic.controlFromNetwork)
            {
                impulseFromNetwork = NetworkManagement.DataManager.ImpulseFromString(impulse);
                StartCoroutine("WaitAndStartShot");
            }
        }

        private void Replay_PhysicsManager_OnStartSave()
        {
        }

        private void Replay_PhysicsManager_OnStartShot()
        {
        }

        /// <summary>
        /// Moves to the next replay and wraps to 0 after the last. With 3 replays, 0 goes to 1, 1
        /// to 2, and 2 back to 0; with a single replay it always stays 0.
        /// </summary>
        private void Replay_PhysicsManager_OnEndShot()
        {
            int replayNumber = uiController.replayNumberValue;
            int replayCount = physicsManager.replayManager.GetReplayDataCount();
            if (replayCount != 1 && replayNumber < replayCount - 1)
            {
                replayNumber++;
            }
            else
            {
                replayNumber = 0;
            }
            Debug.LogWarning("replayNumber " + replayNumber + "  " + replayCount);
            uiController.SetReplayNumber(replayNumber, replayCount == 1);
        }

        /// <summary>
        /// After 100 ms it shows controls and aim lines on the local turn or in Practice and
        /// Arcade, and hides the lines otherwise. 500 ms later it disables the after-shot camera,
        /// so the aiming cameras take over.
        /// </summary>
        private async void ShowLines()
        {
            await Task.Delay(100);
            if (ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade || AightBallPoolPlayer.mainPlayer.myTurn)
            {
                gameManager.ToggleControls(true);

                if (GameModeSettings.instance.IsAimLineEnabled)
                {
                    ToggleAimLines(true, 3500);
                }
                else
                {
                    ToggleAimLines(false, 0);
                }
            }
            else
            {
                ToggleAimLines(false, 0);
            }

            await Task.Delay(500);
            if (AFTER_SHOT_CAM != null)
            {
                AFTER_SHOT_CAM.enabled = false;
            }
        }

        /// <summary>
        /// After half a second it restarts the pitch reset, re-centres the pivot on the cue ball
        /// and re-enables the two contact checks.
        /// </summary>
        private IEnumerator ReturnCueVert()
        {
            yield return new WaitForSeconds(0.5f);
            IsResetingCue = true;
            CurrentPlayerController.cuePivot.position = cueBall.position;
            CurrentPlayerController.CueRadiusCheck.enabled = true;
            CurrentPlayerController.CueCheck.enabled = true;
        }

        private IEnumerator StartLookTowardsBallDelay()
        {
            yield return new WaitForSeconds(0.1f);
            LookTowardsBall(true);
        }

        /// <summary>
        /// The first call only sets FirstShotTaken. After that, nine-ball aims at the ball whose
        /// index is NextBallToPot, and other modes aim at the nearest ball the player may hit. Only
        /// yaw is kept, and the aim is recomputed after the closest-ball turn.
        /// </summary>
        public void LookTowardsBall(bool Ismain)
        {
            if (FirstShotTaken)
            {
                if (ModeSelector.GameMode == GameModeSelected.nine)
                {
                    Transform nextBall = gameManager.balls[AightBallPoolGameLogic.gameState.NextBallToPot].transform;
                    Quaternion lookRotation = Quaternion.LookRotation(nextBall.position - CurrentPlayerController.cuePivot.transform.position, Vector3.up);
                    CurrentPlayerController.cuePivot.localRotation = lookRotation;
                    CurrentPlayerController.cuePivot.localEulerAngles = new Vector3(0, CurrentPlayerController.cuePivot.localEulerAngles.y, 0);
                    return;
                }

                Transform closestBall = GetClosestBall(gameManager.balls, Ismain);
                if (closestBall)
                {
                    Quaternion lookRotation = Quaternion.LookRotation(closestBall.position - CurrentPlayerController.cuePivot.transform.position, Vector3.up);
                    CurrentPlayerController.cuePivot.localRotation = lookRotation;
                    CurrentPlayerController.cuePivot.localEulerAngles = new Vector3(0, CurrentPlayerController.cuePivot.localEulerAngles.y, 0);
                    TryCalculateShot(true);
                }
            }
            else
            {
                FirstShotTaken = true;
            }
        }

        /// <summary>
        /// Measures from the position of gameManager.balls[0]. It skips id 0, potted balls and
        /// balls getBall rejects, and keeps the nearest; it returns null when none qualify.
        /// </summary>
        private Transform GetClosestBall(BallPool.Mechanics.Ball[] aLLBalls, bool mainPlyer)
        {
            Debug.Log("ShotController:: GetClosestBall() so white ball and stick look towards it");
            Transform closestBall = null;
            float closestDistance = Mathf.Infinity;
            Vector3 cueBallPosition = gameManager.balls[0].transform.position;
            foreach (BallPool.Mechanics.Ball ball in aLLBalls)
            {
                if (ball.id != 0 && !ball.BeenPotted && getBall(ball.id, mainPlyer))
                {
                    float distance = Vector3.Distance(ball.position, cueBallPosition);
                    if (distance < closestDistance)
                    {
                        closestBall = ball.transform;
                        closestDistance = distance;
                    }
                }
            }
            return closestBall;
        }

        /// <summary>
        /// Practice and Arcade accept every ball. Otherwise solids are ids 1–7 and stripes 9–15. A
        /// player with no group yet accepts every ball, and 8 counts when isBlack is set. A stripes
        /// player gets true for 12 and false for 3.
        /// </summary>
        private bool getBall(int i, bool mainP)
        {
            if (ModeSelector.MatchType == MatchTypeSelected.Practice || ModeSelector.MatchType == MatchTypeSelected.Arcade)
            {
                return true;
            }
            if (mainP && AightBallPoolPlayer.mainPlayer.isSolids && i > 0 && i < 8)
            {
                return true;
            }
            if (mainP && AightBallPoolPlayer.mainPlayer.isStripes && i > 8 && i < 16)
            {
                return true;
            }
            if (!mainP && AightBallPoolPlayer.otherPlayer.isSolids && i > 0 && i < 8)
            {
                return true;
            }
            if (!mainP && AightBallPoolPlayer.otherPlayer.isStripes && i > 8 && i < 16)
            {
                return true;
            }
            if ((mainP && !AightBallPoolPlayer.mainPlayer.isStripes && !AightBallPoolPlayer.mainPlayer.isSolids) || (!mainP && !AightBallPoolPlayer.otherPlayer.isStripes && !AightBallPoolPlayer.otherPlayer.isSolids))
            {
                return true;
            }
            if ((mainP && AightBallPoolPlayer.mainPlayer.isBlack && i == 8) || (!mainP && AightBallPoolPlayer.otherPlayer.isBlack && i == 8))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Jump shots are on only while the toggle is on.
        /// </summary>
        public void OnJumpToggle(Toggle value)
        {
            jumpFactor = value.isOn ? 1f : 0f;
        }

        public bool opponenIsReadToPlay
        {
            get { return _opponenIsReadToPlay; }
        }

        public void OpponenIsReadToPlay()
        {
            _opponenIsReadToPlay = true;
        }

        public void SetOpponentCueURL(string url)
        {
        }

        public void SetOpponentTableURLs(string boardURL, string clothURL, string clothColor)
        {
        }

        /// <summary>
        /// After 0.3 seconds it records the centre shot point, then waits two end-of-frames and two
        /// fixed steps. Online it loops every frame until the opponent says they are waiting for
        /// this turn, showing the waiting text once more than 2 seconds have passed.
        /// </summary>
        IEnumerator SetControl()
        {
            yield return new WaitForSeconds(0.3f);

            CenterCueshotPoint = shotPoint;
            yield return new WaitForEndOfFrame();


            yield return new WaitForEndOfFrame();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();

            if(BallPoolGameLogic.isOnLine)
            {
                float waitingTime = 0;
                while (NetworkManagement.NetworkManager.network.opponenWaitingForYourTurn == false)
                {
                    yield return new WaitForEndOfFrame();
                    waitingTime += Time.deltaTime;
                    if(waitingTime > 2.0f){ waitingOpponent.enabled = true;  }
                }
                waitingOpponent.enabled = false;
            }
        }



        /// <summary>
        /// Removes the physics and AI handlers of both the replay and normal paths; removing a
        /// delegate that was never added does nothing in C#.
        /// </summary>
        void OnDestroy()
        {
            physicsManager.OnStartShot -= PhysicsManager_OnStartShot;
            physicsManager.OnBallExitFromPocket -= PhysicsManager_OnBallExitFromPocket;

            physicsManager.OnStartShot -= Replay_PhysicsManager_OnStartShot;
            physicsManager.OnEndShot -= Replay_PhysicsManager_OnEndShot;

            aiManager.OnStartCalculateAI -= AIManager_OnStartCalculateAI;
            aiManager.OnEndCalculateAI -= AIManager_OnEndCalculateAI;
        }

        /// <summary>
        /// Ends AI activation and puts the vertical cue back under the pivot with zero offsets. The
        /// marker's visibility is reset to the aim-line setting and 2D targeting is reset.
        /// </summary>
        public void OnEndTime()
        {
            activateAfterCalculateAI = false;
            CurrentPlayerController.cueVertical.parent = CurrentPlayerController.cuePivot;
            CurrentPlayerController.cueVertical.localPosition = Vector3.zero;
            LastCuePos = CurrentPlayerController.cueVertical.localRotation.x;
            CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero;
            ballChecker.gameObject.SetActive(GameModeSettings.instance.IsAimLineEnabled);
            targeting2DManager.Resset();
        }

        /// <summary>
        /// Cancels a pending shot by name, zeroes the pullback so force recomputes to 0, hides the
        /// ball lines and cancels any AI calculation.
        /// </summary>
        public void UndoShot()
        {
            StopCoroutine("WaitAndStartShot");
            cueSliderDisplacementZ = 0;
            CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, cueSliderDisplacementZ);
            savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;
            force = Mathf.Clamp01(-cueSliderDisplacementZ / cueSlidingMaxDisplacement);
            physicsManager.HideBallsLine();
            aiManager.CancelCalculateAI();
        }

        /// <summary>
        /// Stores the current shot point, force, slider forward and ball position as the baseline
        /// for changed.
        /// </summary>
        void RessetChanged()
        {
            oldShotPoint = shotPoint;
            oldForce = force;
            oldForward = CurrentPlayerController.cueSlider.forward;
            oldCueBallPosition = cueBall.position;
        }

        /// <summary>
        /// Charges an AI use only for an online shot on the main player's turn; the flag is cleared
        /// in every case.
        /// </summary>
        public void DecreaseAICount()
        {
            if (useAI && BallPoolPlayer.mainPlayer.myTurn && ModeSelector.MatchType == MatchTypeSelected.online)
            {
                gameManager.UpdateAICount();

            }
            useAI = false;
        }

        /// <summary>
        /// Refreshes shotPoint and force, then, when forced or something changed, rebuilds the aim
        /// lines from a sphere cast and updates the physics impulse. It runs every physics step
        /// while aiming and after every pose change.
        /// </summary>
        void TryCalculateShot(bool forceCalculate)
        {
            if (CurrentPlayerController == null) { return; }
            if (CurrentPlayerController)
            {
                if (CurrentPlayerController && shotPoint != CurrentPlayerController.cueDisplacement.position)
                {
                    shotPoint = CurrentPlayerController.cueDisplacement.position;
                }
            }

            // Force comes only from the pullback: -0.12 out of 0.3 gives 0.4.
            force = Mathf.Clamp01(-cueSliderDisplacementZ / cueSlidingMaxDisplacement);
            if (forceCalculate || changed)
            {

                // The provisional impulse uses the slider forward as it is, without the flattening
                // used for the real shot.
                if (force > 0.03f)
                {
                    physicsManager.SetImpulse(new Impulse(shotPoint, force * (maxVelocity * physicsManager.ballMass) * CurrentPlayerController.cueSlider.forward));
                }

                physicsManager.HideBallsLine();

                Vector3 startPoint = cueBall.listener.transform.position;

                // Flattened pivot forward, so the aim ray stays level whatever the pitch.
                Vector3 direction = Vector3.ProjectOnPlane(CurrentPlayerController.cuePivot.forward, Vector3.up).normalized;

                targetBallSavedDirection = Vector3.zero;
                tragetBallListener = null;


                RaycastHit hit, hit2;
                // Sphere cast with the cue ball's radius along the aim, up to line2Length, against
                // balls, cushions and pockets; any hit gives the ghost-ball position where the cue
                // ball would stop.
                if (Physics.SphereCast(startPoint, cueBallRadius, direction, out hit, line2Length, ballLayer | boardLayer | PocketLayer))
                {
                    if (hit.collider.gameObject.CompareTag("ballListen"))
                    {
                        BallListener ballListener = hit.collider.gameObject.GetComponent<BallListener>();
                        // Tells physics which ball the cue ball is expected to hit first.
                        physicsManager.CueBallHitFirst = ballListener;

                        BallListenerID = ballListener.id;

                        if (ballListener)
                        {
                            if (ModeSelector.GameMode == GameModeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
                            {
                                ArcadeModeManager.Instance.HighLightPocket(ballListener.id);
                            }

                            if (physicsManager.Trajectorycontroller && physicsManager.Trajectorycontroller.allBalls.Count > 0)
                            {
                                // Trajectory balls are indexed by listener id.
                                physicsManager.Trajectorycontroller.TargetBall = physicsManager.Trajectorycontroller.allBalls[ballListener.id];
                            }

                            LastPostions = ballListener.body.position;
                            LineTouchingBall = true;
                            // Ghost-ball centre: the contact point pushed out one radius along the
                            // surface normal.
                            Vector3 point = hit.point + cueBallRadius * hit.normal;
                            ballChecker.position = point;

                            BallLineStartPosition = ballListener.gameObject.transform.position;
                            BallLineStartROT = ballListener.gameObject.transform.rotation;


                            aiManager.FindException(ballListener.id);

                            // Cue ball line from the ball centre to the ghost ball.
                            cueBallSimpleLine.positionCount = 2;
                            cueBallSimpleLine.SetPosition(0, cueBall.position);
                            
                            cueBallSimpleLine.SetPosition(1, ballChecker.position - new Vector3(0,0,0));

                            CueReflectLine.positionCount = 2;

                            // Horizontal tangent to the contact normal, the path the cue ball
                            // deflects along after hitting an object ball. It is flipped to point
                            // the same way as the aim.
                            Vector3 direction2 = Vector3.Cross(Vector3.up, Vector3.ProjectOnPlane(hit.normal, Vector3.up).normalized);

                            // Dot of the aim with the tangent: near 0 for a full hit, near 1 for a
                            // thin cut.
                            float hitAngle = Vector3.Dot(Vector3.ProjectOnPlane(CurrentPlayerController.cuePivot.forward, Vector3.up), direction2);


                            if (hitAngle < 0)
                            {
                                direction2 = -direction2;
                            }

                            Debug.DrawLine(ballListener.body.position, ballListener.body.position + 20 * (LastBallLinePosition - ballListener.body.position), Color.red);

                            CueReflectLine.SetPosition(0, ballChecker.position - new Vector3(0, 0, 0));
                            // Deflection line length scales with that dot, clamped to 0.2–1: a
                            // full hit draws 0.2 of lineLengthTargetBall, a thin cut nearly all of
                            // it.
                            CueReflectLine.SetPosition(1, point + Mathf.Clamp(Mathf.Abs(hitAngle), 0.2f, 1) * lineLengthTargetBall * direction2);


                            targetBallSimpleLine.positionCount = 2;
                            targetBallSimpleLine.SetPosition(0, ballListener.body.position);

                            // Clamp with equal bounds always yields 1, so the target line runs
                            // TargetlineLength along the line of centres, from the ghost ball
                            // through the object ball.
                            Vector3 lineTargetPoint = ballListener.body.position + Mathf.Clamp(Mathf.Abs(hitAngle), 1, 1) * TargetlineLength * (ballListener.body.position - point).normalized;

                            TargetLinePosition = ballListener.body.position + Mathf.Clamp(Mathf.Abs(hitAngle), 1, 1) * 2 * (ballListener.body.position - point).normalized;

                            // A second cast from the object ball stops its line at the first ball,
                            // cushion or pocket in the way.
                            if (Physics.SphereCast(ballListener.body.position, cueBallRadius, lineTargetPoint - ballListener.body.position, out hit2, Vector3.Distance(ballListener.body.position, lineTargetPoint), ballLayer | boardLayer | PocketLayer))
                            {
                                Vector3 point2 = hit2.point + cueBallRadius * hit2.normal;
                                targetBallSimpleLine.SetPosition(1, point2);
                            }
                            else
                            {
                                LineTouchingBall = true;

                                targetBallSimpleLine.SetPosition(1, lineTargetPoint);
                            }

                            // Unit direction of the drawn target line, read back from its two
                            // points.
                            targetBallSavedDirection = (targetBallSimpleLine.GetPosition(1) - targetBallSimpleLine.GetPosition(0)).normalized;
                            tragetBallListener = ballListener;


                            targetBallLines[0].positionCount = 2;
                            targetBallLines[0].SetPosition(0, ballListener.body.position);
                            targetBallLines[0].SetPosition(1, targetBallSimpleLine.GetPosition(1) + Vector3.right * 0.2f);

                            targetBallLines[1].positionCount = 2;
                            targetBallLines[1].positionCount = 2;
                            targetBallLines[1].SetPosition(0, ballListener.body.position);
                            targetBallLines[1].SetPosition(1, targetBallSimpleLine.GetPosition(1) - Vector3.right * 0.2f);
                        }
                        else
                        {
                            physicsManager.CueBallHitFirst = null;
                        }
                    }

                    //not a ball
                    else
                    {
                        physicsManager.CueBallHitFirst = null;
                        if (LineTouchingBall)
                        {
                            LineTouchingBall = false;
                        }

                        if (ModeSelector.GameMode == GameModeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
                        {
                            ArcadeModeManager.Instance.HighLightPocket(0);
                        }

                        Vector3 point = hit.point + cueBallRadius * hit.normal;

                        BallLineStartPosition = point;

                        ballChecker.position = point;




                        cueBallSimpleLine.positionCount = 2;
                        cueBallSimpleLine.SetPosition(0, cueBall.position);
                        cueBallSimpleLine.SetPosition(1, ballChecker.position);

                        // Mirrors by removing twice the part of the aim along the normal. Aim
                        // (1,0,1) with normal (-1,0,0) has part (1,0,0), so the reflection is
                        // (-1,0,1).
                        Vector3 reflectX = Vector3.Project(Vector3.ProjectOnPlane(CurrentPlayerController.cuePivot.forward, Vector3.up), Vector3.ProjectOnPlane(hit.normal, Vector3.up).normalized);
                        Vector3 direction2 = Vector3.ProjectOnPlane(CurrentPlayerController.cuePivot.forward, Vector3.up) - 2 * reflectX;

                         
                        CueReflectLine.positionCount = 2;
                        CueReflectLine.SetPosition(0, ballChecker.position);
                        CueReflectLine.SetPosition(1,  point + lineLengthTargetBall * direction2);

                        targetBallSimpleLine.positionCount = 0;

                        targetBallLines[0].positionCount = 0;
                        targetBallLines[1].positionCount = 0;
                    }


                    // Distance from the cue ball to the marker.
                    cueBallCheckBallDistance = Vector3.Distance(cueBall.position, ballChecker.position);
                }
                else
                {

                    // Nothing within range: a straight line of line2Length is drawn, the third
                    // point repeats the second, and other lines are cleared.
                    physicsManager.CueBallHitFirst = null;
                    if (LineTouchingBall)
                    {
                        LineTouchingBall = false;
                    }

                    if (ModeSelector.GameMode == GameModeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
                    {
                        ArcadeModeManager.Instance.HighLightPocket(0);
                    }

                    physicsManager.CueBallHitFirst = null;

                    ballChecker.position = cueBall.position + line2Length * Vector3.ProjectOnPlane(CurrentPlayerController.cuePivot.forward, Vector3.up);

                    cueBallSimpleLine.positionCount = 3;

                    cueBallSimpleLine.SetPosition(0, cueBall.position);
                    cueBallSimpleLine.SetPosition(1, ballChecker.position);
                    cueBallSimpleLine.SetPosition(2, ballChecker.position);

                    CueReflectLine.positionCount = 0;
                    targetBallSimpleLine.positionCount = 0;

                    targetBallLines[0].positionCount = 0;
                    targetBallLines[1].positionCount = 0;
                }

                // When no shot is in motion, physics gets the current impulse even at low force.
                if (!inMove)
                {
                    physicsManager.SetImpulse(new Impulse(shotPoint, force * (maxVelocity * physicsManager.ballMass) * CurrentPlayerController.cueSlider.forward));
                }
            }
        }

        /// <summary>
        /// Shot sequence. The cue strokes forward, then the impulse comes from replay, the network
        /// or local aim; it is saved for replay and sent online. Physics starts the shot, inShot is
        /// cleared, and the cue lifts. After 0.7 seconds the cue pose is tidied. Nothing happens
        /// while the ball is in hand.
        /// </summary>
        public IEnumerator WaitAndStartShot()
        {
            if (!ballInHand)
            {
                // In Practice on the opponent's turn, the cue is reset onto the ball with the
                // slider 0.12 back.
                if (ModeSelector.MatchType == MatchTypeSelected.Practice && !BallPoolPlayer.mainPlayer.myTurn)
                {
                    CurrentPlayerController.cuePivot.position = cueBall.listener.transform.position;
                    CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero + new Vector3(0, 0, 0);
                    CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, -0.12f);

                }


                DecreaseAICount();

                // Clears the physics move timer and network end flag before the new shot.
                physicsManager.moveTime = 0f;
                physicsManager.endFromNetwork = false;

                shotNumber += 1;
                ShotWasTaken = true;
                inShot = true;
                inMove = true;
                if (!gameManager.GameHasStarted)
                {
                    gameManager.GameHasStarted = true;
                }

                float checkTime = 0;

                if (!BallPoolGameLogic.controlFromNetwork)
                {

                    // Local stroke: each fixed step moves the slider forward by force/20 until it
                    // reaches 0 or 1 second passes. Force 0.5 moves 0.025 per step, so 0.3 of
                    // pullback takes 12 steps.
                    while (checkTime < 1f && CurrentPlayerController.cueSlider.localPosition.z < 0)
                    {
                        checkTime += Time.fixedDeltaTime;
                        CurrentPlayerController.cueSlider.localPosition += (Vector3.forward * force / 20);
                        yield return new WaitForFixedUpdate();
                    }

                    PulledCueBack = false;
                }
                // Three physics steps pass before the impulse is built.
                yield return new WaitForSeconds(3 * Time.fixedDeltaTime);
                Impulse i = new Impulse();

                // Replay reuses the impulse saved for the selected replay number.
                if (ModeSelector.MatchType == MatchTypeSelected.Replay)
                {
                    i = physicsManager.replayManager.GetImpulse(uiController.replayNumberValue);
                    Debug.Log("set impulse " + i.impulse);
                    physicsManager.SetImpulse(i);
                }
                else
                {

                    // Mirrored shot: the stroke is animated the same way, then the impulse is
                    // rebuilt from this side's cue forward and force.
                    if (BallPoolGameLogic.controlFromNetwork)
                    {
                        Debug.Log("control form netywork" + i.impulse);
                        i = impulseFromNetwork;

                        while (checkTime < 1f && CurrentPlayerController.cueSlider.localPosition.z < 0)
                        {
                            checkTime += Time.fixedDeltaTime;
                            CurrentPlayerController.cueSlider.localPosition += (Vector3.forward * force / 20);
                            yield return new WaitForFixedUpdate();
                        }
                        PulledCueBack = false;

                        Vector3 fixedPower = force * (maxVelocity * physicsManager.ballMass) * (Vector3.ProjectOnPlane(CurrentPlayerController.cueSlider.forward, Vector3.up) + 0.5f * Vector3.Project(CurrentPlayerController.cueSlider.forward, Vector3.up)).normalized;

                        i = new Impulse(shotPoint, fixedPower);
                    }
                    else
                    {
                        // Real shot direction is flattened like the preview: horizontal part plus
                        // half the vertical part, normalised, times force × maximum speed × ball
                        // mass.
                        Vector3 fixedPower = force * (maxVelocity * physicsManager.ballMass) * (Vector3.ProjectOnPlane(CurrentPlayerController.cueSlider.forward, Vector3.up) + 0.5f * Vector3.Project(CurrentPlayerController.cueSlider.forward, Vector3.up)).normalized;

                        i = new Impulse(shotPoint, fixedPower);
                    }

                    physicsManager.SetImpulse(i);

                    // Every shot outside replay mode is stored so it can be replayed later.
                    physicsManager.replayManager.SaveImpulse(i);
                }

                // The controlling side sends the impulse string one frame later.
                if (BallPoolGameLogic.controlInNetwork)
                {
                    yield return null;
                    physicsManager.StartRaplayShot(NetworkManagement.DataManager.ImpulseToString(i));
                }


                // Opening shot: force + 2 multiplies the impulse, so force 0.5 hits at 2.5 times
                // the full-force speed.
                if (!FirstShotTaken)
                {
                    Vector3 fixedPower = (force + 2) * (maxVelocity * physicsManager.ballMass) * (Vector3.ProjectOnPlane(CurrentPlayerController.cueSlider.forward, Vector3.up) + 0.5f * Vector3.Project(CurrentPlayerController.cueSlider.forward, Vector3.up)).normalized;

                    BallPool.Mechanics.Impulse I = new BallPool.Mechanics.Impulse(shotPoint, fixedPower);
                    physicsManager.SetImpulse(I);

                    cueBall.listener.transform.position = new Vector3(cueBall.position.x, cueBall.position.y, cueBall.position.z);

                }

                CueAimImage.SetActive(false);

                physicsManager.StartShot(cueBall.listener);

                // Contact checks are turned off so the cue's follow-through does not react to the
                // ball.
                CurrentPlayerController.CueRadiusCheck.enabled = false;
                CurrentPlayerController.CueCheck.enabled = false;

                ToggleAimLines(false, 0);

                if (ModeSelector.MatchType == MatchTypeSelected.Replay)
                {
                    foreach (BallPool.Mechanics.Ball ball in gameManager.balls)
                    {
                        ball.SrartFollow();
                    }
                }

                // The second shot camera starts from the cue camera's pose.
                shotCam2.transform.position = CUE_CAM2.transform.position;
                shotCam2.transform.eulerAngles = CUE_CAM2.transform.eulerAngles;

                hand.gameObject.SetActive(false);
                handText.SetActive(false);
                // The impulse is with physics now; inMove stays true until the shot ends.
                inShot = false;

                if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
                {
                    CurrentPlayerController.poolPlayerPos.LiftCue();
                }


                if (!FirstShotTaken) { FirstShotTaken = true; }

                if(ModeSelector.GameMode == GameModeSelected.Arcade && ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
                {
                    ArcadeModeManager.Instance.HighLightPocket(0);
                }

                // After 0.7 seconds the vertical cue is re-centred; if balls are still moving, the
                // tip offset and 2D targeting are reset too.
                yield return new WaitForSeconds(0.7f);

                if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
                {
                    CurrentPlayerController.cueVertical.localPosition = Vector3.zero;
                }
                
                if (physicsManager.inMove)
                {
                    CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero;

                    targeting2DManager.Resset();
                }
            }
        }
        /// <summary>
        /// The cue ball is marked inactive when it comes out of a pocket.
        /// </summary>
        void PhysicsManager_OnBallExitFromPocket(BallListener listener, PocketListener pocket, BallExitType exitType, bool inSimulate)
        {
            if (listener == cueBall.listener)
            {
                cueBall.isActive = false;
            }
        }

        /// <summary>
        /// After 100 ms the AI result poses the cue: pivot on the cue ball, tip at the AI shot
        /// point, direction from the aim point. The AI impulse becomes a pullback, and the shot
        /// fires at once in shot-on-up mode or waits for the player.
        /// </summary>
        async void AIManager_OnEndCalculateAI(BallPool.AI.BallPoolAIManager aiManager)
        {
            await Task.Delay(100);
            if (aiManager.haveExaption) { Debug.LogWarning("haveExaption"); }
            CurrentPlayerController.cuePivot.position = cueBall.listener.transform.position;
            cueBall.OnState(BallState.SetState);
            ballChecker.position = aiManager.info.aimpoint;

            shotPoint = aiManager.info.shotPoint;

            Vector3 direction = Vector3.zero;

            if (ModeSelector.GameMode == GameModeSelected.nine)
            {

                // Nine-ball open table: aims from the AI shot-ball position toward listener 1 and
                // clears the tip offset.
                if (AightBallPoolGameLogic.gameState.tableIsOpened)
                {
                    direction = aiManager.info.impulse * (physicsManager.AllballsListener[1].transform.position - aiManager.info.shotBallPosition).normalized;
                    CurrentPlayerController.cuePivot.LookAt(CurrentPlayerController.cuePivot.position + Vector3.ProjectOnPlane(direction.normalized, Vector3.up));
                    CurrentPlayerController.cuePivot.localEulerAngles = new Vector3(0, CurrentPlayerController.cuePivot.localEulerAngles.y, 0);

                    CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero;
                }
                else
                {
                    direction = aiManager.info.impulse * (aiManager.info.aimpoint - aiManager.info.shotBallPosition).normalized;
                    CurrentPlayerController.cuePivot.position = aiManager.info.shotBallPosition;
                    CurrentPlayerController.cuePivot.LookAt(CurrentPlayerController.cuePivot.position + Vector3.ProjectOnPlane(direction.normalized, Vector3.up));
                    CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero;
                }
            }
            else
            {
                direction = aiManager.info.impulse * (aiManager.info.aimpoint - aiManager.info.shotBallPosition).normalized;
                CurrentPlayerController.cuePivot.LookAt(CurrentPlayerController.cuePivot.position + Vector3.ProjectOnPlane(direction.normalized, Vector3.up));



                CurrentPlayerController.cueDisplacement.position = shotPoint;
                CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero + new Vector3(0, 0, shotPoint.z);
                CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero;
            }

            // Impulse over the maximum velocity, times the slide range: 4 of 8 with 0.3 range
            // gives 0.15 of pullback, that is force 0.5.
            float displacementZ = aiManager.info.impulse / physicsManager.ballMaxVelocity * (cueSlidingMaxDisplacement * 1f);
            cueSliderDisplacementZ = -displacementZ;
            CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, -0.1f);

            RessetChanged();

            // Recomputes lines and force from the new pose, then replaces the impulse with one
            // built from maxAIVelocity and the cue ball's rigidbody mass.
            TryCalculateShot(true);
            Impulse I = new Impulse(shotPoint, force * (maxAIVelocity * cueBall.listener.body.mass) * CurrentPlayerController.cueSlider.forward);
            physicsManager.SetImpulse(I);
            CurrentPlayerController.cuePivot.position = cueBall.listener.transform.position;

            // Online, the cue pose and force go to the opponent so their view matches.
            if (BallPoolGameLogic.controlInNetwork)
            {
                Debug.LogWarning("net ai");
                NetworkManagement.NetworkManager.network.SendRemoteMessage("OnForceSendCueControl", CurrentPlayerController.cuePivot.localRotation.eulerAngles.y, CurrentPlayerController.cueVertical.localRotation.eulerAngles.x, new Vector2(CurrentPlayerController.cueDisplacement.localPosition.x, CurrentPlayerController.cueDisplacement.localPosition.y), CurrentPlayerController.cueSlider.localPosition.z, force);
            }

            if (OnEndCalculateAI != null)
            {
                OnEndCalculateAI();
            }

            // Outside Practice, or on the main player's turn, the AI result either fires the shot
            // at once or re-enables control with activateAfterCalculateAI set.
            if (ModeSelector.MatchType != MatchTypeSelected.Practice || BallPoolPlayer.mainPlayer.myTurn)
            {
                if (uiController.shotOnUp)
                {
                    inMove = true;
                    enabled = false;
                    inShot = true;
                    shotFromAI = false;
                    StartCoroutine("WaitAndStartShot");
                }
                else
                {
                    Debug.Log("Activate ");
                    enabled = true;
                    activateAfterCalculateAI = true;
                }
            }
        }

        /// <summary>
        /// Disables player control and clears AI activation. The cue gets a 4-degree pitch and the
        /// new-shot pose, and the pivot moves onto the cue ball. On an open table the cue ball
        /// moves to a random spot in the break area, clamped inside it by its radius.
        /// </summary>
        void AIManager_OnStartCalculateAI(BallPool.AI.BallPoolAIManager AIManager)
        {

            Debug.Log("ai calculate start shot");
            useAI = true;
            shotFromAI = true;
            enabled = false;
            activateAfterCalculateAI = false;
            CurrentPlayerController.cueVertical.localPosition = Vector3.zero;
            CurrentPlayerController.cueVertical.localRotation = cueVerticalStartRotation;
            CurrentPlayerController.cueVertical.transform.localEulerAngles = new Vector3(4f, 0, 0);

            LastCuePos = CurrentPlayerController.cueVertical.localRotation.x;

            StopCoroutine(SwitchCam());

            CurrentPlayerController.cueHolder.localEulerAngles = new Vector3(0, 180, 0);
            CurrentPlayerController.cueHolder.localPosition = new Vector3(0, 0, -0.05f);

            CurrentPlayerController.poolPlayerPos.NewShotCue();


            CurrentPlayerController.cuePivot.position = cueBall.listener.transform.position;
            if (AightBallPoolGameLogic.gameState.tableIsOpened)
            {
                // Random offsets scaled by the break area's size, then kept at the cue ball's
                // height and clamped into the box.
                Vector3 p = firstMoveSpace.position + Random.Range(-0.5f * firstMoveSpace.lossyScale.x, 0.2f * firstMoveSpace.lossyScale.y) * Vector3.right + Random.Range(-0.2f * firstMoveSpace.lossyScale.z, 0.5f * firstMoveSpace.lossyScale.z) * Vector3.forward;
                p = new Vector3(p.x, cueBall.position.y, p.z);
                cueBall.listener.transform.position = Mechanics.Geometry.ClampPositionInCube(p, cueBall.radius, firstMoveSpace);
                CurrentPlayerController.cuePivot.position = cueBall.listener.transform.position;
            }
        }

        private void PhysicsManager_OnSetState()
        {
            CurrentPlayerController.cuePivot.position = cueBall.position;
            Vector3 impulse = cueBall.impulse.impulse.normalized;
            CurrentPlayerController.cuePivot.LookAt(CurrentPlayerController.cuePivot.position + Vector3.ProjectOnPlane(impulse, Vector3.up));
            CurrentPlayerController.cueSlider.forward = cueBall.impulse.impulse.normalized;
            CurrentPlayerController.cueDisplacement.position = cueBall.impulse.point;
            CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero + new Vector3(0, 0, -0.3f);
            TryCalculateShot(true);
        }
        /// <summary>
        /// Plays the hit at a volume equal to the force when sound is on, disables control, hides
        /// the marker and starts the camera switch, keeping its handle so OnEnable can stop it.
        /// </summary>
        private void PhysicsManager_OnStartShot()
        {
            if (AudioManager.instance.SoundVolume > 0.0f)
            {
                cueHitBall.volume = force;
                cueHitBall.PlayOneShot(hitBallClip);
            }
            else
            {
                cueHitBall.volume = 0;
            }

            enabled = false;

            ballChecker.gameObject.SetActive(false);

            CurrentCamSwitch = StartCoroutine(SwitchCam());
        }
        /// <summary>
        /// CUE_CAM2 drops to 5 (not for spectators) and shotCam takes over at 53. 50 ms later
        /// shotCam2 comes in at 52, and 0.2 seconds after that shotCam drops to 51, leaving
        /// shotCam2 as the highest-priority camera.
        /// </summary>
        private IEnumerator SwitchCam()
        {
            if (!ModeSelector.IsSpectating) { CUE_CAM2.Priority = 5; }


            yield return new WaitForSeconds(0.02f);

            shotCam.transform.position = CUE_CAM2.transform.position;
            shotCam.transform.eulerAngles = CUE_CAM2.transform.eulerAngles;

            shotCam2.transform.position = CUE_CAM2.transform.position;
            shotCam2.transform.eulerAngles = CUE_CAM2.transform.eulerAngles;

            shotCam.enabled = true;
            shotCam.Priority = 53;

            yield return new WaitForSeconds(0.05f);
            shotCam2.enabled = true;
            shotCam2.Priority = 52;
            yield return new WaitForSeconds(0.2f);
            shotCam.Priority = 51;
        }
        /// <summary>
        /// Restores the aiming setup: CUE_CAM2 at 50, above both shot cameras, which are disabled
        /// at 5 and 4, with the after-shot camera enabled.
        /// </summary>
        public void ResetCameras()
        {

            CUE_CAM2.Priority = 50;
            AFTER_SHOT_CAM.enabled = true;
            shotCam.enabled = false;
            shotCam.Priority = 5;
            shotCam2.Priority = 4;
            shotCam2.enabled = false;
        }

        /// <summary>
        /// Shows the aim image only while no shot is being made or moving.
        /// </summary>
        public void CueAim()
        {

            if (!inShot && !inMove)
            {
                if (!CueAimImage.activeSelf)
                {
                    CueAimImage.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Runs after every shot. It restores the cue rig, cameras and flags, puts the marker at
        /// the first hit, returns stray balls to the cloth and resets a potted cue ball. It then
        /// rebuilds the aim and tells an online opponent it is their turn to watch.
        /// </summary>
        public void BallPoolGameManager_instance_OnShotEnded()
        {
            Debug.Log("ShotController:: BallPoolGameManager_instance_OnShotEnded()");

            force = 0.0f;
            CurrentPlayerController.poolPlayerPos.enabled = true;
            CurrentPlayerController.cueSlider.localPosition = Vector3.zero;
            CurrentPlayerController.cueSlider.localEulerAngles = new Vector3(0,0,0);

            CurrentPlayerController.cueHolder.transform.localPosition = new Vector3(0, 0, -0.05f);
            CurrentPlayerController.cueHolder.transform.localEulerAngles = new Vector3(0, 180, 0);
            CurrentPlayerController.AfterShotCameraAim.position = CurrentPlayerController.cueHolder.position;
            CurrentPlayerController.AfterShotCameraAim.eulerAngles = CurrentPlayerController.cueHolder.eulerAngles;

            AFTER_SHOT_CAM.enabled = true;
            shotCam.enabled = false;

            inMove = false;
            activateAfterCalculateAI = false;

            ballPosition = cueBall.position;
            smoothBallPosition = ballPosition;

            // The marker moves to the first contact only when the cue ball hit something.
            if (cueBall.firstHitInfo.shapeType != BallPool.Mechanics.ShapeType.None)
            {
                ballChecker.position = cueBall.firstHitInfo.positionInHit;
            }
            
            ballChecker.gameObject.SetActive(GameModeSettings.instance.IsAimLineEnabled);

            StartCoroutine(SetControl());
            // A ball that is neither in space nor in a pocket is given a free spot on the cloth.
            // If one is found it moves there and leaves its pocket state.
            foreach (BallPool.Mechanics.Ball ball in BallPoolGameManager.Instance.Balls)
            {

                if (!ball.inSpace && !ball.inPocket)
                {
                    bool isReactive = false;
                    Vector3 position2 = Vector3.zero;
                    physicsManager.ReactivateBallInCube(ball.radius, clothSpace, clothLayer, ballLayer | cueBallLayer, ref isReactive, ref position2);
                    if (isReactive)
                    {
                        ball.position = position2;
                        ball.isActive = false;
                        ball.inPocket = false;
                        ball.pocketId = -1;
                        ball.hitShapeId = -2;
                        ball.OnState(BallState.ExitFromPocket);
                    }
                }
            }


            if (AightBallPoolGameLogic.gameState.cueBallInPocket) { ResetCueBall(); }

            // Only the side in control re-parents and zeroes the cue rig.
            if ((ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork) || ModeSelector.MatchType != MatchTypeSelected.online)
            {
                CurrentPlayerController.cuePivot.position = cueBall.position;
                CurrentPlayerController.cueDisplacement.localPosition = Vector3.zero;

                CurrentPlayerController.cueVertical.parent = CurrentPlayerController.cuePivot;
                CurrentPlayerController.cueVertical.localPosition = Vector3.zero;


                CurrentPlayerController.cueSlider.localPosition = Vector3.zero;
            }
            targeting2DManager.Resset();
            cueSliderDisplacementZ = 0.0f;
            forceSlider.value = 0.0f;
            LastCuePos = CurrentPlayerController.cueVertical.localRotation.x;
            TryCalculateShot(true);

            if (BallPoolGameLogic.isOnLine)
            {
                NetworkManagement.NetworkManager.network.SendRemoteMessage("OnOpponenWaitingForYourTurn");
            }


        }

        /// <summary>
        /// Turns gravity off while it looks for a free spot on the cloth. If one is found, the cue
        /// ball leaves its pocket, moves there and takes the exit state. Gravity then comes back,
        /// all motion is frozen and the body stays non-kinematic; with no spot only a warning is
        /// logged.
        /// </summary>
        public void ResetCueBall()
        {
            Debug.Log("ShotController:: ResetCueBall() started");
            cueBall.listener.body.useGravity = false;
            cueBall.listener.alreadyPotted = false;
            bool isSet = false;
            Vector3 posSet = Vector3.zero;

            physicsManager.ReactivateBallInCube(cueBall.radius, clothSpace, clothLayer, ballLayer | cueBallLayer, ref isSet, ref posSet);

            if (isSet)
            {
                physicsManager.CallOnBallExitFromPocket(cueBall.listener, cueBall.listener.pocket, true);
                Debug.Log("ShotController:: ResetCueBall() " + isSet.ToString());
                cueBall.listener.pocket = null;
                cueBall.position = posSet;
                cueBall.isActive = false;
                cueBall.inPocket = false;
                cueBall.pocketId = -1;
                cueBall.hitShapeId = -2;
                cueBall.listener.transform.position = posSet;


                cueBall.OnState(BallState.ExitFromPocket);
            }
            else
            {
                Debug.LogWarning("cant recativate");
            }
            cueBall.listener.body.useGravity = true;
            cueBall.listener.body.constraints = RigidbodyConstraints.FreezeAll;
            cueBall.listener.body.isKinematic = false;
        }
        /// <summary>
        /// Outside the camera area only Up passes, and canControl stops everything. On mobile,
        /// releasing a stretched cue with force fires the shot. Ball-in-hand input goes to
        /// GrabBall, other input to ControlIn3D, and a desktop release in shot-on-up mode fires in
        /// an allowed state.
        /// </summary>
        private void InputOutput_OnMouseState(MouseState mouseState)
        {
            if (!InputOutput.inUsedCameraScreen && mouseState != MouseState.Up)
            {
                return;
            }
            if (!canControl)
            {
                return;
            }

            this.mouseState = mouseState;

            // Only Down, Up, Press and Move get past this point.
            if (mouseState != MouseState.Down && mouseState != MouseState.Up && mouseState != MouseState.Press && mouseState != MouseState.Move)
            {
                return;
            }

            // On mobile the shot fires when the finger is lifted from the power slider with enough
            // force.
            if (this.stretchCue == true && InputOutput.isMobilePlatform && !this.inShot && this.force > 0.03f && mouseState == MouseState.Up)
            {

                this.inShot = true;
                this.inMove = true;
                physicsManager.SetImpulse(new Impulse(shotPoint, force * (maxVelocity * physicsManager.ballMass) * CurrentPlayerController.cueSlider.forward));
                StartCoroutine("WaitAndStartShot");

            }
            if (!enabled || !InputOutput.inUsedCameraScreen && mouseState != MouseState.Up)
            {
                return;
            }

            if (mouseState == MouseState.Down)
            {
                RotatesSpeed = 0;
            }
            // A fresh press or release ends stretching and resets the drag distance.
            if (mouseState == MouseState.Up || mouseState == MouseState.Down)
            {
                currentdis = 0;
                stretchCue = false;
            }

            if (stretchCue) { return; }
            if (AightBallPoolGameLogic.gameState.cueBallInHand || isPlacedTable == false)
            {
                if (ballInHand)
                {
                    GrabBall();
                    return;
                }
            }


            if (!inShot)
            {
                            ControlIn3D(mouseState);
                            // Recomputed after each input so shots and UI see the new pullback.
                            force = Mathf.Clamp01(-cueSliderDisplacementZ / cueSlidingMaxDisplacement);
            }

            // Desktop release in shot-on-up mode fires only in Non, TargetingAtTargetBall or
            // StretchCue.
            if (!InputOutput.isMobilePlatform && !inShot && force > 0.03f && uiController.shotOnUp && mouseState == MouseState.Up)
            {
                if (cueStateType == CueStateType.Non || cueStateType == CueStateType.TargetingAtTargetBall || cueStateType == CueStateType.StretchCue)
                {
                    inShot = true;
                    inMove = true;
                    StartCoroutine("WaitAndStartShot");
                }
            }
        }

        /// <summary>
        /// Reapplies the cue ball state while the opponent holds the ball, then redraws the aim.
        /// </summary>
        public void UpdateFromNetwork()
        {
            if (canUpdateBallFromNetwork == true)
            {
                cueBall.OnState(BallState.SetState);
            }
            TryCalculateShot(true);
        }

        /// <summary>
        /// The opponent has picked the ball up: the position is stored and applied, and network
        /// updates are allowed.
        /// </summary>
        public void SelectBallPositionFromNetwork(Vector3 ballSelectPosition)
        {
            canUpdateBallFromNetwork = true;

            ballPosition = ballSelectPosition;

            smoothBallPosition = ballSelectPosition;
            cueBall.position = ballSelectPosition;

            cueBall.OnState(BallState.SetState);
        }
        /// <summary>
        /// The opponent has set the ball down: further updates stop, the ball moves and the aim is
        /// redrawn.
        /// </summary>
        public void SetBallPositionFromNetwork(Vector3 ballNewPosition)
        {
            Debug.LogWarning("SetBallPositionFromNetwork");
            canUpdateBallFromNetwork = false;

            CurrentPlayerController.cuePivot.position = cueBall.position;


            cueBall.position = ballNewPosition;
            cueBall.OnState(BallState.SetState);

            TryCalculateShot(true);
        }

        /// <summary>
        /// Only hides the aim lines while the opponent moves the ball.
        /// </summary>
        public void MoveBallFromNetwork(Vector3 ballPosition)
        {
            ToggleAimLines(false, 0);
        }

        /// <summary>
        /// Ends ball-in-hand. Aim lines return after 1 second, and the cue ball model reappears at
        /// ballPosition, with its listener keeping its own height. The cue is re-aimed at the
        /// nearest legal ball and OnUnselectBall is raised.
        /// </summary>
        private void UnselectBall()
        {
            if (GameModeSettings.instance.IsAimLineEnabled)
            {
                ToggleAimLines(true, 1000);
            }
            cueBall.GetComponent<MeshRenderer>().enabled = true;
            cueBallPositionSetter.SetActive(false);
            ballInHand = false;
            cueBall.position = ballPosition;
            cueBall.listener.transform.position = new Vector3(ballPosition.x, cueBall.listener.transform.position.y, ballPosition.z);
            cueBall.OnState(BallState.SetState);
            CurrentPlayerController.cuePivot.position = cueBall.position;
            gameManager.CueLoader.CurrentPlayerCue.GetComponent<Cue3DSet>().OnNewShot();
            LookTowardsBall(true);

            if (OnUnselectBall != null) { OnUnselectBall(); }
        }
        /// <summary>
        /// Works only when no shot is active. Picking up leaves 3D, locks the force slider, hides
        /// the cue and ball, and shows the setter and placement UI. Putting down is refused until
        /// the ball has been placed, and otherwise commits the setter's position and restores 3D.
        /// </summary>
        public void ToggleBallInHand()
        {
            if (!inMove && !inShot)
            {
                ballInHand = !ballInHand;
                if (ballInHand)
                {
                    was3D = false;
                    if (GameUIController.instance.is3D)
                    {
                        was3D = true;

                        // Raised only for this toggle so camera code can tell it from a user
                        // switch.
                        revertingTo3D = true;
                        GameUIController.instance.OnCameraToggle();
                        revertingTo3D = false;
                    }

                    forceSlider.interactable = false;
                    placeBallArea.SetActive(true);
                    MoveCueBallCam.enabled = !GameUIController.Instance.Cam2DSelected;

                    ToggleAimLines(false, 0);
                    gameManager.CueLoader.CurrentPlayerCue.GetComponent<Cue3DSet>().Hide();
                    cueBallPositionSetter.transform.localEulerAngles = cueBall.transform.localEulerAngles;
                    cueBallPositionSetter.transform.localEulerAngles = new Vector3(0, CurrentPlayerController.cuePivot.transform.localEulerAngles.y, 0);

                    cueBall.GetComponent<MeshRenderer>().enabled = false;
                    cueBallPositionSetter.transform.position = cueBall.position;
                    OnSelectBall();
                    cueBallPositionSetter.SetActive(true);

                    BallInHandButtonSelected.SetActive(true);
                    if (isPlacedTable == false)
                    {
                        if (!placeBallButton.activeSelf && ModeSelector.MatchType != MatchTypeSelected.online)
                        {
                            placeBallButton.SetActive(true);
                        }

                        ballInHandIndicatorText.text = "Click in Blue Box to Place Ball";
                    }
                }
                else
                {

                    // The flag is set back to true, so the ball stays in hand until it is placed.
                    if (isPlacedTable == false)
                    {
                        Debug.Log("You Haven't Move The Ball To The Table Yet!");
                        ballInHand = true;
                        return;
                    }

                    placeBallArea.SetActive(false);
                    placeBallButton.SetActive(false);
                    forceSlider.interactable = true;

                    // Stops any glide still running, so the ball is committed where the setter is
                    // now.
                    StopCoroutine("MoveCueBall");
                    ballPosition = cueBallPositionSetter.transform.position;
                    cueBall.listener.transform.position = ballPosition;
                    cueBallPositionAnim.SetTrigger("finish");
                    BallInHandButtonSelected.SetActive(false);

                    smoothBallPosition = ballPosition;
                    ballInHandIndicatorText.text = "";
                    if (was3D)
                        GameUIController.instance.OnCameraToggle();
                    UnselectBall();

                }
            }
        }

        /// <summary>
        /// Applies the saved camera mode only after the cue ball is placed.
        /// </summary>
        public void SetCameraModeAfterFirstBreak()
        {
            if(isPlacedTable == false)
            {
                Debug.Log("Place Ball First!");
                return;
            }
            uiController.SetCameraToPrefs();
        }

        /// <summary>
        /// On a click not over UI it records a drag offset. The move is consumed the same frame. A
        /// cloth hit under the pointer becomes the target unless a ball is in the way, and on
        /// desktop that ignores it. Hits with x at or above -0.64 are ignored, and the point is
        /// clamped into the break area or the cloth before the setter glides there.
        /// </summary>
        void GrabBall()
        {
            if (Input.GetMouseButtonDown(0) && !IsPointerOverUIObject())
            {
                Ray r = InputOutput.mouseWordRay;
                RaycastHit hit;

                if (Physics.Raycast(r.origin, r.direction, out hit, 15, clothLayer))
                {
                    offset = hit.point - cueBallPositionSetter.transform.position;
                }

                if (cueBallPositionSetter != null)
                {
                    _mouseState = true;

                    screenSpace = Camera.main.WorldToScreenPoint(cueBallPositionSetter.transform.position);

                    offset = cueBallPositionSetter.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                _mouseState = false;
            }
            // The flag is cleared right away, so one click makes at most one move.
            if (_mouseState)
            {
                _mouseState = false;
                RaycastHit hit;
                Ray r = InputOutput.mouseWordRay;
                Vector3 ray_origin = r.origin;
                Vector3 ray_direction = r.direction;

                if (Physics.Raycast(ray_origin, ray_direction, out hit, 15, clothLayer))
                {
                    RaycastHit hit1;
                    if (Physics.SphereCast(ray_origin, cueBallRadius, ray_direction, out hit1, 5, ballLayer))
                    {
                        if (InputOutput.isMobilePlatform == false)
                        {
                            return;
                        }
                    }
                    else
                    {
                        Vector3 pos1 = hit.point;
                        if (pos1.x >= -0.64)
                        {
                            return;
                        }

                        Vector3 pos = BallPool.Mechanics.Geometry.ClampPositionInCube(pos1, cueBallRadius, AightBallPoolGameLogic.gameState.tableIsOpened ? firstMoveSpace : clothSpace);
                        StopCoroutine("MoveCueBall");
                        StartCoroutine("MoveCueBall", pos);
                    }
                }
            }
        }

        /// <summary>
        /// Glides the setter over 0.5 seconds to the target at the cue ball's height, and marks the
        /// ball as placed from the first frame.
        /// </summary>
        IEnumerator MoveCueBall(Vector3 pos)
        {
            float checkTime = 0;
            float times = 0.5f;
            Vector3 currentPos = cueBallPositionSetter.transform.position;
            pos = new Vector3(pos.x, cueBall.position.y, pos.z);
            while (checkTime < times)
            {
                checkTime += Time.deltaTime;
                cueBallPositionSetter.transform.position = Vector3.Lerp(currentPos, (pos), checkTime / times);
                isPlacedTable = true;
                yield return null;
            }
        }

        private void TryingToMoveBall()
        {
            if (cueBallPositionSetter.activeSelf == false)
            {
                cueBallPositionSetter.SetActive(true);
            }

            RaycastHit hit;
            Ray r = InputOutput.mouseWordRay;
            Vector3 ray_origin = r.origin;
            Vector3 ray_direction = r.direction;
            if (Physics.Raycast(ray_origin, ray_direction, out hit , 15, clothLayer))
            {
                RaycastHit hit1;
                if (!Physics.SphereCast(ray_origin, cueBallRadius, ray_direction, out hit1, 5, ballLayer))
                {
                    Vector3 pos = BallPool.Mechanics.Geometry.ClampPositionInCube(hit.point, cueBallRadius, AightBallPoolGameLogic.gameState.tableIsOpened ? firstMoveSpace : clothSpace);

                    cueBallPositionSetter.transform.position = pos;
                    cueBallPositionSetter.transform.position = new Vector3(cueBallPositionSetter.transform.position.x, cueBall.position.y, cueBallPositionSetter.transform.position.z);
                }
            }
        }

        /// <summary>
        /// StartCuePower and StopCuePower bracket a press of the power control.
        /// </summary>
        public void StartCuePower()
        {
            TakingShot = true;
        }
        public void StopCuePower()
        {
            TakingShot = false;
        }

        void PlaySoundInterval(float fromSeconds, float toSeconds)
        {
            CueSlideSound.time = fromSeconds;
            if (!CueSlideSound.isPlaying)
            {
                CueSlideSound.Play();
            }
            CueSlideSound.SetScheduledEndTime(AudioSettings.dspTime + (toSeconds - fromSeconds));
        }

        /// <summary>
        /// Handler for the force slider. It does nothing in desktop shot-on-up mode or during a
        /// shot, and zeroes the slider when the last mouse event was Up or Down. The value maps
        /// linearly to pullback: 0.4 with a 0.3 maximum gives -0.12 and force 0.4.
        /// </summary>
        public void StretchCue()
        {

            if ((uiController.shotOnUp && !InputOutput.isMobilePlatform) || inShot)
            {
                return;
            }

            if ((mouseState == MouseState.Up || mouseState == MouseState.Down))
            {

                forceSlider.value = 0;
                return;
            }

            if (!TakingShot)
            {
                TakingShot = true;
            }

            stretchCue = true;
            cueStateType = CueStateType.StretchCue;
            cueSliderDisplacementZ = Mathf.Lerp(0, -cueSlidingMaxDisplacement, forceSlider.value);
            CueDragger.TakeShot();
            CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, cueSliderDisplacementZ);
            savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;

            TryCalculateShot(true);
        }
        /// <summary>
        /// Leaving cue-ball targeting restores the slider and, if targeting started in 2D, switches
        /// the camera back.
        /// </summary>
        void RessetFromTargetingAtCueBall()
        {
            if (cueStateType == CueStateType.TargetingAtCueBall)
            {
                CurrentPlayerController.cueSlider.localPosition = savedCueSliderLocalPosition;
                if (from2D)
                {
                    uiController.is3D = false;
                    uiController.CameraToggle();
                    from2D = false;
                }
                cueStateType = CueStateType.TargetingAtTargetBall;
            }
        }
         
        public void RessetCueAfterTargeting()
        {
            CurrentPlayerController.cueSlider.localPosition = savedCueSliderLocalPosition;
        }
        /// <summary>
        /// Clears the tip's depth, saves the slider position and zeroes the slider before the tip
        /// position is chosen.
        /// </summary>
        public void RessetCueForTargeting()
        {
            CurrentPlayerController.cueDisplacement.localPosition = new Vector3(CurrentPlayerController.cueDisplacement.localPosition.x, CurrentPlayerController.cueDisplacement.localPosition.y, 0);

            savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;
            CurrentPlayerController.cueSlider.localPosition = Vector3.zero;
        }
        /// <summary>
        /// Scales a normalised point by the ball radius: (0.5, -0.5, 0) with radius 0.03 gives
        /// (0.015, -0.015, 0).
        /// </summary>
        public void SetCueTargetingPosition(Vector3 normalizedPosition)
        {
            CurrentPlayerController.cueDisplacement.localPosition = cueDisplacementOnBall = normalizedPosition * cueBallRadius;
        }
        /// <summary>
        /// Desktop turns the pivot toward the mouse's raycast point at pivot height. Mobile turns
        /// it from drag speed, with signs set by where the pointer sits relative to the ball on
        /// screen, so a circular drag around the ball keeps turning one way.
        /// </summary>
        void TargetingAtTargetBallInThirdPerson()
        {
            if (!InputOutput.isMobilePlatform)
            {
                RaycastHit hit;
                if (Physics.Raycast(cueCamera.ScreenPointToRay(InputOutput.mouseScreenPosition), out hit, 10, cueThirdPersonControlMask))
                {
                    Vector3 rayHitPoint = new Vector3(hit.point.x, CurrentPlayerController.cuePivot.position.y, hit.point.z);
                    CurrentPlayerController.cuePivot.LookAt(rayHitPoint);
                }
            }
            else
            {
                Vector3 cueBallScreenPosition = InputOutput.WorldToScreenPoint(cueBall.position);
                float g = InputOutput.mouseScreenPosition.x > cueBallScreenPosition.x ? 1f : -1f;

                // Above the ball horizontal drag counts positively, below negatively. Vertical
                // drag is weighted by the opposite of the left or right side, so the result
                // follows rotation around the ball.
                float speed = ((InputOutput.mouseScreenPosition.y > cueBallScreenPosition.y ? 1f : -1f) * InputOutput.mouseScreenSpeed.x - g * InputOutput.mouseScreenSpeed.y) * Time.deltaTime;

                // The speed is scaled down by 100 before the curve and back up after, times
                // rotationSpeed2D, giving degrees for this frame.
                float rotateSpeed = 100 * rotationSpeedCurve.Evaluate(speed / 100) * rotationSpeed2D;

                CurrentPlayerController.cuePivot.Rotate(CurrentPlayerController.cuePivot.up, rotateSpeed);

                if (rotateSpeed != 0)
                {
                    IsTurningCue = true;
                    PulledCueBack = false;
                }
                else { IsTurningCue = false; }
            }
        }

        /// <summary>
        /// Cue input state machine. Down picks a state, Up clears flags and ends first-person
        /// pulls. Press, or Move in shot-on-up mode, moves the tip, pulls the slider or pitches the
        /// cue, depending on the state. Nothing changes while the power control is held.
        /// </summary>
        void ControlIn3D(MouseState mouseState)
        {
            if (mouseState == MouseState.Down && !IsPointerOverGameObject(0) && !IsPointerOverUIObject())
            {
                if (!TakingShot)
                {                    
                    if (cueControlType == CueControlType.ThirdPerson && !InputOutput.isMobilePlatform)
                    {
                        cueStateType = CueStateType.StretchCue;
                        // Screen direction of one unit along the cue, used to read later drags as
                        // along or against the cue.
                        cueForwardInScreen = (cueCamera.WorldToScreenPoint(CurrentPlayerController.cuePivot.position + CurrentPlayerController.cuePivot.forward) -
                                          cueCamera.WorldToScreenPoint(CurrentPlayerController.cuePivot.position)).normalized;

                        TargetingAtTargetBallInThirdPerson();
                    }
                    else if (cueControlType == CueControlType.FirstPerson)
                    {
                        if (!isSimpleControl && Mathf.Abs(InputOutput.mouseViewportSymmetricalPoint.x) < 0.075f)
                        {
                            cueStateType = CueStateType.TargetingFromTop;                            
                        }
                        else
                        {
                            cueStateType = CueStateType.TargetingAtTargetBall;
                        }
                    }
                }
            }
            else if (mouseState == MouseState.Up)
            {
                TakingShot = false;
                IsTurningCue = false;
                IsRoatingVert = false;

                if (cueControlType == CueControlType.ThirdPerson)
                {
                    cueStateType = CueStateType.TargetingAtTargetBall;
                }

                else if (cueControlType == CueControlType.FirstPerson)
                {
                    CurrentPlayerController.cueSlider.localPosition = Vector3.zero;
                    if (from2D)
                    {
                        uiController.is3D = false;
                        uiController.CameraToggle();
                        from2D = false;
                    }
                    cueStateType = CueStateType.TargetingAtTargetBall;
                }
            }
            else if ((mouseState == MouseState.Press) || (uiController.shotOnUp && (mouseState == MouseState.Move)))
            {
                if (!TakingShot)
                {
                    if (cueStateType == CueStateType.TargetingAtCueBall)
                    {
                        // The tip follows the drag on the ball face and is clamped to a disk of
                        // the ball's radius.
                        Vector3 displacement = targetingDisplacementSpeed * InputOutput.mouseScreenSpeed * Time.deltaTime;
                        cueDisplacementOnBall += new Vector3(displacement.x, displacement.y, 0);
                        cueDisplacementOnBall = Vector3.ClampMagnitude(cueDisplacementOnBall, cueBallRadius);
                        CurrentPlayerController.cueDisplacement.localPosition = cueDisplacementOnBall;

                    }
                    else if ((!isSimpleControl) && cueStateType == CueStateType.TargetingFromTop)
                    {
                        StopCoroutine(ReturnCueVert());

                        Debug.Log("TargetingFromTo");

                        if (!CurrentPlayerController.CueCheck.IsTouchingBall)
                        {
                            LastCuePos = CurrentPlayerController.cueVertical.localRotation.x;
                        }
                    }
                    else if (cueStateType == CueStateType.TargetingAtTargetBall)
                    {
                        if (cueControlType == CueControlType.FirstPerson)
                        {
                            Vector3 displacement = InputOutput.mouseScreenSpeed * Time.deltaTime;

                            Vector3 rotate = displacement.normalized;

                            Vector3 displacement2 = 1.5f * cueSlideSpeed * InputOutput.mouseScreenSpeed * Time.deltaTime;

                            // The unit drag has |x| below 0.8 when it is within about 53 degrees
                            // of vertical; only such drags pull or pitch, and flatter ones count
                            // as turning.
                            if (Mathf.Abs(rotate.x) < 0.8f)
                            {
                                if (isSimpleControl)
                                {
                                    if (!InputOutput.isMobilePlatform && uiController.shotOnUp && (mouseState == MouseState.Press))
                                    {
                                        // The first pull past -0.2 disables both shot cameras,
                                        // only once per pull.
                                        if (savedCueSliderLocalPosition.z < 0 && savedCueSliderLocalPosition.z < -0.2 && !HasPulledCueBack)
                                        {
                                            if (shotCam.enabled) { shotCam.enabled = false; }
                                            if (shotCam2.enabled) { shotCam2.enabled = false; }
                                            HasPulledCueBack = true;
                                        }
                                        // Pointer below the ball on screen, or an upward drag,
                                        // changes the pullback. Downward drags deepen it and
                                        // upward ones ease it. With cueSlideSpeed 0.001, a drag of
                                        // -200 px/s and a 0.02 frame, it moves 1.5 × 0.001 × -200
                                        // × 0.02 = -0.006.
                                        if (InputOutput.WorldToScreenPoint(cueBall.position).y > InputOutput.mouseScreenPosition.y || displacement2.y > 0)
                                        {
                                            PulledCueBack = true;
                                            cueSliderDisplacementZ += displacement2.y;
                                            cueSliderDisplacementZ = Mathf.Clamp(cueSliderDisplacementZ, -cueSlidingMaxDisplacement, 0);

                                            CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, cueSliderDisplacementZ);
                                            savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;
                                        }
                                        else
                                        {
                                            PulledCueBack = false;
                                        }

                                        if (cueControlType == CueControlType.FirstPerson)
                                        {
                                            // Screen Y starts at the bottom: the cue counts as
                                            // turning while the pointer is in the lower 40% or the
                                            // upper half.
                                            if (InputOutput.mouseScreenPosition.y < 0.4f * Screen.height)
                                            {
                                                IsTurningCue = true;
                                            }
                                            else if (InputOutput.mouseScreenPosition.y > 0.5f * Screen.height)
                                            {
                                                IsTurningCue = true;
                                            }
                                            else
                                            {
                                                IsTurningCue = false;
                                            }
                                        }
                                    }
                                    else if (!CurrentPlayerController.CueCheck.IsTouchingBall && !CurrentPlayerController.CueRadiusCheck.IsTouchingBall || (CurrentPlayerController.CueCheck.IsTouchingBall && InputOutput.mouseScreenSpeed.y > 0 || CurrentPlayerController.CueRadiusCheck.IsTouchingBall && InputOutput.mouseScreenSpeed.y > 0))
                                    {
                                        IsResetingCue = false;
                                            CurrentPlayerController.cueVertical.localRotation = Quaternion.Euler(cameraRotationZ, 0, 0);
                                        if (InputOutput.mouseScreenSpeed.y > 0)  
                                        {
                                            IsRoatingVert = true;
                                            LastCuePos = CurrentPlayerController.cueVertical.localRotation.x;
                                        }
                                    }
                                }
                                else
                                {

                                    cueSliderDisplacementZ += displacement2.y;
                                    cueSliderDisplacementZ = Mathf.Clamp(cueSliderDisplacementZ, -cueSlidingMaxDisplacement, 0);

                                    CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, cueSliderDisplacementZ);
                                    savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;
                                }
                            }
                            else
                            {
                                // Mostly horizontal drags only set the turning flag.
                                if (mouseState == MouseState.Press)
                                {
                                    IsTurningCue = true;
                                }
                                else if (mouseState == MouseState.Up)
                                {
                                    IsTurningCue = false;
                                }
                            }
                        }
                        else if (cueControlType == CueControlType.ThirdPerson)
                        {
                            TargetingAtTargetBallInThirdPerson();
                        }
                    }
                    else if (cueStateType == CueStateType.StretchCue)
                    {
                        Vector3 displacement = cueSlideSpeed * InputOutput.mouseScreenSpeed * Time.deltaTime;
                        cueSliderDisplacementZ += Vector3.Dot(displacement, cueForwardInScreen);
                        cueSliderDisplacementZ = Mathf.Clamp(cueSliderDisplacementZ, -cueSlidingMaxDisplacement, 0);

                        CurrentPlayerController.cueSlider.localPosition = new Vector3(0, 0, cueSliderDisplacementZ);
                        savedCueSliderLocalPosition = CurrentPlayerController.cueSlider.localPosition;
                    }
                }
            }
        }

    }
}
