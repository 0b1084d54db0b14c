/*
 * Runs a Space Invaders round on top of ArcadeGameBase. The base class drives it through
 * VEnterMainGameState, VUpdateMainGameState, VExitMainGameState and VDeleteAll, and this class
 * steps through its own START, SPAWN and PLAY states. In SPAWN a grid of aliens is created and
 * scrolled down into view. In PLAY the aliens sweep from side to side, step down at each edge,
 * fire at random intervals, and a UFO appears after a number of kills. Hit callbacks and alien
 * notifications keep the tracking lists, score, multiplier and lives up to date, clearing a wave
 * raises the level, and the music pitch follows the number of aliens left.
 */
using CyroTra;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;

namespace CyroTra
{
    public class ArcadeSpaceInvaders : ArcadeGameBase
    {
        /// <summary>
        /// FormerlySerializedAs lets data saved under the name m_BulletPrefab load into this field.
        /// </summary>
        [Header("Prefabs")]
        [UnityEngine.Serialization.FormerlySerializedAs("m_BulletPrefab")]
        public GameObject   m_PlayerBulletPrefab;
        public GameObject   m_AlienPrefab;
        /// <summary>
        /// Used for both alien and UFO shots.
        /// </summary>
        public GameObject   m_AlienBulletPrefab;
        public GameObject   m_UFOPrefab;

        //--------------------------------------------------------------------------------
        [Header("Elements")]
        public SpaceInvadersPlayer          m_ThePlayer;
        /// <summary>
        /// Reset at the start of each game by ResetBases.
        /// </summary>
        public List<SpaceInvadersBase>      m_PlayerBases;
        /// <summary>
        /// Holds each spawned alien until its explosion animation ends and NotifyAlienDestroyed
        /// removes it. Dying aliens (IsDead true) therefore stay in this list, which is why the
        /// edge searches and AlienFire check IsDead. The capacity covers the default 5x11 grid of
        /// 55.
        /// </summary>
        private List<SpaceInvadersAlien>    m_Aliens = new List<SpaceInvadersAlien>(64);
        /// <summary>
        /// UFO shots are added here as well. Both bullet lists exist so CheckBullets can cull
        /// off-screen shots and VDeleteAll can destroy whatever is left.
        /// </summary>
        private List<SpaceInvadersBullet>   m_AlienBullets = new List<SpaceInvadersBullet>(32);
        private List<SpaceInvadersBullet>   m_PlayerBullets = new List<SpaceInvadersBullet>(32);

        /// <summary>
        /// Local Y of the bottom row at spawn. Further rows stack upward from it by
        /// m_AlienSpacingY.
        /// </summary>
        public float                        m_AlienStartY;
        /// <summary>
        /// Distance still to scroll down during SPAWN before PLAY begins.
        /// </summary>
        private float                       m_AlienScrollDistanceRemaining;
        /// <summary>
        /// Floor for the bottom-most live alien. Edge step-downs are shortened so they do not take
        /// it below this.
        /// </summary>
        public float                        m_AlienLowestY;
        /// <summary>
        /// Speed taken from the alien-count curve. The per-level bonus is added on top in
        /// GetAlienMoveSpeed.
        /// </summary>
        private float                       m_AlienMoveSpeed;
        /// <summary>
        /// Seconds until the next alien shot. It counts down in UpdateAliens and is re-rolled by
        /// SetNextAlienFireDelay.
        /// </summary>
        private float                       m_AlienFireNextDelay;
        /// <summary>
        /// Decremented on every alien kill and reset only when a UFO spawns. While a UFO is already
        /// active it can go below zero, so the next kill after that UFO is gone spawns another.
        /// </summary>
        private int                         m_KillsUntilNextUFO;
        /// <summary>
        /// Null when no UFO is on screen. PLAY will not finish a wave while this is set.
        /// </summary>
        private SpaceInvadersUFO            m_ActiveUFO;
        private float                       m_UFOFireNextDelay;
        private bool                        m_UFOMovingLeftToRight;

        /// <summary>
        /// Horizontal sweeps alternate with step-downs. The _LHS step is taken at the left edge and
        /// is followed by MOVING_RIGHT. The _RHS step is taken at the right edge and is followed by
        /// MOVING_LEFT.
        /// </summary>
        private enum ALIEN_STATE
        {
            MOVING_LEFT,
            MOVING_DOWN_LHS,
            MOVING_RIGHT,
            MOVING_DOWN_RHS,
        }
        private ALIEN_STATE                 m_eAlienState;
        /// <summary>
        /// Distance of the current step-down still to travel, consumed frame by frame.
        /// </summary>
        private float                       m_AlienDistanceToMoveDown;
        private int                         m_iNumAliensSpawned;

