using UnityEngine;

namespace CyroTra
{
	/// <summary>
	/// One shard: gravity, bounces off the side and top walls, and fades out over its lifespan.
	/// </summary>
	public class SpriteExplosionElement : MonoBehaviour
	{
		// * Set by initiator
		public ArcadeBreakout m_GameManager;

		// * Editor assigned objects
		public SpriteRenderer m_SpriteRenderer;

		// * Needs destroying
		public Sprite m_TempSprite;

		// * Physics state - kind of
		public Vector3 m_Velocity;
		public float m_LifeSpan;
		public float m_TimeAlive;
		bool m_Dead;

		public bool FrameMove()
		{
			// Once dead it stops moving and always reports false.
			if (m_Dead)
			{
				return false;
			}

			Vector3 xCurrPosition = transform.position;

			// * Gravity
			float fGravityMass = 1.0f;
			Vector3 xNewVelocity = m_Gravity / fGravityMass;

			// * Integrate velocity
			m_Velocity += xNewVelocity * Time.deltaTime;

			Vector3 xNewPos = xCurrPosition + m_Velocity * Time.deltaTime;

			// * Bouncing off walls
			float fMyWidth = m_GameManager.m_WallLeft.bounds.max.x;

			float fMyRight = m_GameManager.m_WallRight.bounds.min.x;

			float fTop = m_GameManager.m_WallTop.bounds.min.y;

			if (xNewPos.x < fMyWidth)
			{
				// * Clamp to left wall
				xNewPos.x = fMyWidth;

				// * Reflect off left side's normal
				m_Velocity = Vector3.Reflect (m_Velocity, Vector3.right);
			}
			else if (xNewPos.x > fMyRight)
			{
				// * Clamp to right wall
				xNewPos.x = fMyRight;

				// * Reflect off right side's normal
				m_Velocity = Vector3.Reflect (m_Velocity, Vector3.left);
			}

			// * Bounce off the top - just for extra fun!
			if (xNewPos.y > fTop)
			{
				xNewPos.y = fTop;

				m_Velocity = Vector3.Reflect (m_Velocity, Vector3.down);
			}

			transform.position = xNewPos;

			// * Lifespan
			m_TimeAlive += Time.deltaTime;

			// The final frame still moves and fades before reporting dead.
			m_Dead = m_TimeAlive >= m_LifeSpan;

			// * OPTIONAL: Vapourise effect
			float fTimeAliveFrac = m_TimeAlive / m_LifeSpan;
			fTimeAliveFrac = Mathf.Clamp01 (fTimeAliveFrac);

			float fVapourFrac = 1.0f - fTimeAliveFrac;
			Color xSpriteColor = m_SpriteRenderer.color;
			xSpriteColor.a = fVapourFrac;
			m_SpriteRenderer.color = xSpriteColor;

			return !m_Dead;
		}

		// * Hardcoded gravity, pointing down the world Y axis.
		Vector3 m_Gravity = new Vector3 (0.0f, -10.0f, 0.0f);
	}
}
