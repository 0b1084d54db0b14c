using UnityEngine;

namespace CyroTra
{
	/// <summary>
	/// Moves by a set velocity each frame and forwards hits to the game manager according to who
	/// fired.
	/// </summary>
	public class SpaceInvadersBullet : MonoBehaviour
	{
		// * Set by Game Manager
		[HideInInspector] public bool m_IsPlayerBullet = true;
		[HideInInspector] public Vector3 m_Velocity;
		[HideInInspector] public ArcadeSpaceInvaders m_GameManager;

		BoxCollider2D m_BoxCollider;
		Rigidbody2D m_RB;
		void Awake()
		{
			m_RB = GetComponent<Rigidbody2D> ();
			m_BoxCollider = GetComponent<BoxCollider2D> ();
		}

		void Update()
		{
			// * SimpleTransform
			transform.localPosition += m_Velocity * Time.deltaTime;
		}

		/// <summary>
		/// Edges come from the collider size only, ignoring its offset and the object's scale.
		/// </summary>
		public float GetLeftX()
		{
			float fX = transform.localPosition.x;
			float fWidth = m_BoxCollider.size.x;

			return fX - 0.5f * fWidth;
		}

		public float GetRightX()
		{
			float fX = transform.localPosition.x;
			float fWidth = m_BoxCollider.size.x;
			return fX + 0.5f * fWidth;
		}

		void OnCollisionEnter2D (Collision2D collision)
		{
			// * Tell manager
			if (collision.collider.CompareTag("Base"))
			{
				m_GameManager.OnBaseHit (collision.collider, this, m_IsPlayerBullet);
			}
			else
			{
				if (m_IsPlayerBullet)
				{
					// ! Player bullets may not hit the player, that's just silly
					if (collision.collider.CompareTag("Player"))
					{
						return;
					}
					// * Player bullet alien hit
					else if (collision.collider.CompareTag("Alien"))
					{
						m_GameManager.OnAlienHit (collision.collider, this);
					}
					else if (collision.collider.CompareTag("UFO"))
					{
						m_GameManager.OnUFOHit (collision.collider, this);
					}
				}
				else
				{
					// ! Alien and UFO bullets may not hit the aliens, that's UFO-ing against your own team.
					if (collision.collider.CompareTag("Alien") || collision.collider.CompareTag("UFO"))
					{
						return;
					}
					else if (collision.collider.CompareTag("Player"))
					{
						m_GameManager.OnPlayerHit (this);
					}
				}
			}
		}
    }
}
