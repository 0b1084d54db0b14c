/*
 * Tracks one ball's contacts during a shot and reports them to the shared PhysicsManager.
 * Collisions and triggers update FirstHitState, LastHitState, the cushion counter and the distance
 * travelled since startPosition, then call CallBallHitBall, CallBallHitBoard or
 * CallOnBallHitPocket. When the cue ball (id 0) touches the ball PhysicsManager marks as
 * CueBallHitFirst, an impulse is reapplied to that ball through AddForce. Replays, spectators and
 * network-controlled play skip most reporting. NewShot clears per-shot state before each shot, and
 * resetBall returns a pocketed ball to play.
 */
using System.Threading.Tasks;
using BallPool.Mechanics;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Kind of contact a ball last or first had; FromOtherBall marks a first contact taken while the
/// ball was nearly still.
/// </summary>
public enum HitState
{
    None,
    CueBall,
    OtherBall,
    Cushion,
    FromOtherBall
}

namespace BallPool
{
public class BallListener : MonoBehaviour
{
    public int id;
    public Rigidbody body;
    public PocketListener pocket { get; set; }

    public HitState LastHitState = HitState.None;
    public HitState FirstHitState = HitState.None;


    public float radius { get; private set; }
    public PhysicsManager physicsManager;
    [SerializeField]
    bool firstHit = false;
    [SerializeField]
    private bool inMove = false;
    public Collider col;
    public int pocketId
     {
        get;
        set;
    }
    public int hitShapeId
    {
        get;
        set;
    }
    public bool alreadyadded = false;
    /// <summary>
    /// Velocity scaled by ballMaxVelocity, so a ball at that speed has magnitude 1.
    /// </summary>
    public Vector3 normalizedVelocity
    {
        get
        {
            return this.body.velocity / this.physicsManager.ballMaxVelocity;
        }
    }
    public bool alreadyPotted = false;
    public bool isActive = false;
    /// <summary>
    /// Counts board contacts since the last ball contact; reset by ball hits and by NewShot.
    /// </summary>
    public int HitCushionCounter{ get; set; }
    public Vector2 startPosition = Vector2.zero;
    public float CueBallDistanceTravelled { get; set; }
    public Photon.Pun.PhotonView photonView;
    public float DistanceTravelled { get; set; }
    public Vector3 BallHitPoint;
    private Collider ballClickerCollider;

    public void SetNotActive()
    {
        col.enabled = false;
        body.isKinematic = true;
        DistanceTravelled = 0.0f;
        FirstHitState = HitState.None;
    }

    /// <summary>
    /// Zeroes the ball's motion, waits a moment, then applies an impulse at BallHitPoint toward the
    /// shot controller's TargetLinePosition. Outside the first shot and colour arcade, inputs of
    /// 1.5 or more drop by 0.95: 2.0 becomes 1.05, while 1.4 stays 1.4.
    /// </summary>
    public async void AddForce(float HitVelocity)
    {
        body.velocity = Vector3.zero;   
        body.angularVelocity = Vector3.zero;
        float reducedVelocity = HitVelocity - 0.95f;
        await Task.Delay(1);

        if(!physicsManager.firstShot && !ModeSelector.IsArcadeColourMode())
        {
            if (HitVelocity >= 1.5f)
            {
                Debug.Log("Reduced Velocity :" + reducedVelocity);
                body.AddForceAtPosition((GameUIController.Instance.gameManager.shotController.TargetLinePosition - transform.position).normalized * (reducedVelocity), BallHitPoint, ForceMode.Impulse);
            }
            else
            {
                body.AddForceAtPosition((GameUIController.Instance.gameManager.shotController.TargetLinePosition - transform.position).normalized * (HitVelocity), BallHitPoint, ForceMode.Impulse);

            }
        }

        else
        {
            Debug.Log("Not First Shot!");
            body.AddForceAtPosition((GameUIController.Instance.gameManager.shotController.TargetLinePosition - transform.position).normalized * (HitVelocity), BallHitPoint, ForceMode.Impulse);

        }


    }


