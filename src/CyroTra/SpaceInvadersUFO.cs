using UnityEngine;

namespace CyroTra
{
	/// <summary>
	/// Bonus saucer whose looped sound starts on Awake and stops when shot or on StopSound.
	/// </summary>
	public class SpaceInvadersUFO : MonoBehaviour
	{
		// * Editor assigned objects
		public Transform m_UFOBulletStart;

		// * Set by the game manager
		[HideInInspector] public ArcadeSpaceInvaders m_GameManager;

		// * Cached components
		SpriteRenderer m_MySpriteRenderer;
		Animator m_MyAnimator;
		Collider2D m_MyCollider;
		public AudioSource m_UFOLoopedSound;

		// * Member variables
		bool m_IsAlive;

		private void Awake()
		{
			m_MySpriteRenderer = GetComponent<SpriteRenderer> ();
			m_MyAnimator = GetComponent<Animator> ();
			m_MyCollider = GetComponent<Collider2D> ();

			// Nothing happens on start up currently so we can stay static
			m_MyAnimator.SetTrigger ("Static");

			m_IsAlive = true;

			m_UFOLoopedSound.Play ();
		}

		public void DestroyUFO()
		{
			// * Switch flag
			m_IsAlive = false;

			// * Switch OFF the collider to prevent the UFO from colliding with mutiple bullets resulting in race conditions
			m_MyCollider.enabled = false;

			// * Play the explosion animation
			m_MyAnimator.SetTrigger ("Explode");

			// * Notify the game manager so we can spawn the bonus sprite
			m_GameManager.NotifyUFOHit (this);

			m_UFOLoopedSound.Stop ();
		}

		/// <summary>
		/// Runs at the end of the explosion animation; the manager is told before the object is
		/// destroyed.
		/// </summary>
		public void AnimOnExplosionComplete()
		{
			// * Notify game manager so it can clear out this object
			m_GameManager.NotifyUFODestroyed(this);

			// * Delete yourself
			Destroy (gameObject);
		}

		public bool IsDead()
		{
			return !m_IsAlive;
		}

		public void StopSound()
		{
			m_UFOLoopedSound.Stop ();
		}
	}
}
