/*
 * Acts as the central hub of a golf shot scene: it finds and caches the scene's manager components
 * on demand and runs the reset between shots. Each Get method looks its component up the first
 * time it is asked, by hierarchy path or by object name. It stores the result in a private field
 * through a matching private Set method and returns that cached reference on later calls.
 * ResetScene uses those getters to clear ball physics, swing input, aim, spin, camera and UI
 * state, update the score streaks and round progress, and set up the next shot. ForfeitExitScene
 * and EndGameExitScene handle leaving the match.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using DanielLochner.Assets.SimpleScrollSnap;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// These references start empty and are filled lazily by the matching Get method. They are
	/// private and not marked SerializeField, so the inspector never sets them.
	/// </summary>
	private ShotManager shotManager;
	private ClubManager clubManager;
	private ScoreManager scoreManager;
	private RoundManager roundManager;
	private SwingManager swingManager;
	private UIManager uiManager;
	private FreePlayManager freePlayManager;
	private DatabaseManager databaseManager;

	private TargetsManager targetsManager;
	private Par3Manager par3Manager;
	private ScoreboardManager scoreboardManager;
	private GameplayAudioManager gameplayAudioManager;
	private UnitMeasurementManager unitMeasurementManager;
	private ThreeClickManager threeClickManager;
	private InputManager inputManager;
	private TeeUpManager teeUpManager;
	private SimpleScrollSnap simpleScrollSnap;
	private AimControl aimControl;
	private MoveBall moveBall;
	private ForwardBackspinManager forwadBackspinManager;
	AccountProfile accountProfile;

	EndGamePanel endGamePanel;
	PlayerProfileUI playerProfileUI;
	XpSlider xpSlider;
	PopupFailShotMessage popupFailShotMessage;
	private CameraFollow cameraFollow;
	private Animator cameraAnimator;


	/// <summary>
	/// Removes the RewardManager's shot-ended subscription when this controller is destroyed. The
	/// truthiness check skips the call when no RewardManager instance exists or it has already been
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (RewardManager.instance)
		{
			RewardManager.instance.UnsubscribeMoveBallShotEnded();
		}
	}

	/// <summary>
	/// Outside practice, opens the end game panel with an empty message string and hides the
	/// round's main UI. In practice, the panel gets the string "EndGamePanel Message 9" and the
	/// main UI is left alone.
	/// </summary>
	public void ForfeitExitScene()
	{
		if (ModeSelector.MatchType != MatchTypeSelected.Practice)
		{
			GetEndGamePanel().Show("");
			GetRoundManager().mainUI.SetActive(false);
		}
		else
		{
			GetEndGamePanel().Show("EndGamePanel Message 9");
		}
	}

	/// <summary>
	/// Leaves the match by loading the scene named MetaverseHubBuilding, which replaces the current
	/// scene.
	/// </summary>
	public void EndGameExitScene()
	{
		SceneManager.LoadScene("MetaverseHubBuilding");
	}

	/// <summary>
	/// Returns the scene to a ready-to-shoot state after a shot. softReset only matters to the miss
	/// streak: when true, a scoreless shot does not count toward ballsMissedInARow. justAddedScore
	/// is read by three checks below, so it must be cleared only after them.
	/// </summary>
	public void ResetScene(bool softReset = false)
	{
		//Resetting ball distance
		GetUIManager().UpdateStatsPanelUnits(GetShotManager().distance, GetShotManager().elevation);
		GetShotManager().ResetDistanceAndElevation();

		// In Par 3 mode, the current distance to the hole is added to the par 3 shot distance list
		// and the distance/elevation readout is shown. In other non-practice modes, the scoreboard
		// is shown instead.
		if (ModeSelector.IsArcadePar3Mode())
		{
			GetPar3Manager().AddToShotDistances(GetPar3Manager().GetDistanceToHole());
			GetPar3Manager().CurrentDistanceElevationUI.SetActive(true);
		}
		else
		{
			if (ModeSelector.MatchType != MatchTypeSelected.Practice)
			{
				GetUIManager().scoreboard.SetActive(true);
			}
		}

		//stop showing ball backspin param
		GetUIManager().forwardBackspinManager.SetBallShot(false);
		// After the shot-time spin display is turned off, the slider's current value is applied
		// again to the forward/backspin display.
		GetUIManager().forwardBackspinManager.SetForwardBackspinVal(GetUIManager().forwardBackspinManager.GetComponent<Slider>().value);


		// After a hole in one, the ball stays where it is: no re-tee, no camera return, and the
		// ball distance canvas is left as it was.
		if (!GetPar3Manager().gotAHoleInOne)
		{
			//Reset Ball on tee and check camera
			GetTeeUpManager().ResetBallAndCheckTee();

			// Tells the follow camera to return and stop tracking the ball. Also clears the
			// insideTarget flag that the hole trigger sets while the camera is framing a target.
			GetCameraFollow().ReturnCamera = true;
			GetCameraFollow().FollowNow = false;
			GetCameraFollow().insideTarget = false;

			transform.Find("BallDistanceCanvas").gameObject.SetActive(true);
		}

		//Reset Aim
		GetAimControl().ResetAim();

		//Reset Backspin
		GetForwadBackspinManager().ResetForwardBackspin();

		//Reset Bounciness
		PhysicMaterial physicsMaterial = GetShotManager().golfBall.GetComponent<Collider>().sharedMaterial;
		physicsMaterial.bounciness = 1;
		Debug.Log("Reset bounciness tp " + physicsMaterial.bounciness);


		//Reset Ball
		GetShotManager().golfBall.gameObject.layer = LayerMask.NameToLayer("Ball");
		GetShotManager().golfBall.GetComponent<Rigidbody>().isKinematic = true;
		// Per-shot flags on the ball mover are cleared so bounce, backspin and water handling
		// start fresh on the next flight.
		GetShotManager().theBallMover.HasBounced = false;
		GetShotManager().theBallMover.HasBackspinAdded = false;
		GetShotManager().theBallMover.BallIsInWater = false;
		GetShotManager().ballHit = false;
		GetClubManager().ClubSelection.gameObject.SetActive(true);
		GetShotManager().mainUI.SetActive(true);
		GetClubManager().aimLine.SetActive(true);

		// reset slider for ball power
		GetShotManager().ShotPowerSlider.value = 0f;

		// Applies the current club again once the club selection UI and aim line are re-enabled.
		GetClubManager().SetCurrentClub();

		//Reset ball distance text visablity
		GetUIManager().statsBallDistanceText.enabled = false;

		// When the shot did not score, the scoreboard is updated with 0 and the potted-in-a-row
		// streak goes back to zero.
		if (!GetScoreManager().justAddedScore)
		{
			GetScoreboardManager().UpdateScoreBoard(0, false);
			GetScoreManager().ballsPottedInARow = 0;
		}


		//Balls Misssed in a row
		if (!GetScoreManager().justAddedScore && ModeSelector.MatchType != MatchTypeSelected.Practice && !softReset)
		{
			// A scoreless shot outside practice that is not a soft reset extends the miss streak.
			// The streak starts at 0, so on the 100th such shot in a row the count reaches 100:
			// the end panel opens, the main UI is hidden and swiping is disabled.
			GetScoreManager().ballsMissedInARow += 1;
			if (GetScoreManager().ballsMissedInARow >= 100)
			{
				GetEndGamePanel().Show("EndGamePanel Message 7");
				GetRoundManager().mainUI.SetActive(false);
				GetSwingManager().swipeReady = false;
			}
		}
		else
		{
			// This branch runs when the shot scored, in practice, or on a soft reset. Only a
			// scoring shot in shrinking holes mode shrinks the targets flagged for it and then
			// clears their hit state.
			if (GetScoreManager().justAddedScore && ModeSelector.IsArcadeShrinkingHolesMode())
			{
				GetTargetsManager().ShrinkTargetsThatNeedShrinking();
				GetTargetsManager().ResetTargetsHit();
			}
		}
		// Cleared only here, after both streak checks above have read it.
		GetScoreManager().justAddedScore = false;

		//shot counter
		GetRoundManager().UpdateShotCounterUI();

		// The shot counter is refreshed before RoundOverCheck runs. Practice never checks whether
		// the round is over.
		if (ModeSelector.MatchType != MatchTypeSelected.Practice)
		{
			GetRoundManager().RoundOverCheck();
		}


		//reset swing
		GetSwingManager().shotPowerText.text = "0%";
		// Clears the swipe and three-click input state: the power meter drops to its minimum, the
		// accuracy line endpoints go back to x = 0 and are redrawn through SetAllDirty, and the
		// swipe positions and flags are cleared.
		GetSwingManager().powerMeterSlider.value = GetSwingManager().powerMeterSlider.minValue;
		GetThreeClickManager().powerValue = 0f;
		GetSwingManager().accuracyLineRenderer.Points[0].x = 0f;
		GetSwingManager().accuracyLineRenderer.Points[1].x = 0f;
		GetSwingManager().accuracyLineRenderer.SetAllDirty();
		GetSwingManager().mouseStart = Vector2.zero;
		GetSwingManager().mouseSwipeUp = Vector2.zero;
		GetSwingManager().mouseLast = Vector2.zero;
		GetSwingManager().mouseEnd = Vector2.zero;
		GetSwingManager().hasSwipedUp = false;
		GetSwingManager().isCharging = false;
		GetThreeClickManager().ResetThreeClick();
		GetSwingManager().powerOverloaded = false;
		GetThreeClickManager().ResetThreeClick();

		// All three swing animation triggers on the avatar are set to false, so none carries over
		// into the next shot.
		GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>().UpdateAnimTrigger("StartDriverShotAnim", false);
		GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>().UpdateAnimTrigger("StartDriveSetup", false);
		GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>().UpdateAnimTrigger("StartIronShotAnim", false);

		GetShotManager().ResetWind();

		GetShotManager().ResetBallStandstillTime(1);


		// After an out-of-bounds shot, the swing is finished on the avatar model that matches the
		// stored gender string. A value other than "Male" or "Female" matches neither branch.
		if (GetShotManager().outOfBounds)
		{
			if (AvatarManager.instance.CurrentAvatarData["gender"].ToString() == "Male")
			{
				GetShotManager().AnimationHolderEventListener.transform.Find("PlayerCharacters/Player (male)")
					.GetComponent<AnimationControlBallHit>().SwingFinished();
			}

			if (AvatarManager.instance.CurrentAvatarData["gender"].ToString() == "Female")
			{
				GetShotManager().AnimationHolderEventListener.transform.Find("PlayerCharacters/Player (female)")
					.GetComponent<AnimationControlBallHit>().SwingFinished();
			}
		}
		GetShotManager().shotEnded = false;

		GetTargetsManager().StopAllTargetsGlowing();
	}

	/// <summary>
	/// Every getter below uses the same pattern: if the cached field is missing, find the
	/// component, store it through the private setter, then return the field. Unity's overloaded
	/// bool and == also treat a destroyed component as missing, so it gets found again. If a child
	/// name is renamed or missing, transform.Find returns null and the chained call throws.
	/// </summary>
	public ShotManager GetShotManager()
	{
		if (!shotManager)
		{
            SetShotManager(transform.Find("Managers").Find("Shot Manager").GetComponent<ShotManager>());
		}

		return this.shotManager;
	}

	private void SetShotManager(ShotManager shotManagerTmp)
	{
		this.shotManager = shotManagerTmp;
	}

	public ClubManager GetClubManager()
	{
		if (!this.clubManager)
		{
			SetClubManager(transform.Find("Managers").Find("Club Manager").GetComponent<ClubManager>());
		}

		return this.clubManager;
	}

	private void SetClubManager(ClubManager clubManagerTmp)
	{
		this.clubManager = clubManagerTmp;
	}

	public ScoreManager GetScoreManager()
	{
		if (!this.scoreManager)
		{
			SetScoreManager(transform.Find("Managers").Find("Score Manager").GetComponent<ScoreManager>());
		}

		return this.scoreManager;
	}

	private void SetScoreManager(ScoreManager scoreManagerTmp)
	{
		this.scoreManager = scoreManagerTmp;
	}

	public RoundManager GetRoundManager()
	{
		if (!this.roundManager)
		{
			SetRoundManager(transform.Find("Managers").Find("Round Manager").GetComponent<RoundManager>());
		}

		return this.roundManager;
	}

	private void SetRoundManager(RoundManager roundManagerTmp)
	{
		this.roundManager = roundManagerTmp;
	}

	public SwingManager GetSwingManager()
	{
		if (!this.swingManager)
		{
			SetSwingManager(transform.Find("Managers").Find("Swing Manager").GetComponent<SwingManager>());
		}

		return this.swingManager;
	}

	private void SetSwingManager(SwingManager swingManagerTmp)
	{
		this.swingManager = swingManagerTmp;
	}

	public UIManager GetUIManager()
	{
		if (!this.uiManager)
		{
			SetUIManager(transform.Find("Managers").Find("UI Manager").GetComponent<UIManager>());
		}

		return this.uiManager;
	}

	private void SetUIManager(UIManager uiManagerTmp)
	{
		this.uiManager = uiManagerTmp;
	}


	public FreePlayManager GetFreePlayManager()
	{
		if (!this.freePlayManager)
		{
			SetFreePlayManager(transform.Find("Managers").Find("Free Play Manager").GetComponent<FreePlayManager>());
		}

		return this.freePlayManager;
	}

	private void SetFreePlayManager(FreePlayManager freePlayManagerTmp)
	{
		this.freePlayManager = freePlayManagerTmp;
	}

	/// <summary>
	/// Finds the database manager in the scene on first use and caches it in databaseManager.
	/// </summary>
	public DatabaseManager GetDatabaseManager()
	{
		if (!this.databaseManager)
		{
			// FindObjectOfType searches all loaded objects for the type, unlike the getters that
			// search by child path under this object.
			SetDatabaseManager(FindObjectOfType<DatabaseManager>());
		}

		return this.databaseManager;
	}

	private void SetDatabaseManager(DatabaseManager databaseManagerTmp)
	{
		this.databaseManager = databaseManagerTmp;
	}


	public TargetsManager GetTargetsManager()
	{
		if (!this.targetsManager)
		{
			SetTargetsManager(transform.Find("Managers").Find("Targets Manager").GetComponent<TargetsManager>());
		}

		return this.targetsManager;
	}

	private void SetTargetsManager(TargetsManager targetsManagerTmp)
	{
		this.targetsManager = targetsManagerTmp;
	}


	public Par3Manager GetPar3Manager()
	{
		if (!this.par3Manager)
		{
			SetPar3Manager(transform.Find("Managers").Find("Par 3 Manager").GetComponent<Par3Manager>());
		}

		return this.par3Manager;
	}

	private void SetPar3Manager(Par3Manager par3ManagerTmp)
	{
		this.par3Manager = par3ManagerTmp;
	}

	public ScoreboardManager GetScoreboardManager()
	{
		if (!this.scoreboardManager)
		{
			SetScoreboardManager(transform.Find("Managers").Find("Scoreboard Manager").GetComponent<ScoreboardManager>());
		}

		return this.scoreboardManager;
	}

	private void SetScoreboardManager(ScoreboardManager scoreboardManagerTmp)
	{
		this.scoreboardManager = scoreboardManagerTmp;
	}

	public GameplayAudioManager GetGameplayAudioManager()
	{
		if (!this.gameplayAudioManager)
		{
			SetGameplayAudioManager(transform.Find("Managers").Find("Gameplay Audio Manager")
				.GetComponent<GameplayAudioManager>());
		}

		return this.gameplayAudioManager;
	}

	private void SetGameplayAudioManager(GameplayAudioManager SetGameplayAudioManagerTmp)
	{
		this.gameplayAudioManager = SetGameplayAudioManagerTmp;
	}

	public UnitMeasurementManager GetUnitMeasurementManager()
	{
		if (!this.unitMeasurementManager)
		{
			SetUnitMeasurementManager(transform.Find("Managers").Find("Unit Measurement Manager")
				.GetComponent<UnitMeasurementManager>());
		}

		return this.unitMeasurementManager;
	}

	private void SetUnitMeasurementManager(UnitMeasurementManager unitMeasurementManagerTmp)
	{
		this.unitMeasurementManager = unitMeasurementManagerTmp;
	}

	public ThreeClickManager GetThreeClickManager()
	{
		if (!this.threeClickManager)
		{
			SetThreeClickManager(transform.Find("Managers").Find("Three Click Manager")
				.GetComponent<ThreeClickManager>());
		}

		return this.threeClickManager;
	}

	private void SetThreeClickManager(ThreeClickManager threeClickManagerTmp)
	{
		this.threeClickManager = threeClickManagerTmp;
	}

	public InputManager GetInputManager()
	{
		if (!this.inputManager)
		{
			SetInputManager(transform.Find("Managers").Find("Input Manager").GetComponent<InputManager>());
		}

		return this.inputManager;
	}

	private void SetInputManager(InputManager inputManagerTmp)
	{
		this.inputManager = inputManagerTmp;
	}

	public TeeUpManager GetTeeUpManager()
	{
		if (!this.teeUpManager)
		{
			SetTeeUpManager(transform.Find("Managers").Find("Tee Up Manager").GetComponent<TeeUpManager>());
		}

		return this.teeUpManager;
	}

	private void SetTeeUpManager(TeeUpManager teeUpManagerTmp)
	{
		this.teeUpManager = teeUpManagerTmp;
	}

	public AimControl GetAimControl()
	{
		if (!this.aimControl)
		{
			// The aim and spin controls are found under this object's Canvas/Main, not under
			// Managers.
			SetAimControl(transform.Find("Canvas").Find("Main").Find("Aim Slider").GetComponent<AimControl>());
		}

		return this.aimControl;
	}

	private void SetAimControl(AimControl aimControlTmp)
	{
		this.aimControl = aimControlTmp;
	}

	public MoveBall GetMoveBall()
	{
		if (!this.moveBall)
		{
			// GameObject.Find searches every active object by name, so the ball, profile, panels
			// and camera are found anywhere in the loaded scenes, but only while they are active.
			SetMoveBall(GameObject.Find("Golf Ball").GetComponent<MoveBall>());
		}

		return this.moveBall;
	}

	private void SetMoveBall(MoveBall moveBallTmp)
	{
		this.moveBall = moveBallTmp;
	}

	public ForwardBackspinManager GetForwadBackspinManager()
	{
		if (!this.forwadBackspinManager)
		{
			SetForwardBackspinManager(transform.Find("Canvas").transform
				.Find("Main").Find("ForwardBackSpinSlider").GetComponent<ForwardBackspinManager>());
		}

		return this.forwadBackspinManager;
	}

	private void SetForwardBackspinManager(ForwardBackspinManager forwadBackspinManagerTmp)
	{
		this.forwadBackspinManager = forwadBackspinManagerTmp;
	}

	public AccountProfile GetAccountProfile()
	{
		if (!accountProfile)
		{
			SetAccountProfile(GameObject.Find("Player Profile Manager").GetComponent<AccountProfile>());
		}

		return accountProfile;
	}

	private void SetAccountProfile(AccountProfile accountProfileTmp)
	{
		accountProfile = accountProfileTmp;
	}

	public EndGamePanel GetEndGamePanel()
	{
		if (!endGamePanel)
		{
			// Because of the slash path, GameObject.Find matches by hierarchy, here EndGamePanel
			// under PersistentUI/Canvas.
			SetEndGamePanel(GameObject.Find("PersistentUI/Canvas/EndGamePanel").GetComponent<EndGamePanel>());
		}

		return endGamePanel;
	}

	private void SetEndGamePanel(EndGamePanel endGamePanelTmp)
	{
		endGamePanel = endGamePanelTmp;
	}


	public PlayerProfileUI GetPlayerProfileUI()
	{
		if (playerProfileUI == null)
		{
			SetPlayerProfileUI(GameObject.Find("MainPlayerProfile").GetComponent<PlayerProfileUI>());
		}


		return playerProfileUI;
	}

	private void SetPlayerProfileUI(PlayerProfileUI playerProfileUITmp)
	{
		playerProfileUI = playerProfileUITmp;
	}


	public XpSlider GetXPSlider()
	{
		if (xpSlider == null)
		{
			SetXPSlider(GameObject.Find("Player level Slider").GetComponent<XpSlider>());
		}


		return xpSlider;
	}

	private void SetXPSlider(XpSlider xpSliderTmp)
	{
		xpSlider = xpSliderTmp;
	}

	public PopupFailShotMessage GetPopupFailShotMessage()
	{
		if (popupFailShotMessage == null)
		{
			// Finds the "Pop up Messages" object globally, then finds the fail message by child
			// name under it.
			SetPopupFailShotMessage(GameObject.Find("Pop up Messages").transform.Find("Pop up Fail Shot Message")
				.GetComponent<PopupFailShotMessage>());
		}

		return popupFailShotMessage;
	}

	private void SetPopupFailShotMessage(PopupFailShotMessage popupFailShotMessageTmp)
	{
		popupFailShotMessage = popupFailShotMessageTmp;
	}

	public CameraFollow GetCameraFollow()
	{
		if (cameraFollow == null)
		{
			// BallCam supplies both the CameraFollow and the Animator, and each one is cached
			// separately.
			SetCameraFollow(GameObject.Find("BallCam").GetComponent<CameraFollow>());
		}


		return cameraFollow;
	}

	private void SetCameraFollow(CameraFollow cameraFollowTmp)
	{
		cameraFollow = cameraFollowTmp;
	}

	public Animator GetCameraAnimator()
	{
		if (cameraAnimator == null)
		{
			SetCameraAnimator(GameObject.Find("BallCam").GetComponent<Animator>());
		}


		return cameraAnimator;
	}

	private void SetCameraAnimator(Animator cameraAnimatorTmp)
	{
		cameraAnimator = cameraAnimatorTmp;
	}
}