    void OnCollisionEnter(Collision other)
    {
        #region Velocity Reduction Methods
        // Runs only for the cue ball and only until its FirstHitState leaves None, so just its
        // opening contact can reapply force.
        if (id == 0)
        {

            if (FirstHitState == HitState.None)
            {
                BallListener ball;

                if (!ModeSelector.IsArcadeColourMode() &&
                    other.gameObject.layer == LayerMask.NameToLayer("Ball") && !physicsManager.firstShot
                            && other.gameObject.TryGetComponent<BallListener>(out ball))
                {

                    if (physicsManager.CueBallHitFirst == ball)
                    {
                        // Hit point is moved 0.029 along the contact normal, and the impulse gets
                        // a random offset in [-0.04, 0.02].
                        ball.BallHitPoint = other.contacts[0].point + 0.029f * other.contacts[0].normal;
                        ball.AddForce(UnityEngine.Random.Range(-0.04f, 0.02f) + other.impulse.magnitude);
                        Debug.Log("impulse force :" + other.impulse.magnitude);

                    }

                }




                if (other.gameObject.layer == LayerMask.NameToLayer("Ball"))
                {

                    // On the first shot or in arcade matches the impulse magnitude is applied
                    // without the random offset.
                    if (physicsManager.firstShot || ModeSelector.MatchType == MatchTypeSelected.Arcade)
                    {

                        if (other.gameObject.TryGetComponent<BallListener>(out ball))
                        {

                            if (physicsManager.CueBallHitFirst == ball)
                            {
                                ball.BallHitPoint = other.contacts[0].point + 0.029f * other.contacts[0].normal;
                                ball.AddForce(other.impulse.magnitude);
                            }

                        }
                    }

                }
            }
        }
        #endregion
        if (physicsManager.inMove == true)
        {

            if (firstHit == false)
            {
                firstHit = true;

            }

        }

        if (!alreadyPotted)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Board"))
            {

                // Two board contacts in a row with no ball contact between them count once toward
                // the match cushion total, for object balls only.
                if (LastHitState == HitState.Cushion)
                {
                    if (id != 0)
                    {
                        GameModeSettings.instance.CushionHitCount++;
                    }
                }

                if (LastHitState != HitState.Cushion)
                {
                    LastHitState = HitState.Cushion;
                }
                HitCushionCounter++;

                if (FirstHitState == HitState.None)
                {
                    FirstHitState = HitState.Cushion;
                }

            }

            if (other.gameObject.layer == LayerMask.NameToLayer("CueBall"))
            {
                HitCushionCounter = 0;
                if (LastHitState != HitState.None)
                {
                    LastHitState = HitState.CueBall;
                }


            }

            if (other.gameObject.layer == LayerMask.NameToLayer("Ball"))
            {
                HitCushionCounter = 0;

                if (LastHitState != HitState.OtherBall)
                {
                    LastHitState = HitState.OtherBall;
                }

            }



            // A contact from another listened ball while this one moves slower than 0.2 is
            // recorded as FromOtherBall, unless a first hit is already set.
            if (other.gameObject.CompareTag("ballListen"))
            {

                if (body.velocity.magnitude < 0.2f)
                {
                    if (FirstHitState == HitState.None)
                    {
                        FirstHitState = HitState.FromOtherBall;
                    }
                }

            }

            // Pocket sides switch the collider to BallMat2; NewShot and resetBall restore BallMat.
            if (other.gameObject.layer == LayerMask.NameToLayer("PocketSides"))
            {
                if (physicsManager.BallMat != null)
                {
                    if (col.material != physicsManager.BallMat2)
                    {
                        col.material = physicsManager.BallMat2;
                    }
                }

            }
        }

