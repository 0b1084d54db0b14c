using UnityEngine;
using TMPro;
using System.Collections.Generic;

namespace CyroTra
{
	/// <summary>
	/// Shared arcade flow: title screen, main game, game over, then back to title; also handles
	/// score, multiplier and time or lives.
	/// </summary>
	public class ArcadeGameBase : MonoBehaviour
	{
		// * Inspector values added for housekeeping
		[Header("Title Screen")]
		public GameObject m_TitleScreenRoot;

		[Header("Game Over")]
		public GameObject m_GameOverRoot;
		/// <summary>
		/// Counts down from m_GameOverDuration during GAME_OVER.
		/// </summary>
		float m_GameOverDelay = 0.0f;
		public float m_GameOverDuration = 2.0f;

		// * Inspector values added for physics/collision
		[Header("Screen Limits")]
		public float m_ScreenMinY = -5.0f;
		public float m_ScreenMaxY =  5.0f;

		// * Inspector values added for scoring
		[Header("Scoring (Base class)")]
		public AudioSource m_MultiplierLostAudioSource;
		ulong m_PlayerScore = 0;
		float m_CurrMultiplier = 1.0f;

		[Header("Game Options (Score Attack)")]
		public int m_GameLengthSecs = 90;
		protected float m_TimeRemaining;
		public float m_TimerTextExtraScaleDuringLastTenSeconds = 0.5f;
		public AudioSource m_CountdownBeep;
		int m_LastCountdownBeep;

		[Header("Game Options (High Score)")]
		public int m_NumberOfLives = 3;
		protected int m_LivesRemaining;

		// * Inspector members added for music
		[Header("Music")]
		public AudioSource m_MusicAudioSource;

		// * Member variables
		ArcadeGameBase.BASE_GAME_STATE m_BaseGameState = ArcadeGameBase.BASE_GAME_STATE.NOT_SET;

		// * Editor assigned on-screen text fields
		[Header("On Screen Text")]
		public TextMeshProUGUI m_ScoreText;
		public TextMeshProUGUI m_MultiplierText;
		public TextMeshProUGUI m_TimeText;
		public TextMeshProUGUI m_LivesText;
		public TMP_FontAsset m_NormalTimeFont;
		public TMP_FontAsset m_LastTenSecsTimeFont;

		// * Game play mode accessors
		public GAME_PLAY_MODE GetGamePlayMode()
		{
			return m_eGamePlayMode;
		}

		public void SetGamePlayMode( GAME_PLAY_MODE eMode )
		{
			m_eGamePlayMode = eMode;
		}

		// * Internal state enum
		public enum BASE_GAME_STATE
		{
			NOT_SET,
			TITLE_SCREEN,
			MAIN_GAME,
			GAME_OVER
		};

        // * Game play modes (score attack or high score)
        public enum GAME_PLAY_MODE
        {
            SCORE_ATTACK,
            HIGH_SCORE
        };
        // * Time or Lives containers
        public GameObject m_TimeInfoRoot;
        public GameObject m_LivesInfoRoot;

        // * References
        ArcadeMachineManager m_ArcadeMachineManager;

        protected GAME_PLAY_MODE m_eGamePlayMode = GAME_PLAY_MODE.SCORE_ATTACK;
		protected virtual void Awake()
		{
			m_ArcadeMachineManager = GetComponentInParent<ArcadeMachineManager> ();
		}

		protected virtual void Start()
		{
			EnterBaseState (ArcadeGameBase.BASE_GAME_STATE.TITLE_SCREEN);
		}

		protected virtual void Update()
		{
			// * Base implementation
			UpdateBaseState ();

			// * Update end state of score based on possible multiplier pickups
			m_ScoreText.text = "<mspace=7>" + m_PlayerScore.ToString ("000000") + "</mspace>";
			m_MultiplierText.text = m_CurrMultiplier.ToString ("F1");
		}

		// * For forcing game state
		public void EnterStateExternal(ArcadeGameBase.BASE_GAME_STATE newState)
		{
			EnterBaseState (newState);
		}