        //--------------------------------------------------------------------------------
        [Header("Audio Sources")]
        public List<AudioSource>            m_AlienFireAudioSources;
        public List<AudioSource>            m_AlienExplodeAudioSources;
        public List<AudioSource>            m_UFOExplodeAudioSources;
        public List<AudioSource>            m_UFOFireAudioSources;
        /// <summary>
        /// Recomputed every frame by UpdateMusicPitch; the actual pitch slews toward it.
        /// </summary>
        private float                       m_MusicDesiredPitch;

        //--------------------------------------------------------------------------------
        private int                         m_iLevel;

        //--------------------------------------------------------------------------------
        public enum MAIN_GAME_STATE
        {
            NOT_SET,
            START,
            SPAWN,
            PLAY
        }
        private MAIN_GAME_STATE             m_MainGameState;

        [Header("Alien Spawn")]
        public int                          m_AlienNumRows = 5;
        public int                          m_AlienNumCols = 11;
        public float                        m_AlienSpacingX = 0.7f;
        public float                        m_AlienSpacingY = 0.7f;
        /// <summary>
        /// World units scrolled down during SPAWN, at m_AlienScrollSpeed units per second.
        /// </summary>
        public float                        m_AlienScrollDownDistance = 4.0f;
        public float                        m_AlienScrollSpeed = 5.0f;

        //--------------------------------------------------------------------------------
        [Header("Alien Movement")]
        public float                        m_AlienLimitX = 5.0f;
        /// <summary>
        /// Nominal step-down at each edge, clamped near m_AlienLowestY.
        /// </summary>
        public float                        m_AlienAdvanceDistance = 0.7f;
        public float                        m_AlienMoveSpeedMin = 1.0f;
        public float                        m_AlienMoveSpeedMax = 1.0f;
        /// <summary>
        /// With the default keys, a full grid of 55 evaluates to 0 (min speed) and no aliens to 1
        /// (max speed). The default min and max are both 1.0, so speed only varies once they
        /// differ.
        /// </summary>
        [Tooltip("Curve X-axis = Number of aliens. Curve Y-axis = Unit speed which is then used to lerp between AlienMoveSpeedMin and AlienMoveSpeedMax")]
        public AnimationCurve               m_AlienMoveSpeedVsNumberOfAliens = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(55.0f, 0.0f));

        [Header("Alien Firing")]
        public float                        m_AlienFireMinDelay = 1.0f;
        public float                        m_AlienFireMaxDelay = 5.0f;
        public float                        m_AlienBulletSpeed = 8.0f;

        //--------------------------------------------------------------------------------
        [Header("UFO")]
        public int                          m_UFOAfterDestroyHowManyAliens = 8;
        /// <summary>
        /// These X positions are also the exit bounds: a UFO starts at one and is removed once it
        /// passes the other.
        /// </summary>
        public float                        m_UFOStartLeftX = -4.0f;
        public float                        m_UFOStartRightX = 4.0f;
        public float                        m_UFOStartY = 4.0f;
        public float                        m_UFOSpeed = 4.0f;
        public float                        m_UFOFireMinDelay = 0.5f;
        public float                        m_UFOFireMaxDelay = 3.0f;
        public float                        m_UFOBulletSpeed = 10.0f;

        //--------------------------------------------------------------------------------
        [Header("Game Scoring")]
        public ulong                        m_ScoreForAlienKill = 100;
        public ulong                        m_ScoreForUFOKill = 500;
        /// <summary>
        /// Subtracted each time the player is hit.
        /// </summary>
        public ulong                        m_ScoreLostPerLife = 100;
        /// <summary>
        /// Added on UFO hits as well as alien hits.
        /// </summary>
        public float                        m_MultiplierIncreasePerAlienKill = 0.1f;

        [Header("Music")]
        public float                        m_MusicMinPitch = 0.9f;
        public float                        m_MusicMaxPitch = 1.1f;
        /// <summary>
        /// Caps how fast the pitch can slew, in pitch units per second.
        /// </summary>
        public float                        m_MusicMaxPitchChangePerSecond = 0.1f;

        [Header("Difficulty Increase Per Level")]
        public float                        m_AlienSpeedIncrease = 0.1f;
        public float                        m_AlienFireDelayDecrease = 0.1f;

        //--------------------------------------------------------------------------------
        protected override void Awake()
        {
            // Gives the player its manager reference and starts the music at the minimum pitch, so
            // UpdateMusicPitch slews up from there.
            base.Awake();
            m_ThePlayer.m_GameManager = this;
            m_MusicAudioSource.pitch = m_MusicMinPitch;
        }

        protected override void Update()
        {
            // Pitch is updated after the base update, whatever the current state.
            base.Update();
            UpdateMusicPitch();
        }