        // Only the side with local control reports hits, so replays, spectators and network-driven
        // play do not raise duplicate events.
        if(ModeSelector.MatchType != MatchTypeSelected.Replay)
        {
            if (!BallPoolGameLogic.controlFromNetwork && !ModeSelector.IsSpectating)
               {
                    if (id == 0 && other.gameObject.CompareTag("ballListen"))
                    {

                    if (FirstHitState == HitState.None)
                    {
                        FirstHitState = HitState.OtherBall;
                    }
                        BallListener ball;
                        if (other.gameObject.TryGetComponent<BallListener>(out ball))
                        {
                            // Hands the cue ball's current travel distance to the struck ball
                            // before the hit is reported.
                            ball.CueBallDistanceTravelled = DistanceTravelled;
                            OnHitBall(ball);
                        }
                    }

                    // firstHit is set earlier whenever PhysicsManager is in motion, so this cloth
                    // branch only records a landing while nothing is moving; object balls are put
                    // to sleep there.
                    if (!firstHit)
                    {
                        if (other.gameObject.layer == LayerMask.NameToLayer("Cloth"))
                        {
                            firstHit = true;
                            startPosition = new Vector2(this.transform.position.x, this.transform.position.z);
                            if (id != 0)
                            {
                                body.Sleep();
                            }
                        }
                    }
               }
        }

 
    }

    public void OnTriggerEnter(Collider other)
    {
        if(ModeSelector.MatchType == MatchTypeSelected.Replay)
        {
            return;
        }

        if(BallPoolGameLogic.controlFromNetwork || ModeSelector.IsSpectating)
        {
            return;
        }
        if (alreadyPotted == false)
        {
            if (other.CompareTag("Pocket"))
            {
                // Flagged before reporting so later trigger entries are ignored. OnEnterPocket may
                // run twice here, but its kinematic check turns the second call into a no-op.
                alreadyPotted = true;
                PocketListener pocket;
                if (other.gameObject.TryGetComponent<PocketListener>(out pocket))
                {
                    this.OnEnterPocket(pocket);
                }

                if (this.pocket)
                {
                    this.OnEnterPocket(this.pocket);
                }
            }
        }
    }