		/// <summary>
		/// Runs the old state's exit before the new state's entry, even when both states are the
		/// same.
		/// </summary>
		protected void EnterBaseState(ArcadeGameBase.BASE_GAME_STATE eNewState)
		{
			ExitBaseState (m_BaseGameState);

			m_BaseGameState = eNewState;

			switch (m_BaseGameState)
			{
			case ArcadeGameBase.BASE_GAME_STATE.TITLE_SCREEN:
				{
					ShowTitleScreen(true);
					ShowGameOver(false);

					InitTimeOrLives();

					VDeleteAll();
				}
				break;

			case ArcadeGameBase.BASE_GAME_STATE.MAIN_GAME:
				{
					// * Set points. Do this before clearing
					ArcadeMachineManager xArcadeManager = this.transform.parent.parent.GetComponent<ArcadeMachineManager> ();
					xArcadeManager.SetCurrentScore ( m_PlayerScore );

					// * Set values for start
					m_PlayerScore = 0;
					m_CurrMultiplier = 1.0f;

					InitTimeOrLives ();

                    // * One less live, because we are actually using one
					--m_LivesRemaining;

					VEnterMainGameState();
				}
				break;

			case ArcadeGameBase.BASE_GAME_STATE.GAME_OVER:
				{
					ShowGameOver (true);
					m_GameOverDelay = m_GameOverDuration;
				}
				break;
			}
		}

		void InitTimeOrLives()
		{
            if (GAME_PLAY_MODE.SCORE_ATTACK == m_eGamePlayMode)
			{
				m_TimeInfoRoot.SetActive (true);
				m_LivesInfoRoot.SetActive (false);
			}
			else
			{
				m_TimeInfoRoot.SetActive (false);
				m_LivesInfoRoot.SetActive (true);
			}

			m_TimeRemaining = m_GameLengthSecs;
			m_LivesRemaining = m_NumberOfLives;

			m_TimeText.font = m_NormalTimeFont;
			m_LastCountdownBeep = -1;

			UpdateLivesOrTimeDisplay ();
		}

		void UpdateBaseState()
		{
			switch (m_BaseGameState)
			{
			case ArcadeGameBase.BASE_GAME_STATE.MAIN_GAME:
				{
					VUpdateMainGameState();
				}
				break;

			case ArcadeGameBase.BASE_GAME_STATE.GAME_OVER:
				{
					m_GameOverDelay -= Time.deltaTime;

					// Entering TITLE_SCREEN here also clears all game objects through VDeleteAll.
					if (m_GameOverDelay <= 0.0f)
					{
						// * Back to title
						EnterBaseState (ArcadeGameBase.BASE_GAME_STATE.TITLE_SCREEN);

						// * End the game on the cabinet
						if (null != m_ArcadeMachineManager)
						{
							m_ArcadeMachineManager.EndGame ();
						}
					}
				}
				break;
			}

		}

		void ExitBaseState(ArcadeGameBase.BASE_GAME_STATE eState)
		{
			switch (eState)
			{
			case ArcadeGameBase.BASE_GAME_STATE.TITLE_SCREEN:
				{
					ShowTitleScreen (false);
				}
				break;

			case ArcadeGameBase.BASE_GAME_STATE.MAIN_GAME:
				{
					VExitMainGameState();
				}
				break;

			case ArcadeGameBase.BASE_GAME_STATE.GAME_OVER:
				{
					ShowGameOver (false);
				}
				break;
			}
		}

		void ShowTitleScreen(bool bShow)
		{
			m_TitleScreenRoot.SetActive (bShow);
		}

		void ShowGameOver(bool bShow)
		{
			m_GameOverRoot.SetActive (bShow);
		}

        // * Virtual game base hooks
        protected virtual void VDeleteAll() { }
        protected virtual void VEnterMainGameState() { }
        protected virtual void VUpdateMainGameState() { }
        protected virtual void VExitMainGameState() { }