        /// <summary>
        /// Loops backward so that RemoveAt does not shift entries the loop has yet to visit.
        /// </summary>
        private void CheckBullets()
        {
            for (int i = m_PlayerBullets.Count - 1; i >= 0; --i)
            {
                if (m_PlayerBullets[i].transform.localPosition.y > m_ScreenMaxY)
                {
                    Destroy(m_PlayerBullets[i].gameObject);
                    m_PlayerBullets.RemoveAt(i);
                    // A player shot leaving the top of the screen counts as a miss and resets the
                    // multiplier.
                    ResetMultiplier();
                }
            }

            for (int i = m_AlienBullets.Count - 1; i >= 0; --i)
            {
                // Alien and UFO shots below the screen are just removed, with no score effect.
                if (m_AlienBullets[i].transform.localPosition.y < m_ScreenMinY)
                {
                    Destroy(m_AlienBullets[i].gameObject);
                    m_AlienBullets.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Called for a player bullet touching an alien collider. The bullet is consumed and the
        /// multiplier raised even when the collider has no SpaceInvadersAlien.
        /// </summary>
        public void OnAlienHit(Collider2D xAlienCollider, SpaceInvadersBullet xBullet)
        {
            SpaceInvadersAlien alien = xAlienCollider.GetComponent<SpaceInvadersAlien>();
            if (null != alien)
            {
                // The alien stays in m_Aliens, flagged dead, until its explosion animation calls
                // back.
                alien.DestroyAlien();

                PlaySound(m_AlienExplodeAudioSources, 0.9f, 1.1f);

                m_KillsUntilNextUFO--;

                // A UFO spawns only when none is active. Otherwise the count keeps going down, and
                // the next kill after that UFO leaves spawns one.
                if (m_KillsUntilNextUFO <= 0 && null == m_ActiveUFO)
                {
                    SpawnUFO();
                    InitUFOCountdown();
                }

                IncreasePlayerScore(m_ScoreForAlienKill);
            }

            m_PlayerBullets.Remove(xBullet);
            Destroy(xBullet.gameObject);

            IncreaseMultiplier(m_MultiplierIncreasePerAlienKill);
        }

        /// <summary>
        /// Consumes the alien or UFO bullet, costs score and resets the multiplier. Lives are not
        /// taken here; NotifyPlayerRespawned does that.
        /// </summary>
        public void OnPlayerHit(SpaceInvadersBullet xBullet)
        {
            m_AlienBullets.Remove(xBullet);
            Destroy(xBullet.gameObject);

            m_ThePlayer.NotifyHit();

            DecreasePlayerScore(m_ScoreLostPerLife);

            ResetMultiplier();
        }

        /// <summary>
        /// In lives mode UpdateTimeOrLives ends the game once this drops below zero: a respawn with
        /// 0 lives left goes to -1 and triggers game over.
        /// </summary>
        public void NotifyPlayerRespawned()
        {
            m_LivesRemaining--;
        }

        /// <summary>
        /// m_ActiveUFO is not cleared here but in NotifyUFODestroyed. The alien kill multiplier
        /// step is reused for UFO hits.
        /// </summary>
        public void OnUFOHit(Collider2D xUFOCollider, SpaceInvadersBullet xBullet)
        {
            SpaceInvadersUFO ufo = xUFOCollider.GetComponent<SpaceInvadersUFO>();
            if (null != ufo)
            {
                ufo.DestroyUFO();

                PlaySound(m_UFOExplodeAudioSources, 0.9f, 1.1f);

                IncreasePlayerScore(m_ScoreForUFOKill);
            }

            m_PlayerBullets.Remove(xBullet);
            Destroy(xBullet.gameObject);

            IncreaseMultiplier(m_MultiplierIncreasePerAlienKill);
        }

        /// <summary>
        /// The bullet is removed only when the base's OnBulletHit returns true. Otherwise it keeps
        /// flying.
        /// </summary>
        public void OnBaseHit(Collider2D xBaseCollider, SpaceInvadersBullet xBullet, bool bIsPlayerBullet)
        {
            SpaceInvadersBase _base = xBaseCollider.GetComponent<SpaceInvadersBase>();
            if (null != _base)
            {
                if (_base.OnBulletHit(xBullet))
                {
                    if (bIsPlayerBullet == true)
                    {
                        m_PlayerBullets.Remove(xBullet);
                        // A player shot stopped by a base counts as a miss, as in CheckBullets.
                        ResetMultiplier();
                    }
                    else
                    {
                        m_AlienBullets.Remove(xBullet);
                    }
                    Destroy(xBullet.gameObject);
                }
            }
        }

        /// <summary>
        /// Appends a row-by-row grid to m_Aliens and sets up the wave's movement, fire timer and
        /// scroll distance.
        /// </summary>
        private void SpawnAliens()
        {
            int iNumRows = m_AlienNumRows;
            int iNumCols = m_AlienNumCols;
            int iNumAliens = iNumRows * iNumCols;

            float   fSpaceBetweenX = m_AlienSpacingX;
            float   fSpaceBetweenY = m_AlienSpacingY;
            float   fAllAliensWidth = (iNumCols * fSpaceBetweenX);
            // Example with 11 columns at 0.7: width 7.7, so columns run from X -3.85 to 3.15, half
            // a spacing left of centre.
            float   fStartX = 0.0f - (0.5f * fAllAliensWidth);
            float   fY = m_AlienStartY;

            for (int rowIndex = 0; rowIndex < iNumRows; ++rowIndex)
            {
                float fX = fStartX;
                for (int colIndex = 0; colIndex < iNumCols; ++colIndex)
                {
                    GameObject go = Instantiate(m_AlienPrefab, Vector3.zero, Quaternion.identity, transform);
                    go.transform.localPosition = new Vector3(fX, fY, 0.0f);

                    SpaceInvadersAlien script = go.GetComponent<SpaceInvadersAlien>();
                    script.m_GameManager = this;

                    m_Aliens.Add(script);

                    fX += fSpaceBetweenX;
                }

                // Rows go upward from m_AlienStartY, so row 0 is the bottom row.
                fY += fSpaceBetweenY;
            }

            bool bStartMovingLHS = (Random.Range(0.0f, 1.0f) >= 0.5f);
            m_eAlienState = (bStartMovingLHS ? ALIEN_STATE.MOVING_LEFT : ALIEN_STATE.MOVING_RIGHT);

            // Each wave starts at minimum speed, whatever the curve gives. The count-based speed
            // applies from the first hit.
            m_AlienMoveSpeed = m_AlienMoveSpeedMin;

            m_iNumAliensSpawned = iNumAliens;

            SetNextAlienFireDelay();

            // SPAWN scrolls the whole grid down by this much before PLAY starts.
            m_AlienScrollDistanceRemaining = m_AlienScrollDownDistance;
        }

        /// <summary>
        /// Advances the sweep state machine by one frame, then runs the alien fire timer. The timer
        /// runs whatever the movement state.
        /// </summary>
        private void UpdateAliens()
        {
            switch (m_eAlienState)
            {
                case ALIEN_STATE.MOVING_LEFT:
                {
                    // With no live aliens this is float.MaxValue, so the edge is never reached and
                    // the sweep continues.
                    float fX = GetLeftMostAlienX();
                    float fMoveAmount = Mathf.Abs(-m_AlienLimitX - fX);

                    float fAlienSpeed = GetAlienMoveSpeed();
                    float fFrameMove = fAlienSpeed * Time.deltaTime;

                    // A frame step that would reach or pass the edge moves exactly to it. Example:
                    // limit 5, leftmost at -4.9, speed 1, dt 0.2 gives a step of 0.2 against a gap
                    // of 0.1, so the grid moves 0.1 and switches to stepping down.
                    if (fFrameMove < fMoveAmount)
                    {
                        MoveAliens(-fFrameMove, 0.0f);
                    }
                    else
                    {
                        MoveAliens(-fMoveAmount, 0.0f);

                        // Clamp the move down amount so we don't go off the bottom of the screen
                        m_AlienDistanceToMoveDown = m_AlienAdvanceDistance;
                        float fAlienY = GetBottomMostAlienY();
                        // Example: advance 0.7, floor -3, bottom alien at -2.5. Since -3.2 is
                        // below the floor, the step shrinks to 0.5. A bottom alien already at or
                        // below the floor gets a step of 0.
                        if ((fAlienY - m_AlienAdvanceDistance) < m_AlienLowestY)
                        {
                            if (fAlienY <= m_AlienLowestY)
                            {
                                m_AlienDistanceToMoveDown = 0.0f;
                            }
                            else
                            {
                                m_AlienDistanceToMoveDown = Mathf.Abs(m_AlienLowestY - fAlienY);
                            }
                        }

                        m_eAlienState = ALIEN_STATE.MOVING_DOWN_LHS;
                    }

                    break;
                }

                case ALIEN_STATE.MOVING_RIGHT:
                {
                    // Mirror of MOVING_LEFT against +m_AlienLimitX. With no live aliens this is
                    // float.MinValue.
                    float fX = GetRightMostAlienX();
                    float fMoveAmount = Mathf.Abs(m_AlienLimitX - fX);

                    float fAlienSpeed = GetAlienMoveSpeed();
                    float fFrameMove = fAlienSpeed * Time.deltaTime;

                    if (fFrameMove < fMoveAmount)
                    {
                        MoveAliens(fFrameMove, 0.0f);
                    }
                    else
                    {
                        MoveAliens(fMoveAmount, 0.0f);

                        // Clamp the move down amount so we don't go off the bottom of the screen
                        m_AlienDistanceToMoveDown = m_AlienAdvanceDistance;
                        float fAlienY = GetBottomMostAlienY();
                        if ((fAlienY - m_AlienAdvanceDistance) < m_AlienLowestY)
                        {
                            if (fAlienY <= m_AlienLowestY)
                            {
                                m_AlienDistanceToMoveDown = 0.0f;
                            }
                            else
                            {
                                m_AlienDistanceToMoveDown = Mathf.Abs(m_AlienLowestY - fAlienY);
                            }
                        }

                        m_eAlienState = ALIEN_STATE.MOVING_DOWN_RHS;
                    }

                    break;
                }

                case ALIEN_STATE.MOVING_DOWN_LHS:
                case ALIEN_STATE.MOVING_DOWN_RHS:
                {
                    // Step-downs use the same speed as the sweep and then switch to the opposite
                    // horizontal direction.
                    float fAlienSpeed = GetAlienMoveSpeed();
                    float fFrameMove = fAlienSpeed * Time.deltaTime;

                    if (fFrameMove < m_AlienDistanceToMoveDown)
                    {
                        MoveAliens(0.0f, -fFrameMove);
                        m_AlienDistanceToMoveDown -= fFrameMove;
                    }
                    else
                    {
                        MoveAliens(0.0f, -m_AlienDistanceToMoveDown);
                        m_AlienDistanceToMoveDown = 0.0f;

                        if (ALIEN_STATE.MOVING_DOWN_LHS == m_eAlienState)
                        {
                            m_eAlienState = ALIEN_STATE.MOVING_RIGHT;
                        }
                        else
                        {
                            m_eAlienState = ALIEN_STATE.MOVING_LEFT;
                        }
                    }

                    break;
                }
            }

            m_AlienFireNextDelay -= Time.deltaTime;
            if (m_AlienFireNextDelay <= 0.0f)
            {
                AlienFire();
                SetNextAlienFireDelay();
            }
        }

        private void UpdateUFO()
        {
            // A UFO that is exploding (IsDead) is neither moved nor fires, but stays referenced
            // until NotifyUFODestroyed clears it.
            if (null != m_ActiveUFO && false == m_ActiveUFO.IsDead())
            {
                Vector3 newPos = m_ActiveUFO.transform.localPosition;
                float fDir = (m_UFOMovingLeftToRight ? 1.0f : -1.0f);
                newPos.x += fDir * m_UFOSpeed * Time.deltaTime;

                m_ActiveUFO.transform.localPosition = newPos;

                // The UFO is removed once it passes the opposite start X. Clearing the reference
                // here lets the wave end and another UFO spawn.
                if ((m_UFOMovingLeftToRight && newPos.x > m_UFOStartRightX) ||
                    (!m_UFOMovingLeftToRight && newPos.x < m_UFOStartLeftX))
                {
                    Destroy(m_ActiveUFO.gameObject);
                    m_ActiveUFO = null;
                }
                else
                {
                    m_UFOFireNextDelay -= Time.deltaTime;

                    if (m_UFOFireNextDelay <= 0.0f)
                    {
                        UFOFire();

                        m_UFOFireNextDelay = Random.Range(m_UFOFireMinDelay, m_UFOFireMaxDelay);
                    }
                }
            }
        }

        private void InitUFOCountdown()
        {
            m_KillsUntilNextUFO = m_UFOAfterDestroyHowManyAliens;
        }

        /// <summary>
        /// The UFO starts at the side it moves away from: left-to-right starts at m_UFOStartLeftX.
        /// </summary>
        private void SpawnUFO()
        {
            float   fRand = Random.Range(0.0f, 1.0f);
            m_UFOMovingLeftToRight = (fRand >= 0.5f);

            GameObject go = Instantiate(m_UFOPrefab, Vector3.zero, Quaternion.identity, transform);
            go.transform.localPosition = new Vector3((m_UFOMovingLeftToRight ? m_UFOStartLeftX : m_UFOStartRightX), m_UFOStartY, 0.0f);

            SpaceInvadersUFO script = go.GetComponent<SpaceInvadersUFO>();
            script.m_GameManager = this;

            m_ActiveUFO = script;

            // The first UFO shot waits a random delay in the UFO range rather than firing at once.
            m_UFOFireNextDelay = Random.Range(m_UFOFireMinDelay, m_UFOFireMaxDelay);
        }

        /// <summary>
        /// The edge searches skip dying aliens and return the float extreme as a sentinel when none
        /// are alive.
        /// </summary>
        private float GetLeftMostAlienX()
        {
            float fXVal = float.MaxValue;
            int iNumAliens = m_Aliens.Count;
            for (int alienIndex = 0; alienIndex < iNumAliens; ++alienIndex)
            {
                if (false == m_Aliens[alienIndex].IsDead())
                {
                    fXVal = Mathf.Min(fXVal, m_Aliens[alienIndex].transform.localPosition.x);
                }
            }
            return fXVal;
        }

        private float GetRightMostAlienX()
        {
            float fXVal = float.MinValue;
            int iNumAliens = m_Aliens.Count;
            for (int alienIndex = 0; alienIndex < iNumAliens; ++alienIndex)
            {
                if (false == m_Aliens[alienIndex].IsDead())
                {
                    fXVal = Mathf.Max(fXVal, m_Aliens[alienIndex].transform.localPosition.x);
                }
            }
            return fXVal;
        }

        private float GetBottomMostAlienY()
        {
            float fYVal = float.MaxValue;
            int iNumAliens = m_Aliens.Count;
            for (int alienIndex = 0; alienIndex < iNumAliens; ++alienIndex)
            {
                if (false == m_Aliens[alienIndex].IsDead())
                {
                    fYVal = Mathf.Min(fYVal, m_Aliens[alienIndex].transform.localPosition.y);
                }
            }
            return fYVal;
        }

        /// <summary>
        /// Each alien's share of the move is scaled by GetMovementScalar, so exploding aliens drift
        /// less and then stop. That call also advances a dying alien's timer, so it runs once per
        /// call here.
        /// </summary>
        private void MoveAliens(float fX, float fY)
        {
            Vector3                 moveDirection = new Vector3(fX, fY, 0.0f);
            int                     iNumAliens = m_Aliens.Count;

            for (int alienIndex = 0; alienIndex < iNumAliens; ++alienIndex)
            {
                float fMovementScalar = m_Aliens[alienIndex].GetMovementScalar(Time.deltaTime);

                Vector3 currentPos = m_Aliens[alienIndex].transform.localPosition;
                currentPos += (fMovementScalar * moveDirection);
                m_Aliens[alienIndex].transform.localPosition = currentPos;
            }
        }

        /// <summary>
        /// Called from SpaceInvadersAlien.DestroyAlien while the hit alien is still in m_Aliens,
        /// hence the minus one. Example: a full 55 grid evaluates the curve at 54. Other aliens
        /// still exploding are also counted.
        /// </summary>
        public void NotifyAlienHit(SpaceInvadersAlien xAlien)
        {
            int iCurNumAliens = m_Aliens.Count - 1;

            float fNumAliensRatio = m_AlienMoveSpeedVsNumberOfAliens.Evaluate((float)iCurNumAliens);
            fNumAliensRatio = Mathf.Clamp01(fNumAliensRatio);

            m_AlienMoveSpeed = Mathf.Lerp(m_AlienMoveSpeedMin, m_AlienMoveSpeedMax, fNumAliensRatio);
        }

        public void NotifyAlienDestroyed(SpaceInvadersAlien xAlien)
        {
            m_Aliens.Remove(xAlien);
        }

        public void NotifyUFOHit(SpaceInvadersUFO xUFO)
        {
        }

        /// <summary>
        /// Clears the slot so PLAY can finish the wave and a later kill can spawn a new UFO.
        /// </summary>
        public void NotifyUFODestroyed(SpaceInvadersUFO xUFO)
        {
            m_ActiveUFO = null;
        }

        /// <summary>
        /// Picks a random alien to shoot from, retrying up to ten times to find a live one. If all
        /// ten picks land on dying aliens, the last pick fires anyway.
        /// </summary>
        private void AlienFire()
        {
            int iNumAliens = m_Aliens.Count;
            if (iNumAliens == 0)
            {
                return;
            }

            int iIndex = -1;
            for (int i = 0; i < 10; ++i)
            {
                iIndex = Random.Range(0, iNumAliens);

                if (false == m_Aliens[iIndex].IsDead())
                {
                    break;
                }
            }
            if (iIndex < 0)
            {
                return;
            }

            GameObject go = Instantiate(m_AlienBulletPrefab, Vector3.zero, Quaternion.identity, transform);
            // The shot starts at the alien's position plus its muzzle transform's local offset.
            go.transform.localPosition = m_Aliens[iIndex].transform.localPosition + m_Aliens[iIndex].m_AlienBulletStart.localPosition;

            SpaceInvadersBullet script = go.GetComponent<SpaceInvadersBullet>();
            script.m_Velocity = new Vector3(0.0f, -1.0f * m_AlienBulletSpeed, 0.0f);
            script.m_IsPlayerBullet = false;
            script.m_GameManager = this;

            m_AlienBullets.Add(script);

            PlaySound(m_AlienFireAudioSources, 0.9f, 1.1f);
        }

        /// <summary>
        /// Only called from UpdateUFO while m_ActiveUFO is set. Its shots share the alien bullet
        /// prefab and list, so they are culled and handled as alien shots.
        /// </summary>
        private void UFOFire()
        {
            GameObject go = Instantiate(m_AlienBulletPrefab, Vector3.zero, Quaternion.identity, transform);
            go.transform.localPosition = m_ActiveUFO.transform.localPosition + m_ActiveUFO.m_UFOBulletStart.localPosition;

            SpaceInvadersBullet script = go.GetComponent<SpaceInvadersBullet>();
            script.m_Velocity = new Vector3(0.0f, -1.0f * m_UFOBulletSpeed, 0.0f);
            script.m_IsPlayerBullet = false;
            script.m_GameManager = this;

            m_AlienBullets.Add(script);

            PlaySound(m_UFOFireAudioSources, 0.9f, 1.1f);
        }

        /// <summary>
        /// Player bullets are created outside this class and must be registered here to be culled,
        /// cleared and tracked on hits.
        /// </summary>
        public void RegisterPlayerBullet(SpaceInvadersBullet xBulletScript)
        {
            m_PlayerBullets.Add(xBulletScript);
        }

        protected override void VEnterMainGameState()
        {
            EnterGameState(MAIN_GAME_STATE.START);
        }

        /// <summary>
        /// Stops a remaining UFO's sound before the sub-state is reset. The objects are left for
        /// VDeleteAll.
        /// </summary>
        protected override void VExitMainGameState()
        {
            if (null != m_ActiveUFO)
            {
                m_ActiveUFO.StopSound();
            }

            EnterGameState(MAIN_GAME_STATE.NOT_SET);
        }

        /// <summary>
        /// Runs the exit hook for the old state before entering the new one. START resets bases,
        /// the player position and the level, then re-enters SPAWN within the same call, so START
        /// never lasts past this call.
        /// </summary>
        private void EnterGameState(MAIN_GAME_STATE eNewState)
        {
            ExitGameState(m_MainGameState);

            m_MainGameState = eNewState;

            switch (m_MainGameState)
            {
                case MAIN_GAME_STATE.START:
                {
                    ResetBases();
                    SetPlayerX(0.0f);

                    m_iLevel = 0;

                    EnterGameState(MAIN_GAME_STATE.SPAWN);
                    break;
                }

                case MAIN_GAME_STATE.SPAWN:
                {
                    SpawnAliens();
                    InitUFOCountdown();
                    break;
                }

                case MAIN_GAME_STATE.PLAY:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// SPAWN scrolls the grid down at a clamped rate until the remaining distance is used up.
        /// PLAY runs aliens, UFO and bullet culling, and starts a new wave at the next level once
        /// all aliens are gone and no UFO remains.
        /// </summary>
        protected override void VUpdateMainGameState()
        {
            switch (m_MainGameState)
            {
                case MAIN_GAME_STATE.SPAWN:
                {
                    float fMove = Time.deltaTime * m_AlienScrollSpeed;
                    // Clamping makes the last frame land exactly on the scroll distance. Example:
                    // 0.1 left at a step of 0.25 moves just 0.1.
                    if (fMove > m_AlienScrollDistanceRemaining)
                    {
                        fMove = m_AlienScrollDistanceRemaining;
                    }

                    MoveAliens(0.0f, -fMove);
                    m_AlienScrollDistanceRemaining -= fMove;

                    if (m_AlienScrollDistanceRemaining <= 0.0f)
                    {
                        EnterGameState(MAIN_GAME_STATE.PLAY);
                    }
                    break;
                }

                case MAIN_GAME_STATE.PLAY:
                {
                    UpdateAliens();
                    UpdateUFO();
                    CheckBullets();

                    if (((0 == m_Aliens.Count)) && (null == m_ActiveUFO))
                    {
                        m_iLevel++;
                        EnterGameState(MAIN_GAME_STATE.SPAWN);
                    }
                    break;
                }
            }

            // Runs in every sub-state. The timer only counts down in SPAWN and PLAY, while the
            // lives check is made in any sub-state.
            UpdateTimeOrLives();
        }

        /// <summary>
        /// In score attack the clock ends the game. In other modes the game ends once the lives
        /// count goes below zero.
        /// </summary>
        private void UpdateTimeOrLives()
        {
            if (m_eGamePlayMode == GAME_PLAY_MODE.SCORE_ATTACK)
            {
                if ((MAIN_GAME_STATE.SPAWN == m_MainGameState) || (MAIN_GAME_STATE.PLAY == m_MainGameState))
                {
                    m_TimeRemaining -= Time.deltaTime;
                    UpdateLivesOrTimeDisplay();

                    if (m_TimeRemaining <= 0.0f)
                    {
                        // GAME OVER
                        EnterBaseState(BASE_GAME_STATE.GAME_OVER);
                    }
                }
            }
            else
            {
                UpdateLivesOrTimeDisplay();

                if (m_LivesRemaining < 0)
                {
                    EnterBaseState(BASE_GAME_STATE.GAME_OVER);
                }
            }
        }

        private void ExitGameState(MAIN_GAME_STATE eState)
        {
            switch (eState)
            {
                case MAIN_GAME_STATE.START:
                {
                    break;
                }

                case MAIN_GAME_STATE.SPAWN:
                {
                    break;
                }

                case MAIN_GAME_STATE.PLAY:
                {
                    break;
                }
            }
        }

        //--------------------------------------------------------------------------------
        public bool PlayerCanMove()
        {
            if (GetBaseGameState() != BASE_GAME_STATE.MAIN_GAME)
            {
                return false;
            }

            return (MAIN_GAME_STATE.PLAY == m_MainGameState) || (MAIN_GAME_STATE.SPAWN == m_MainGameState);
        }

        public bool PlayerCanFire()
        {
            if (GetBaseGameState() != BASE_GAME_STATE.MAIN_GAME)
            {
                return false;
            }

            return (MAIN_GAME_STATE.PLAY == m_MainGameState);
        }

        //--------------------------------------------------------------------------------
        protected override void VDeleteAll()
        {
            int iNumAliens = m_Aliens.Count;
            for (int i = 0; i < iNumAliens; ++i)
            {
                Destroy(m_Aliens[i].gameObject);
            }
            m_Aliens.Clear();

            if (null != m_ActiveUFO)
            {
                Destroy(m_ActiveUFO.gameObject);
                m_ActiveUFO = null;
            }

            int iNumAlienBullets = m_AlienBullets.Count;
            for (int i = 0; i < iNumAlienBullets; ++i)
            {
                Destroy(m_AlienBullets[i].gameObject);
            }
            m_AlienBullets.Clear();

            int iNumPlayerBullets = m_PlayerBullets.Count;
            for (int i = 0; i < iNumPlayerBullets; ++i)
            {
                Destroy(m_PlayerBullets[i].gameObject);
            }
            m_PlayerBullets.Clear();
        }

        //--------------------------------------------------------------------------------
        private void ResetBases()
        {
            int iNumBases = m_PlayerBases.Count;
            for (int i = 0; i < iNumBases; ++i)
            {
                m_PlayerBases[i].Reset();
            }
        }

        private void SetPlayerX(float fX)
        {
            Vector3 newPos = m_ThePlayer.transform.localPosition;
            newPos.x = fX;
            m_ThePlayer.transform.localPosition = newPos;
        }

        /// <summary>
        /// Uses the same curve and Count minus one as NotifyAlienHit, so pitch rises as aliens thin
        /// out, and drops back to the minimum outside SPAWN and PLAY.
        /// </summary>
        private void UpdateMusicPitch()
        {
            if ((MAIN_GAME_STATE.SPAWN == m_MainGameState) || (MAIN_GAME_STATE.PLAY == m_MainGameState))
            {
                int iCurNumAliens = m_Aliens.Count - 1;

                float fNumAliensRatio = m_AlienMoveSpeedVsNumberOfAliens.Evaluate((float)iCurNumAliens);
                fNumAliensRatio = Mathf.Clamp01(fNumAliensRatio);

                m_MusicDesiredPitch = Mathf.Lerp(m_MusicMinPitch, m_MusicMaxPitch, fNumAliensRatio);
            }
            else
            {
                m_MusicDesiredPitch = m_MusicMinPitch;
            }

            if (m_MusicAudioSource.pitch != m_MusicDesiredPitch)
            {
                // Slews toward the target at no more than the per-second limit. Example: pitch
                // 0.9, target 1.1, limit 0.1, dt 0.5 gives 0.95. The target is snapped to once it
                // is within one step.
                float fMaxChange = Time.deltaTime * m_MusicMaxPitchChangePerSecond;
                float fCurPitch = m_MusicAudioSource.pitch;
                float fWantPitch = m_MusicDesiredPitch - fCurPitch;

                if (Mathf.Abs(fWantPitch) <= fMaxChange)
                {
                    m_MusicAudioSource.pitch = m_MusicDesiredPitch;
                }
                else
                {
                    float fNewPitch = m_MusicAudioSource.pitch + (Mathf.Sign(fWantPitch) * fMaxChange);
                    m_MusicAudioSource.pitch = fNewPitch;
                }
            }
        }

        //--------------------------------------------------------------------------------
        private float GetAlienMoveSpeed()
        {
            float fSpeed = m_AlienMoveSpeed;
            float fIncrease = ((float)m_iLevel * m_AlienSpeedIncrease);

            return (fSpeed + fIncrease);
        }

        /// <summary>
        /// Example with defaults 1 to 5 seconds: at level 2 the range is 0.8 to 4.8, and from level
        /// 50 both ends are 0, so aliens fire every frame.
        /// </summary>
        private void SetNextAlienFireDelay()
        {
            float fMin = m_AlienFireMinDelay;
            float fMax = m_AlienFireMaxDelay;
            float fDecrease = ((float)m_iLevel * m_AlienFireDelayDecrease);

            fMin -= fDecrease;
            fMax -= fDecrease;
            if (fMin < 0.0f)
            {
                fMin = 0.0f;
            }
            if (fMax < 0.0f)
            {
                fMax = 0.0f;
            }

            m_AlienFireNextDelay = Random.Range(fMin, fMax);
        }
    }
}