    /// <summary>
    /// Freezes the ball, stores the pocket id and sets hitShapeId to -2 before notifying
    /// PhysicsManager. In colour pool, a ball whose id matches the pocket's ColourID adds to the
    /// arcade count with the current timer value.
    /// </summary>
    public void OnEnterPocket(PocketListener pocket)
    {
        Debug.Log("BallListener:: OnEnterPocket() Ball: " + this.id);
        if (!this.body.isKinematic)
        {
            if(id != 0)
            {
                // Object balls lose their click collider so a potted ball cannot be picked;
                // resetBall turns it back on.
                ballClickerCollider.enabled = false;
            }
            
            this.body.isKinematic = true;
            this.pocketId = pocket.id;
            this.hitShapeId = -2;

            
            physicsManager.CallOnBallHitPocket(this, pocket, true);

            if(ModeSelector.PoolArcadeGameMode == PoolArcadeModes.ColourPool)
            {
                if(this.id == pocket.ColourID)
                {
                    SingletonBase<ArcadeModeManager>.Instance.AddBallCount(BallPoolGameLogic.instance.GameManager.arcadeTimer.value);
                }
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (ModeSelector.MatchType == MatchTypeSelected.Replay)
        {
            return;
        }
        if (BallPoolGameLogic.controlFromNetwork || ModeSelector.IsSpectating)
        {
            return;
        }

        if (other.gameObject.CompareTag("ballListen"))
        {
            BallListener ball;
            // Exits from other balls are reported only by object balls, while the cue ball reports
            // through OnCollisionEnter.
            if (id != 0 && other.gameObject.TryGetComponent<BallListener>(out ball))
            {
                this.OnHitBall(ball);
            }
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("Board"))
        {
            this.OnHitBoard();
        }
    }

    /// <summary>
    /// hitShapeId holds the struck ball's id, -1 for the board and -2 for a pocket or no contact,
    /// and pocketId stays -1 until the ball is potted.
    /// </summary>
    public void OnHitBall(BallListener ball)
    {
        pocketId = -1;
        hitShapeId = ball.id;
        physicsManager.CallBallHitBall(this, ball, true);
    }

    public void OnHitBoard()
    {
        pocketId = -1;
        hitShapeId = -1;
        physicsManager.CallBallHitBoard(this, true);
    }

    /// <summary>
    /// Needs body and col assigned, with a SphereCollider on body; object balls also need a
    /// SphereCollider on their first child, used as the click collider.
    /// </summary>
    void Awake()
    {
        if (physicsManager == null)
        {
            physicsManager = GameObject.FindObjectOfType<PhysicsManager>();
        }
        photonView = GetComponentInParent<PhotonView>();
        radius = body.GetComponent<SphereCollider>().radius;
        pocketId = -1;
        hitShapeId = -2;
        if (physicsManager)
        {
            inMove = this.physicsManager.inMove;
        }
        startPosition = new Vector2(transform.position.x, transform.position.z);
        LastHitState = HitState.None;
        if(id != 0)
        {
            ballClickerCollider = this.transform.GetChild(0).GetComponent<SphereCollider>();
            ballClickerCollider.enabled = true;
        }
    }


    void Start()
    {
        if (this.physicsManager != null)
        {
            inMove = this.physicsManager.inMove;
        }
    }

    public void Deactivate()
    {
        Debug.Log("deaxt");
        this.isActive = false;
        this.body.isKinematic = true;
        this.body.Sleep();
        startPosition = new Vector2(transform.position.x, transform.position.z);
        LastHitState = HitState.None;
        this.FirstHitState = HitState.None;
    }

    /// <summary>
    /// Call before each shot: clears travel and hit history, restores the default 0.5 drag values
    /// and the base physics material.
    /// </summary>
    public void NewShot()
    {
        HitCushionCounter = 0;
        startPosition = new Vector2(transform.position.x, transform.position.z);
        DistanceTravelled = 0;
        CueBallDistanceTravelled = 0;
        FirstHitState = HitState.None;
        LastHitState = HitState.None;
        body.drag = 0.5f;
        body.angularDrag = 0.5f;
        col.material = physicsManager.BallMat;
    }

    public void resetBall(Vector3 pos)
    {
        transform.position = pos;
        body.isKinematic = false;
        LastHitState = HitState.None;
        FirstHitState = HitState.None;
        col.material = physicsManager.BallMat;
        if (id != 0)
        {
            ballClickerCollider.enabled = true;
        }
        alreadyPotted = false;
    }

    void FixedUpdate()
    {
        if (this.inMove && !alreadyPotted)
        {
            // Straight-line XZ distance from startPosition, not path length: starting at (0, 0)
            // and now at (0.3, 0.4) gives 0.5.
            this.DistanceTravelled = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), startPosition);
        }
        // Broadcasts state each physics step when this client controls an online match, plays
        // offline or spectates, and only for a moving, awake, non-kinematic ball.
        if(ModeSelector.MatchType == MatchTypeSelected.online && BallPoolGameLogic.controlInNetwork
            || ModeSelector.MatchType != MatchTypeSelected.online 
            || ModeSelector.IsSpectating)
        {
            if ((!(this.body.isKinematic) && !(this.body.IsSleeping())) && this.physicsManager.inMove)
            {
                this.physicsManager.CallBallMove(this.id, this.body.position, this.body.velocity, this.body.angularVelocity);
            }

            // Mirrors PhysicsManager's motion flag; when motion ends, a still-simulated ball is
            // put to sleep so it settles at once.
            if (this.inMove != this.physicsManager.inMove)
            {
                this.inMove = this.physicsManager.inMove;
                if (this.inMove == false && this.body.isKinematic == false)
                {
                    this.body.Sleep();
                }
            }
        }
        
    }
}
}