        // * Time or Lives display
        protected void UpdateLivesOrTimeDisplay()
		{
			// * HIGH SCORE MODE - just display the number of lives
			if (GAME_PLAY_MODE.HIGH_SCORE == m_eGamePlayMode)
			{
				int iLives = m_LivesRemaining;
				if (iLives < 0)
				{
					iLives = 0;
				}

				m_LivesText.text = "<mspace=7>" + iLives.ToString () + "</mspace>";
			}
			else
			{
				// * SCORE ATTACK MODE - Countdown clock on the timer

				// * Clamp time text
				float fTime = m_TimeRemaining;
				if (fTime < 0.0f)
				{
					fTime = 0.0f;
				}

				// * Exact whole number for text
				int iTimeWholeSecs = Mathf.CeilToInt (fTime);

				// * Updated timer
				m_TimeText.text = "<mspace=7>" + iTimeWholeSecs.ToString ("00") + "</mspace>";

				// * Normal scale until the last ten seconds
				if (fTime > 10.0f)
				{
					m_TimeText.rectTransform.localScale = Vector3.one;
					return;
				}
				else
				{
					m_TimeText.font = m_LastTenSecsTimeFont;

					// * Scale up the timer text to make it more exciting!

					// ! Special case
					if (0.0f == fTime)
					{
						float fLastTenSecondsScale = 1.0f + m_TimerTextExtraScaleDuringLastTenSeconds;
						m_TimeText.rectTransform.localScale = fLastTenSecondsScale * Vector3.one;
					}
					else
					{
						// * Because our times are formatted using "CeilToInt" off the original float time (which counts to negative)
						// * e.g. CeilToInt(1.999) === 2.0 and CeilToInt(0.01) === 1.0, we are "at" 1 second as soon as our float time gets below 1! :D
						// * To deal with this we need to deal with the timer text as if it is counting down in time one whole base 1 second (i.e. "2" to "1"), so
						//   concetrating all scale at time 1. e.g. 2.999 to 1.0 (ignoring the whole number), 1.999 to 0.0 (ignoring the whole number)
						float fWholeNumberCountdown = Mathf.Clamp01 (fTime - Mathf.Floor (fTime));

						// * Increase even more so as to become extra jarring! :D
						fWholeNumberCountdown = fWholeNumberCountdown * fWholeNumberCountdown * fWholeNumberCountdown;

						// * Just scale here
						float fLastTenSecondsScale = 1.0f + fWholeNumberCountdown * m_TimerTextExtraScaleDuringLastTenSeconds;
						m_TimeText.rectTransform.localScale = fLastTenSecondsScale * Vector3.one;
					}
				}

				// * Beep once for each whole second of the last ten
				int iTimeCeil = Mathf.CeilToInt (fTime);
				// Starting at -1 lets the first displayed second in the last ten beep; each whole
				// second then beeps once.
				if (iTimeCeil != m_LastCountdownBeep)
				{
					GameplayAudioManager.instance.PlaySound (m_CountdownBeep, m_CountdownBeep.clip, 0.3f);

					m_LastCountdownBeep = iTimeCeil;
				}
			}
		}

		/// <summary>
		/// Plays only the first source with a random pitch; others in the list are ignored, and an
		/// empty list throws.
		/// </summary>
		protected void PlaySound(List<AudioSource> xSources, float fMinPitch = 0.9f, float fMaxPitch = 1.1f)
		{
			// * Sounds are not "variations" of the same one - all have to be individually routed to the gameplayaudiomanager
			// * NOTE: Pitch is only set on the first in the list, as they are not interchangeable
			xSources[0].pitch = Random.Range (fMinPitch, fMaxPitch);

			// * Play just the first (for safety)
			GameplayAudioManager.instance.PlaySound (xSources[0], xSources[0].clip, 0.75f);
		}

		// * State getter for derived classes
		protected BASE_GAME_STATE GetBaseGameState()
		{
			return m_BaseGameState;
		}

		// * Score handling
		protected void DecreasePlayerScore(ulong ulScoreToRemove)
		{
			// * Handle overflow
			if (m_PlayerScore < ulScoreToRemove)
			{
				m_PlayerScore = 0;
			}
			else
			{
				m_PlayerScore -= ulScoreToRemove;
			}
			ArcadeMachineManager xArcadeManager = this.transform.parent.parent.GetComponent<ArcadeMachineManager> ();
			xArcadeManager.SetCurrentScore ( m_PlayerScore );
		}

		protected void IncreasePlayerScore(ulong ulScoreToAdd)
		{
			// * The score should add in multiples of 10
			ulong ulMultiplyScaled = (ulong) (10.0f * m_CurrMultiplier);

			// * Multiply the incoming score so we can do fractional multipliers
			ulScoreToAdd *= ulMultiplyScaled;
			ulScoreToAdd /= 10;

			m_PlayerScore += ulScoreToAdd;
			ArcadeMachineManager xArcadeManager = this.transform.parent.parent.GetComponent<ArcadeMachineManager> ();
			xArcadeManager.SetCurrentScore ( m_PlayerScore );
		}

		protected void IncreaseMultiplier(float fIncrement)
		{
			m_CurrMultiplier += fIncrement;
		}

		protected void ResetMultiplier()
		{
			// The loss sound plays only when the multiplier actually changes.
			if (1.0f != m_CurrMultiplier)
			{
				m_CurrMultiplier = 1.0f;

				GameplayAudioManager.instance.PlaySound (m_MultiplierLostAudioSource, m_MultiplierLostAudioSource.clip, 0.3f);
			}
		}
    }
}
