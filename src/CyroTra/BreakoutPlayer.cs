/*
 * Moves the paddle left or right along its local x while the manager allows movement, and clamps
 * it to plus or minus m_PlayerLimitX. It also gives the manager a spawn marker for placing new
 * balls on the paddle.
 */
using UnityEngine;

namespace CyroTra
{
    public class BreakoutPlayer : MonoBehaviour
    {
        [HideInInspector]
        public ArcadeBreakout m_GameManager;

        [Header("Movement")]
        public float m_PlayerMovementSpeed = 4.0f;
        public float m_PlayerLimitX = 4.0f;

        [Header("Ball Spawn")]
        public Transform m_BallSpawnPos;

        void Update()
        {
            if (m_GameManager.PlayerCanMove())
            {
                // Left wins when both directions are held, so the paddle never gets two moves in
                // one frame.
                if (ArcadeGameInputMiddleMan.PlayerMoveLeft())
                {
                    PlayerMoveLeft();
                }
                else if (ArcadeGameInputMiddleMan.PlayerMoveRight())
                {
                    PlayerMoveRight();
                }
            }
        }

        void PlayerMoveLeft()
        {
            Vector3 vPos = transform.localPosition;
            // The move scales with frame time. For example, a speed of 4 at 0.02 s per frame moves
            // 0.08 units.
            vPos.x -= m_PlayerMovementSpeed * Time.deltaTime;

            if (vPos.x < (-m_PlayerLimitX))
            {
                vPos.x = (-m_PlayerLimitX);
            }
            
            transform.localPosition = vPos;
        }

        void PlayerMoveRight()
        {
            Vector3 vPos = transform.localPosition;
            vPos.x += m_PlayerMovementSpeed*Time.deltaTime;
            
            if (vPos.x > (m_PlayerLimitX))
            {
                vPos.x = (m_PlayerLimitX);
            }
            
            transform.localPosition = vPos;
        }

        public void NotifyLost()
        {

        }

        /// <summary>
        /// Returns a world position; the manager converts it into its own local space.
        /// </summary>
        public Vector3 GetBallStartWorldPos()
        {
            return m_BallSpawnPos.position;
        }
    }
}
