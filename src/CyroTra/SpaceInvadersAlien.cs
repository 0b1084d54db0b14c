/*
 * Controls one alien. A hit marks it dead and disables its collider, but it stays in the manager's
 * list while its explosion plays, and only the animation's callback removes and destroys it.
 * Contacts with objects tagged Base are passed to that base.
 */
using UnityEngine;

namespace CyroTra
{
    public class SpaceInvadersAlien : MonoBehaviour
    {
        public Transform                m_AlienBulletStart;

        [HideInInspector]
        public ArcadeSpaceInvaders      m_GameManager;

        private SpriteRenderer          m_MySpriteRenderer;
        private Animator                m_MyAnimator;

        [HideInInspector]
        public Collider2D               m_MyCollider;

        private bool                    m_IsAlive;
        private float                   m_TimeSinceDied;

        //--------------------------------------------------------------------------------
        void Awake()
        {
            m_MySpriteRenderer = GetComponent<SpriteRenderer>();
            m_MyAnimator = GetComponent<Animator>();
            m_MyCollider = GetComponent<Collider2D>();

            // Starts the idle animation as soon as the alien is created.
            m_MyAnimator.SetTrigger("Animate");

            m_IsAlive = true;
        }

        /// <summary>
        /// Disabling the collider stops further hits while the explosion plays. The manager then
        /// recomputes alien speed from the count.
        /// </summary>
        public void DestroyAlien()
        {
            m_IsAlive = false;
            m_TimeSinceDied = 0.0f;

            m_MyCollider.enabled = false;

            m_MyAnimator.SetTrigger("Explode");

            m_GameManager.NotifyAlienHit(this);
        }

        // Called from within the alien death animation.
        public void AnimOnExplosionComplete()
        {
            // The manager drops the alien from its list before the object is destroyed.
            m_GameManager.NotifyAlienDestroyed(this);
            Destroy(gameObject);
        }

        public bool IsDead()
        {
            return (false == m_IsAlive);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.collider.CompareTag("Base"))
            {
                SpaceInvadersBase _base = collision.collider.GetComponent<SpaceInvadersBase>();

                if (null != _base)
                {
                    _base.HandleCollisionWithAlien(this);
                }
            }
        }

        /// <summary>
        /// Stay as well as Enter keeps the base told for as long as the alien overlaps it.
        /// </summary>
        private void OnCollisionStay2D(Collision2D collision)
        {
            if (collision.collider.CompareTag("Base"))
            {
                SpaceInvadersBase _base = collision.collider.GetComponent<SpaceInvadersBase>();
                if (null != _base)
                {
                    _base.HandleCollisionWithAlien(this);
                }
            }
        }

        /// <summary>
        /// Drift factor for a dying alien, falling linearly to zero over 0.5 s. Example: 0.25 s
        /// after death it returns 0.5. Each call advances the timer by fTimeStep.
        /// </summary>
        public float GetMovementScalar(float fTimeStep)
        {
            if (IsDead())
            {
                m_TimeSinceDied += fTimeStep;

                float fTimeRatio = m_TimeSinceDied / 0.5f;
                float fTimeMult = 1.0f - Mathf.Clamp01(fTimeRatio);

                return fTimeMult;
            }

            return 1.0f;
        }
    }
}
