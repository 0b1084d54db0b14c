/*
 * Adapts the golf ball's physics to the surface type of the mesh colliders it hits. When a
 * collision involves a collider that carries MRMeshSurfaceData, that data is stored. The ball's
 * bounciness and drag are then set from SurfaceTypeLookup, and a sound and a particle effect play.
 * Leaving such a collider puts the drag back to 0.4. The shot start and shot end events from
 * MoveBall reset bounciness to 1 and drag to 0.4, so each shot starts from the same values.
 */
using UnityEngine;

public class MRMeshCollisionChecker : MonoBehaviour
{
	// External References
	private GameController gameController = null;
	private GameObject golfBall = null; // Only one ball in this mode, shortcut reference to it
    [SerializeField] private bool golfBallGrounded = false;
    [SerializeField] private bool golfBallAboutToBeGrounded = false;


    // Mesh muck
    MRMeshSurfaceData currentSurfaceData = null;

    // Golf Physics
    Collider ballCollider = null;
    PhysicMaterial ballPhysicMat = null;
    Rigidbody ballRigidbody = null;


	// Runtime Methods

	void Start()
	{
		// Needs a scene object named exactly "Game Controller"; the ball, its collider material
		// and its rigidbody are cached here once.
		gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
		golfBall = gameController.GetMoveBall().gameObject;
        ballRigidbody = golfBall.GetComponent<Rigidbody>();
        ballCollider = golfBall.GetComponent<Collider>();
        ballPhysicMat = ballCollider.material;

		// Subscribe to shot start and end events
		gameController.GetMoveBall().onShotStart.AddListener(ShotStart);
		gameController.GetMoveBall().onShotEnd.AddListener(ShotEnd);
    }


	// Collision Methods
	void OnCollisionEnter(Collision collision)
	{
		if(collision.collider.GetComponent<MRMeshSurfaceData>() != null)
		{
            MRMeshSurfaceData surfaceData = collision.collider.GetComponent<MRMeshSurfaceData>();
            if (surfaceData != null)
            {
                currentSurfaceData = surfaceData;
                // Order matters: PreUpdateBallPhysics sets drag to the lookup value and
                // UpdateBallDragPhysics then adds it again, so the final drag is twice the lookup
                // value.
                PreUpdateBallPhysics();
                golfBallGrounded = true;
                UpdateBallBouncePhysics();
                UpdateBallDragPhysics();
                PlayBallCollisionAudio();
                PlayBallCollisionEffect();
            }
            Debug.LogError("Hit ground: " + currentSurfaceData.SurfaceType);
        }
	}


	void OnCollisionExit(Collision collision)
	{
		if (collision.collider.GetComponent<MRMeshSurfaceData>() != null)
        {
            golfBallGrounded = false;
            // This is the same drag that ResetBallPhysics restores; bounciness keeps the value the
            // surface set until the next reset.
            ballRigidbody.drag = 0.4f;
        }
    }

    private void PreUpdateBallPhysics()
    {
        // Update ball values to verify the change register
        if (currentSurfaceData != null)
        {
            float bounciness = SurfaceTypeLookup.BouncinessLookup[currentSurfaceData.SurfaceType];
            // The lookup holds how much a surface takes off the full bounciness, as TerrainCollisionChecker reads it.
            ballPhysicMat.bounciness = Mathf.Max(0f, 1f - bounciness);
            float drag = SurfaceTypeLookup.DragLookup[currentSurfaceData.SurfaceType];
            ballRigidbody.drag = drag;
        }
    }

    private void UpdateBallBouncePhysics()
    {
        if(currentSurfaceData != null)
        {
            float bounciness = SurfaceTypeLookup.BouncinessLookup[currentSurfaceData.SurfaceType];
            ballPhysicMat.bounciness = Mathf.Max(0f, 1f - bounciness);
        }
    }

    private void UpdateBallDragPhysics()
    {
        if (currentSurfaceData != null)
        {
            float drag = SurfaceTypeLookup.DragLookup[currentSurfaceData.SurfaceType];
            // Adds to the drag PreUpdateBallPhysics just set: a lookup drag of 5 gives 5 + 5 = 10,
            // which meets the threshold below and stops the ball dead.
            ballRigidbody.drag += drag;
            if (ballRigidbody.drag >= 10)
            {
                ballRigidbody.velocity = Vector3.zero;
                ballRigidbody.angularVelocity = Vector3.zero;
            }
        }
    }

    private void PlayBallCollisionAudio()
	{
        if (currentSurfaceData != null)
		{
            float yVelocity = golfBall.GetComponent<Rigidbody>().velocity.y;
            yVelocity = Mathf.Max(yVelocity, 1f);//minimum is Y Velocity of 1

            // Example: an upward speed of 4 passes 0.4 as the last argument, while any speed at or
            // below 1, including downward, passes 0.1.
            gameController.GetGameplayAudioManager().PlaySound(gameController.GetGameplayAudioManager().golfBallAudioSource, currentSurfaceData.BounceSound, (yVelocity / 10));
        }
	}

    private void PlayBallCollisionEffect()
	{
		if(currentSurfaceData != null && currentSurfaceData.BounceEffect != null)
        {
            // The spawned effect is destroyed three seconds later.
            Destroy(Instantiate(currentSurfaceData.BounceEffect, golfBall.transform.position, Quaternion.identity), 3);
        }
	}


	// Ball Handlers
	private void ShotStart()
	{
        ResetBallPhysics();
    }


	private void ShotEnd()
	{
		ResetBallPhysics();
    }


	private void ResetBallPhysics()
	{
        ballPhysicMat.bounciness = 1f;
        ballRigidbody.drag = 0.4f;
    }
}
