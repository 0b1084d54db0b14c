using UnityEngine;

namespace CyroTra
{
	/// <summary>
	/// Player ship: clamped horizontal movement, rate-limited firing, and death until the explosion
	/// animation ends.
	/// </summary>
	public class SpaceInvadersPlayer : MonoBehaviour
	{
		[HideInInspector] public ArcadeSpaceInvaders m_GameManager;

		// * Inspector members - movement
		[Header("Movement")]
		public float m_PlayerMovementSpeed = 4.0f;
		public float m_PlayerLimitX = 4.0f;

		// * Inspector members (weapon)
		[Header("Player Weapon")]
		public float m_MinTimeBetweenPlayerShots = 0.2f;
		public float m_PlayerBulletSpeed = 10.0f;

		// * Inspector members (elements)
		[Header("Elements")]
		public Transform m_PlayerBulletStartPos;
		public AudioSource m_PlayerFireSound;

		// * Inspector members (audio)
		[Header("Player Explode")]
		public AudioSource m_PlayerExplodeSound;

		// * Cached components
		Collider2D m_MyCollider;
		Animator m_MyAnimator;

		// * Time since the last shot
		float m_TimeSinceFired = 999.0f;

		// * Member variables
		bool m_IsDead = false;

		private void Awake()
		{
			// * Get cached instances
			m_MyCollider = GetComponent<Collider2D> ();
			m_MyAnimator = GetComponent<Animator> ();
		}

		private void Update()
		{
			// * For when we've fired
			m_TimeSinceFired += Time.deltaTime;

			// * For checking if we can move
			if (!m_IsDead && m_GameManager.PlayerCanMove ())
			{
				// Left wins when both directions are held.
				if (ArcadeGameInputMiddleMan.PlayerMoveLeft())
				{
					PlayerMoveLeft ();
				}
				else if (ArcadeGameInputMiddleMan.PlayerMoveRight())
				{
					PlayerMoveRight ();
				}

				// * For firing
				if (ArcadeGameInputMiddleMan.PlayerFire() && m_GameManager.PlayerCanFire ())
				{
					PlayerFire ();
				}
			}
		}

		void PlayerMoveLeft()
		{
			Vector3 xNewPos = transform.localPosition;

			xNewPos.x -= m_PlayerMovementSpeed * Time.deltaTime;

			if (xNewPos.x < -m_PlayerLimitX)
			{
				xNewPos.x = -m_PlayerLimitX;
			}

			transform.localPosition = xNewPos;
		}

		void PlayerMoveRight()
		{
			Vector3 xNewPos = transform.localPosition;

			xNewPos.x += m_PlayerMovementSpeed * Time.deltaTime;

			if (xNewPos.x > m_PlayerLimitX)
			{
				xNewPos.x = m_PlayerLimitX;
			}

			transform.localPosition = xNewPos;
		}

		void PlayerFire()
		{
			if (m_TimeSinceFired < m_MinTimeBetweenPlayerShots)
			{
				return;
			}

			// * Create bullet
			GameObject xBullet = Instantiate (m_GameManager.m_PlayerBulletPrefab, Vector3.zero, Quaternion.identity, m_GameManager.transform);
			xBullet.transform.localPosition = transform.localPosition + m_PlayerBulletStartPos.localPosition;

			SpaceInvadersBullet xBulletScript = xBullet.GetComponent<SpaceInvadersBullet> ();

			xBulletScript.m_Velocity = new Vector3 (0.0f, 1.0f * m_PlayerBulletSpeed, 0.0f);
			xBulletScript.m_IsPlayerBullet = true;
			xBulletScript.m_GameManager = m_GameManager;

			m_GameManager.RegisterPlayerBullet (xBulletScript);

			// * No need to wait for animation to finish
			m_PlayerFireSound.Play ();

			m_TimeSinceFired = 0.0f;
		}

		/// <summary>
		/// Stays dead until AnimOnExplosionComplete runs from the animation.
		/// </summary>
		public void NotifyHit()
		{
			m_IsDead = true;

			// * Switch off the collider to prevent follow up collisions
			m_MyCollider.enabled = false;

			// * Play the sound
			m_PlayerExplodeSound.Play ();

			// * Play the animation
			m_MyAnimator.SetTrigger ("Explode");
		}

		// ! NOTE: This is tied to an animation event. Don't move it without changing the events!
		public void AnimOnExplosionComplete()
		{
			// Restores collider and control in reverse order of NotifyHit.
			m_MyAnimator.SetTrigger ("Static");
			m_MyCollider.enabled = true;
			m_IsDead = false;

			m_GameManager.NotifyPlayerRespawned ();
		}
	}
}
