/*
 * Holds a brick's sprite renderer and collider for ArcadeBreakout, which colours the brick and
 * reads its sprite for explosions. DestroyBrick marks the brick dead and disables its collider, so
 * later hits miss it, but it does not destroy the object.
 */
using UnityEngine;

namespace CyroTra
{
    public class BreakoutBrick : MonoBehaviour
    {
        [HideInInspector] public ArcadeBreakout m_GameManager;
        
        private SpriteRenderer m_MySpriteRenderer;

        [HideInInspector] public Collider2D m_MyCollider;

        private bool m_IsAlive;
        private float m_TimeSinceDied;

        void Awake()
        {
            m_MySpriteRenderer = GetComponent<SpriteRenderer>();
            m_MyCollider = GetComponent<Collider2D>();

            m_IsAlive = true;
        }

        public void DestroyBrick()
        {
            m_IsAlive = false;
            m_TimeSinceDied = 0.0f;

            // With the collider disabled, circle casts stop hitting this brick even though it
            // stays in the scene.
            m_MyCollider.enabled = false;
        }

        public bool IsDead()
        {
            return !m_IsAlive;
        }

        public void SetColour(Color xCol)
        {
            m_MySpriteRenderer.color = xCol;
        }

        public SpriteRenderer GetSpriteRenderer()
        {
            return m_MySpriteRenderer;
        }

    }
}
