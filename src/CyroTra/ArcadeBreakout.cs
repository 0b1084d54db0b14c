/*
 * Runs a breakout game on top of ArcadeGameBase. A small state machine (START, then SPAWN, then
 * PLAY) lays out a brick grid and puts a ball on the paddle, launches the ball on fire input, and
 * rebuilds the grid when every brick is gone. The spawned balls, bricks and the player each get a
 * reference back to this manager and call into it on hits and losses, which drive score,
 * multiplier, sounds and explosions. m_Balls and m_Bricks must mirror the live objects, because
 * the level-clear check counts bricks and the life check counts balls. Each update advances the
 * state, then ticks the time or lives toward game over.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CyroTra
{
    public class ArcadeBreakout : ArcadeGameBase
    {
        [Header("Prefabs")] public GameObject m_BrickPrefab;
        public GameObject m_BallPrefab;
        public GameObject m_SpriteExplosionPrefab;

        /// <summary>
        /// Live balls. Every Destroy of a ball here is paired with a removal from this list.
        /// </summary>
        private List<BreakoutBall> m_Balls = new List<BreakoutBall>(8);

        [Header("Elements")]
        public BreakoutPlayer m_ThePlayer;

        [Header("Brick Spawn")]
        public int m_BrickNumRows = 6;

        public int m_BrickNumCols = 13;
        public float m_BrickSpacingX = 0.7f;
        public float m_BrickSpacingY = 0.7f;
        public float m_BrickStartY;
        /// <summary>
        /// Every live brick from SpawnBricks. When it is empty, the level is cleared.
        /// </summary>
        private List<BreakoutBrick> m_Bricks = new List<BreakoutBrick>(128);

        /// <summary>
        /// Row i uses entry i, and rows past the end of the list are white. With the default single
        /// entry, only the bottom row is green and the other five are white.
        /// </summary>
        public List<Color> m_BrickColoursFromBottomToTop = new List<Color>()
        {
            Color.green,
        };

        // Audio
        [Header("Audio Sources")]
        public List<AudioSource> m_WallBounceAudioSources;

        public List<AudioSource> m_PlayerBounceAudioSources;
        public List<AudioSource> m_BrickExplodeAudioSources;

        // Game Scoring Variables
        [Header("Game Scoring")]
        public ulong m_ScoreForBrick = 100;
        public ulong m_ScoreLostPerLife = 100;
        public float m_MultiplierIncreasePerAlienKill = 0.1f;

        // Game State
        public enum MAIN_GAME_STATE
        {
            NOT_SET,
            START,
            SPAWN,
            PLAY,
        };

        /// <summary>
        /// While NOT_SET, VUpdateMainGameState does nothing for this state until
        /// VEnterMainGameState moves to START.
        /// </summary>
        private MAIN_GAME_STATE m_MainGameState = global::CyroTra.ArcadeBreakout.MAIN_GAME_STATE.NOT_SET;
        /// <summary>
        /// True from SpawnBall until DetachBallFromPlayer. While it is true, fire input launches
        /// m_Balls[0].
        /// </summary>
        private bool m_BallIsAttachedToPlayer = false;

        [Header("Walls")]
        public Collider2D m_WallLeft;

        public Collider2D m_WallRight;
        public Collider2D m_WallTop;

        // Explosions
        [Header("Explosions")]
        public float m_BrickExplosionMinSpeedScalar = 0.2f;

        public float m_BrickExplosionMaxSpeedScalar = 0.5f;
        public float m_BrickExplosionMinLife = 1.0f;
        public float m_BrickExplosionMaxLife = 1.5f;

        /// <summary>
        /// Set on the first launch and cleared only at START. The SCORE_ATTACK clock runs only while
        /// this is true.
        /// </summary>
        private bool m_HaveStarted = false;
        /// <summary>
        /// Counts cleared levels from 0 and is reset at START. It scales the launch speed through
        /// GetAdditionalInitialBallSpeed.
        /// </summary>
        private int m_iLevel = 0;

        // Difficulty Increase
        [Header("Difficulty Increase Per Level")]
        public float m_BallSpeedIncrease = 0.1f;

        // Unity Functions

        protected override void Awake()
        {
            base.Awake();
            // The player reads PlayerCanMove through this reference every frame, so it must be set
            // before any Update.
            m_ThePlayer.m_GameManager = this;
        }

        // Private Functions

        private void CheckBalls()
        {
            // Walks backwards so that RemoveAt(i) does not shift an unvisited ball into the index
            // just checked.
            for (int i = m_Balls.Count - 1; i >= 0; i--)
            {
                if (m_Balls[i].transform.localPosition.y < m_ScreenMinY)
                {
                    Destroy(m_Balls[i].gameObject);
                    m_Balls.RemoveAt(i);

                    ResetMultiplier();
                }
            }

            // Runs every PLAY frame. Once no balls remain, it takes the life penalty and at once
            // puts a fresh ball on the paddle, so the list is never empty for long.
            if (0 == m_Balls.Count)
            {
                DecreasePlayerScore(m_ScoreLostPerLife);

                // Only HIGH_SCORE mode spends lives. Game over needs the count to go below zero,
                // so with 3 lives the fourth empty-ball event ends the game.
                if (GAME_PLAY_MODE.HIGH_SCORE == m_eGamePlayMode)
                {
                    m_LivesRemaining--;
                }
                SpawnBall();
            }
        }

        // Public functions

        public void OnBrickHit(RaycastHit2D xResult, BreakoutBall xBall)
        {
            // Destroy the Brick if a non-null thing was hit
            BreakoutBrick TheBrick = xResult.collider.GetComponent<BreakoutBrick>();

            // A collider without a BreakoutBrick component gives no score, sound or explosion.
            if (null != TheBrick)
            {
                // Destroy takes effect at the end of the frame, so the brick's transform and
                // sprite renderer can still be read below to build the explosion.
                m_Bricks.Remove(TheBrick);
                Destroy(TheBrick.gameObject);

                PlaySound(m_BrickExplodeAudioSources, 0.9f, 1.1f);

                IncreasePlayerScore(m_ScoreForBrick);

                GameObject NewExplosion = Instantiate(m_SpriteExplosionPrefab, Vector3.zero, Quaternion.identity, transform);
                NewExplosion.transform.position = TheBrick.transform.position;
                SpriteExplosion TheSpriteExplosion = NewExplosion.GetComponent<SpriteExplosion>();
                if (null != TheSpriteExplosion)
                {
                    TheSpriteExplosion.m_GameManager = this;
                    // The explosion copies the brick's sprite and starts at the impact centroid.
                    // It is driven by the ball's velocity, which has already been scaled by the
                    // brick hit.
                    TheSpriteExplosion.Create(TheBrick.GetSpriteRenderer(), 8, 4, xResult.centroid, xBall.GetVelocity(), m_BrickExplosionMinLife, m_BrickExplosionMaxLife, 
                        m_BrickExplosionMinSpeedScalar, m_BrickExplosionMaxSpeedScalar);
                }

                // The multiplier grows with each brick and falls back through ResetMultiplier
                // whenever a ball is lost.
                IncreaseMultiplier(m_MultiplierIncreasePerAlienKill);
            }
        }

        public void OnBallHitWall()
        {
            PlaySound(m_WallBounceAudioSources, 0.9f, 1.1f);
        }

        public void OnBallHitPlayer()
        {
            PlaySound(m_PlayerBounceAudioSources, 0.9f, 1.1f);
        }

        /// <summary>
        /// Lets a brick leave the level-clear count without any score or effects.
        /// </summary>
        public void NotifyBrickDestroyed(BreakoutBrick xBrick)
        {
            m_Bricks.Remove(xBrick);
        }

        /// <summary>
        /// Does not spawn a replacement or touch lives. If this was the last ball, the next
        /// CheckBalls finds the list empty and handles that.
        /// </summary>
        public void OnBallLost(BreakoutBall xBall)
        {
            m_Balls.Remove(xBall);

            Destroy(xBall.gameObject);

            m_ThePlayer.NotifyLost();

            DecreasePlayerScore(m_ScoreLostPerLife);

            ResetMultiplier();
        }

        /// <summary>
        /// Creates the ball as a child of this object, places it at the player's spawn marker, and
        /// then reparents it to the paddle while keeping its world position, so it rides the paddle
        /// until fired.
        /// </summary>
        private void SpawnBall()
        {
            GameObject TheBall = Instantiate(m_BallPrefab, Vector3.zero, Quaternion.identity, transform);
            // The spawn marker gives a world position, so it is converted into this object's local
            // space.
            TheBall.transform.localPosition = transform.InverseTransformPoint(m_ThePlayer.GetBallStartWorldPos());
            TheBall.transform.SetParent(m_ThePlayer.transform, true);
            BreakoutBall xBall = TheBall.GetComponent<BreakoutBall>();
            xBall.m_GameManager = this;
            m_Balls.Add(xBall);

            m_BallIsAttachedToPlayer = true;
        }

        /// <summary>
        /// Centres the grid on local x = 0 and stacks rows upward from m_BrickStartY. With 13
        /// columns at 0.7 spacing, the total width is 9.1, so the first x is -4.55 + 0.35 = -4.2
        /// and the last is 4.2.
        /// </summary>
        private void SpawnBricks()
        {
            int iNumRows = m_BrickNumRows;
            int iNumCols = m_BrickNumCols;
            float fSpacingX = m_BrickSpacingX;
            float fSpacingY = m_BrickSpacingY;

            float fTotalWidth = (iNumCols * fSpacingX);
            float fFirstX = (0.0f - (0.5f * fTotalWidth));
            fFirstX += 0.5f * fSpacingX;

            float fPlacementY = m_BrickStartY;

            for (int i = 0; i < iNumRows; i++)
            {
                // Check which colour
                Color NewCol = Color.white;
                if (m_BrickColoursFromBottomToTop.Count > i)
                {
                    NewCol = m_BrickColoursFromBottomToTop[i];
                }

                float fPlacementX = fFirstX;

                for (int j = 0; j < iNumCols; j++)
                {
                    GameObject NewBrickGO = Instantiate(m_BrickPrefab, Vector3.zero, Quaternion.identity, transform);
                    NewBrickGO.transform.localPosition = new Vector3(fPlacementX, fPlacementY, 0.0f);
                    BreakoutBrick NewBrick = NewBrickGO.GetComponent<BreakoutBrick>();
                    NewBrick.m_GameManager = this;
                    NewBrick.SetColour(NewCol);
                    m_Bricks.Add(NewBrick);
                    fPlacementX += fSpacingX;
                }

                fPlacementY += fSpacingY;
            }
        }

        // Main Game State Functions

        protected override void VEnterMainGameState()
        {
            // Enter start().
            EnterGameState(MAIN_GAME_STATE.START);
        }

        /// <summary>
        /// Always runs the exit step of the current state before switching, then runs the entry
        /// step of the new one.
        /// </summary>
        private void EnterGameState(MAIN_GAME_STATE eNewState)
        {
            ExitGameState(m_MainGameState);

            m_MainGameState = eNewState;

            switch (m_MainGameState)
            {
                case MAIN_GAME_STATE.START:
                    {
                        SetPlayerX(0.0f);
                        m_HaveStarted = false;
                        m_iLevel = 0;
                        // START chains straight into SPAWN, so the state reads SPAWN once this
                        // call returns.
                        EnterGameState(MAIN_GAME_STATE.SPAWN);
                    }
                    break;

                case MAIN_GAME_STATE.SPAWN:
                    {
                        SpawnBall();
                        // The ball spawns before the bricks. Both go into their lists for the
                        // checks in PLAY.
                        SpawnBricks();
                    }
                    break;

                case MAIN_GAME_STATE.PLAY:
                    break;
            }
        }
        /// <summary>
        /// SPAWN lasts exactly one update before it becomes PLAY.
        /// </summary>
        protected override void VUpdateMainGameState()
        {
            switch (m_MainGameState)
            {
                case MAIN_GAME_STATE.SPAWN:
                    {
                        EnterGameState(MAIN_GAME_STATE.PLAY);
                    }
                    break;

                case MAIN_GAME_STATE.PLAY:
                    {
                        // Fire only counts while the ball sits on the paddle. The first launch
                        // sets m_HaveStarted, which starts the SCORE_ATTACK clock.
                        if ((m_BallIsAttachedToPlayer) && ArcadeGameInputMiddleMan.PlayerFire())
                        {
                            m_HaveStarted = true;
                            DetachBallFromPlayer();
                        }

                        CheckBalls();

                        // On a cleared level, re-entering SPAWN builds a new grid and a ball.
                        // ResetBall then destroys every ball, including that one, and spawns a
                        // single ball on the paddle. The next update moves back to PLAY.
                        if (0 == m_Bricks.Count)
                        {
                            m_iLevel++;
                            EnterGameState(MAIN_GAME_STATE.SPAWN);
                            ResetBall();
                        }
                    }
                    break;
            }


            // Runs on every update, in any main state.
            UpdateTimeOrLives();
        }

        void UpdateTimeOrLives()
        {
            if (GAME_PLAY_MODE.SCORE_ATTACK == m_eGamePlayMode)
            {
                // In SCORE_ATTACK mode, time only drains in SPAWN or PLAY after the first launch,
                // so waiting with the ball on the paddle at the start costs nothing.
                if (((MAIN_GAME_STATE.SPAWN == m_MainGameState) || (MAIN_GAME_STATE.PLAY == m_MainGameState)) && m_HaveStarted)
                {
                    m_TimeRemaining -= Time.deltaTime;

                    UpdateLivesOrTimeDisplay();

                    if (m_TimeRemaining <= 0.0f)
                    {
                        EnterBaseState(BASE_GAME_STATE.GAME_OVER);
                    }
                }
            }
            else // Lives Mode
            {
                // In lives mode, the display refresh and the game-over check run on every update,
                // whatever the state.
                UpdateLivesOrTimeDisplay();

                if (m_LivesRemaining < 0)
                {
                    EnterBaseState(BASE_GAME_STATE.GAME_OVER);
                }
            }
        }


        /// <summary>
        /// No state has exit actions yet. This is the place to add them, since every transition
        /// passes through here first.
        /// </summary>
        private void ExitGameState(MAIN_GAME_STATE eStateToExit)
        {
            switch (eStateToExit)
            {
                case MAIN_GAME_STATE.START:
                    break;

                case MAIN_GAME_STATE.SPAWN:
                    break;

                case MAIN_GAME_STATE.PLAY:
                    break;
            }
        }

        /// <summary>
        /// Only parks the state machine. Bricks and balls are removed by VDeleteAll, not here.
        /// </summary>
        protected override void VExitMainGameState()
        {
            EnterGameState(MAIN_GAME_STATE.NOT_SET);
        }

        /// <summary>
        /// Shares its rule with BallCanMove: both allow movement in SPAWN and PLAY while the base
        /// game is in MAIN_GAME.
        /// </summary>
        public bool PlayerCanMove()
        {
            if (BASE_GAME_STATE.MAIN_GAME != GetBaseGameState())
            {
                return false;
            }

            return ((MAIN_GAME_STATE.PLAY == m_MainGameState) || (MAIN_GAME_STATE.SPAWN == m_MainGameState));
        }

        public bool BallCanMove()
        {
            if (BASE_GAME_STATE.MAIN_GAME != GetBaseGameState())
            {
                return false;
            }

            return ((MAIN_GAME_STATE.PLAY == m_MainGameState) || (MAIN_GAME_STATE.SPAWN == m_MainGameState));
        }

        /// <summary>
        /// Stricter than movement: it excludes SPAWN, so firing is only possible in PLAY.
        /// </summary>
        public bool PlayerCanFire()
        {
            if (BASE_GAME_STATE.MAIN_GAME != GetBaseGameState())
            {
                return false;
            }

            return (MAIN_GAME_STATE.PLAY == m_MainGameState);
        }

        /// <summary>
        /// Destroys every tracked brick and ball, then clears both lists so the level-clear and
        /// ball-count checks start from zero.
        /// </summary>
        protected override void VDeleteAll()
        {
            int iNumBricks = m_Bricks.Count;
            for (int i = 0; i < iNumBricks; i++)
            {
                Destroy(m_Bricks[i].gameObject);
            }

            m_Bricks.Clear();

            int iNumBalls = m_Balls.Count;
            for (int i = 0; i < iNumBalls; i++)
            {
                Destroy(m_Balls[i].gameObject);
            }

            m_Balls.Clear();
        }

        /// <summary>
        /// Sets only x, in the player's local space, and keeps y and z.
        /// </summary>
        private void SetPlayerX(float fX)
        {
            Vector3 vPos = m_ThePlayer.transform.localPosition;
            vPos.x = fX;
            m_ThePlayer.transform.localPosition = vPos;
        }
        /// <summary>
        /// Launches m_Balls[0] only. It returns the ball to this object as parent, keeping its
        /// world position, so the ball no longer follows the paddle.
        /// </summary>
        private void DetachBallFromPlayer()
        {
            if (0 == m_Balls.Count)
            {
                Debug.LogError("No ball?");
                return;
            }

            BreakoutBall TheBall = m_Balls[0];
            TheBall.transform.SetParent(transform, true);
            TheBall.Fire();

            m_BallIsAttachedToPlayer = false;
        }

        /// <summary>
        /// Adds a per-level speed bonus. For example, level 3 with an increase of 0.1 adds 0.3 to
        /// the ball's initial speed.
        /// </summary>
        public float GetAdditionalInitialBallSpeed()
        {
            return m_iLevel * m_BallSpeedIncrease;
        }
        /// <summary>
        /// Leaves exactly one ball, attached to the paddle, whatever number of balls existed
        /// before.
        /// </summary>
        private void ResetBall()
        {
            // Destroy any remaining balls
            int iNumBalls = m_Balls.Count;
            for (int i = 0; i < iNumBalls; i++)
            {
                Destroy(m_Balls[i].gameObject);
            }
            m_Balls.Clear();

            SpawnBall();
        }
    }
}
