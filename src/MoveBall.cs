using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// Drives one golf ball shot: curve from swing accuracy, player spin, wind, standstill detection,
/// surface and water reactions, and the hole-in score text.
/// </summary>
public class MoveBall : MonoBehaviour
{
	// UnityEvents
	public UnityEvent onShotStart = new UnityEvent(); 
	public UnityEvent onBallBounce = new UnityEvent(); 
	public UnityEvent onShotEnd = new UnityEvent(); 

	public event System.Action CalcRewardsOnShotEnded;

    // Private
    BallStats Stats;
	Vector3 StartPos = Vector3.zero;
	Vector3 LastFrameVelocity = Vector3.zero;
	public bool StrikeBall = false;
    public bool BallHasBeenHit = false;
	public bool HasBounced = false;
	public bool HasBackspinAdded = false;
	public bool BallIsInWater = false;
    public float magnusConstant = 0.03f;
	public GameObject waterSplashPrefab; 
    public GameObject leavesFallPrefab;
	private float origDrag = 0f;

	public AudioSource As; 
	public Renderer MyBallRenderer;
	[HideInInspector] public Rigidbody MyRigidBody = null;
	[HideInInspector] public int hitFrame = 0;

	public Vector3 DebugSpinVector = new Vector3(5, 0, 0);
	public float DebugPower = 1f;

    public float ballSinkSpeed;//Speed of the ball in water

    Coroutine inWaterRoutine;//Track in water coroutine
    GameController gameController;


	// Start is called before the first frame update
	void Awake()
    {
        // Requires a scene object named "Game Controller" with a GameController; Awake throws if
        // it is missing or renamed.
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
		MyRigidBody = GetComponent<Rigidbody>();
        // Kept as the Rigidbody drag at load time.
        origDrag = MyRigidBody.drag;
		gameObject.layer = LayerMask.NameToLayer("Ball");

        ballSinkSpeed = 0.001f;//Speed of ball in water

        // Subscription happens only if RewardManager already exists when this ball wakes.
        if (RewardManager.instance)
            RewardManager.instance.SubscribeMoveBallShotEnded();
		
    }

	public void SetLaunchAngle(float launchAngle)
	{
		Debug.Log("Launch angle set to " + launchAngle.ToString());
		Vector3 eulers = transform.eulerAngles;
		// Pitch is negated so a positive launch angle tilts the nose up; 15 becomes an x euler of
		// -15.
		eulers.x = -launchAngle; //need to negate the pitch to make sure d-pad up is and positive launch angle and vice-versa

		transform.eulerAngles = eulers;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		//Ball fowrward direction 
		var direction = transform.TransformDirection(Vector3.forward) * 20;
		Gizmos.DrawRay(transform.position, direction);
		//Ball right direction 
		Gizmos.color = Color.red;
		direction = transform.TransformDirection(Vector3.right) * 5;
		Gizmos.DrawRay(transform.position, direction);
		//Ball up direction 
		Gizmos.color = Color.yellow;
		direction = transform.TransformDirection(Vector3.up) * 5;
		Gizmos.DrawRay(transform.position, direction);
	}

	void FixedUpdate()
	{
		//Update the distance to the hole
		if (ModeSelector.IsArcadePar3Mode())
		{
			// In Par 3 arcade mode the distance text only refreshes once the shot has ended.
			if (gameController.GetShotManager().shotEnded)
			{
				gameController.GetUIManager().statsBallDistanceText.enabled = true;//This is disabled whe greeen is active
				gameController.GetUIManager().UpdateBallDistanceText(gameController.GetPar3Manager().GetDistanceToHole());
			}
		}
		else gameController.GetUIManager().UpdateBallDistanceText(gameController.GetShotManager().distance);
        

        //Ball sink behaviour in water
        if (BallIsInWater)
        {
            // MovePosition is used because the ball is kinematic in water; at 0.001 per physics
            // step and 50 steps a second it sinks about 0.1 units a second.
            MyRigidBody.MovePosition(transform.position + new Vector3(0, -ballSinkSpeed, 0));//Move Ball down, slightly

            //Reset ball sink state when it's kinematic
            if (inWaterRoutine == null)//Ensure time isn't reset each frame
            {
                inWaterRoutine = StartCoroutine(ResetBallIsInWater());
            }
        }

        // Spin, wind and standstill logic only run between the hit and the end of the shot.
        if (!BallHasBeenHit) { return; }
        var spinInput = new Vector3(0,0,0);

        //Apply launch spin and magnus effect
        if (gameController.GetInputManager().currentInput == "Swipe")
        {

            // The curve force scales with the magnitude of the accuracy value; the sign only picks
            // the branch, so both sides use the same positive multiplier on the cross product.
            if (gameController.GetSwingManager().LeftRightAccUp >= 0)//run right
            {
                if (gameController.GetSwingManager().powerOverloaded)
                {
                    // Magnus-style force: constant times accuracy times 1.5 times spin cross
                    // velocity; with constant 0.03 and accuracy 1 that is 0.045 times the cross
                    // product.
                    spinInput = magnusConstant * gameController.GetSwingManager().LeftRightAccUp * 1.5f * Vector3.Cross(MyRigidBody.angularVelocity, MyRigidBody.velocity); //Fade angle
                }
                else
                {
                    spinInput = magnusConstant * gameController.GetSwingManager().LeftRightAccUp * 1.5f * Vector3.Cross(MyRigidBody.angularVelocity, MyRigidBody.velocity);//Fade angle
                }
            }
            else if (gameController.GetSwingManager().LeftRightAccUp < 0)//run left
            {
                if (gameController.GetSwingManager().powerOverloaded)
                {
                    spinInput = magnusConstant * -gameController.GetSwingManager().LeftRightAccUp * 1.5f * Vector3.Cross(MyRigidBody.angularVelocity, MyRigidBody.velocity);//Draw angle
                }
                else
                {
                    spinInput = magnusConstant * -gameController.GetSwingManager().LeftRightAccUp * 1.5f * Vector3.Cross(MyRigidBody.angularVelocity, MyRigidBody.velocity);//Draw angle
                }

            }
        }
        else if(gameController.GetInputManager().currentInput == "Click")
        {
            // Click input uses the top accuracy value the same way swipe input uses its left-right
            // accuracy.
            if (gameController.GetThreeClickManager().GetTopAccuracy() >= 0)//run right
            {
                spinInput = magnusConstant * gameController.GetThreeClickManager().GetTopAccuracy() * 1.5f * Vector3.Cross(MyRigidBody.angularVelocity, MyRigidBody.velocity); //Fade angle
            }
            else if (gameController.GetThreeClickManager().GetTopAccuracy() < 0)//run left
            {
                spinInput = magnusConstant * -gameController.GetThreeClickManager().GetTopAccuracy() * 1.5f * Vector3.Cross(MyRigidBody.angularVelocity, MyRigidBody.velocity);//Draw angle

            }
        }

        // The y component is replaced by the player's forward or backspin value, ignoring the
        // Magnus y term.
        spinInput = new Vector3(spinInput.x, gameController.GetUIManager().forwardBackspinManager.GetForwardBackspinVal(), spinInput.z); //Add player alterable spin
        // Decays the spin value toward zero each physics step; at 0.02 s steps it keeps about 96
        // percent per step.
        gameController.GetUIManager().forwardBackspinManager.SetForwardBackspinVal(Mathf.Lerp(gameController.GetUIManager().forwardBackspinManager.GetForwardBackspinVal(), 0, Time.fixedDeltaTime * 2));  // Always reset back to 0

        // A magnusConstant of zero or below disables both curve and player spin, but not wind.
        if (magnusConstant > 0) { MyRigidBody.AddForce(spinInput); }//Add Launch spin and magnus effect

        ApplyWind();//Add wind

		// Frame count since this ball was hit 
		if (Time.frameCount > hitFrame + 10)
		{
			if (MyRigidBody.velocity.magnitude < 0.3f)
			{
                //Update standstill time and return if ball hasn't been stopped long enough
                gameController.GetShotManager().DecreaseBallStandstillTime(Time.fixedDeltaTime);
                // The standstill timer counts down while speed stays under 0.3, and it is also the
                // lerp factor, so damping weakens as it runs out.
                float standstillTime = gameController.GetShotManager().GetBallStandstillTime();
                Vector3 newVelocity = Vector3.Lerp(MyRigidBody.velocity, Vector3.zero, standstillTime);
                if (!MyRigidBody.isKinematic)
                {
                    // Setting velocity on a kinematic body would fight the switch made when the
                    // shot ends.
                    MyRigidBody.velocity = newVelocity; //Fix overshooting applying velocity after we have called shotEnded and swapped to kinematic      
                    // Angular velocity is set from the linear velocity vector, so both drop
                    // together.
                    MyRigidBody.angularVelocity = newVelocity;
                }

                //Finish Shot if the ball has stopped
                if (standstillTime <= 0)
                {
                    // Order matters: the flag is cleared and the body made kinematic before
                    // listeners run, so nothing re-enters this path during the callbacks.
                    BallHasBeenHit = false;
                    MyRigidBody.isKinematic = true;//Prevent ball from shaking after landing

                    // Exit the game event that informs UI the ball has come to a stop
                    CalcRewardsOnShotEnded?.Invoke();
                    onShotEnd?.Invoke();
                    // The timer restarts at one second so the next shot needs a full second below
                    // 0.3 speed.
                    gameController.GetShotManager().ResetBallStandstillTime(1f);//reset the timer
                    return;
                }
            }
			
		}
		// Distance is a straight line from StartPos, including height, not ground distance.
		Stats.distance = Vector3.Distance (transform.position, StartPos);

		if (transform.position.y > Stats.height) {
			Stats.height = transform.position.y;
		}

		LastFrameVelocity = MyRigidBody.velocity;

	}

    void ApplyWind()
    {
        // Wind is quartered and its x and z are mapped onto the camera's right and forward, so the
        // same wind pushes differently as the camera turns.
        Vector3 dir = gameController.GetShotManager().GetCurrentWind() / 4;
        Vector3 camForward = gameController.GetCameraFollow().transform.forward;// Change world-space wind to screen-space
        Vector3 camRight = gameController.GetCameraFollow().transform.right;

        var windForce = dir.x * camRight + dir.z * camForward;

        MyRigidBody.AddForce(windForce, ForceMode.Force);

        float rate = gameController.GetShotManager().GetWindDepleteSpeed();
        // Subtracts the same rate from x and z every physics step.
        gameController.GetShotManager().ReduceCurrentWind(new Vector3(rate, 0, rate)); //Reduce wind over time
    }

    void OnCollisionEnter(Collision collision)
	{
		// Bounces before the shot is hit are ignored.
		if (BallHasBeenHit)
		{
			HasBounced = true;

			// Sound events for hitting the ground
			if (MyRigidBody.velocity.magnitude > 3)
				onBallBounce?.Invoke();

            if (!HasBackspinAdded)
            {
                HasBackspinAdded = true;
            }

            // Collider names decide the reaction; renaming terrain, tree or barrier objects
            // changes which branch runs.
            if (collision.collider.name.Contains("Terrain")){
                collision.collider.GetComponent<TerrainCollisionChecker>().PlayBallCollisionAudio();
			    collision.collider.GetComponent<TerrainCollisionChecker>().PlayBallCollisionEffect();
                

                //Particle: we want to know if a shot has hit a tree, if the height of the shot is higher then the terrain.sample. ball with collider + 2m
                if (DidHitATree(collision.collider.GetComponent<Terrain>(), this.transform.position))//if height offset greater than, then we assume a tree was hit
                {
                    //create leavesFall prefab at collision position on terrain
                    GameObject leavesFall = Instantiate(leavesFallPrefab);
                    leavesFall.transform.parent = this.transform.parent;
                    leavesFall.transform.position = this.transform.position;
                    // Parenting is dropped so the effect stays put while the ball moves or is
                    // destroyed.
                    leavesFall.transform.parent = null;
                    Destroy(leavesFall, 10);
                }

            }
            else if (collision.collider.name.Contains("tree"))
            {

                //create leavesFall prefab at collision position on tree
                GameObject leavesFall = Instantiate(leavesFallPrefab);
                leavesFall.transform.parent = this.transform.parent;
                leavesFall.transform.localPosition = this.transform.position;
                leavesFall.transform.parent = null;
                Destroy(leavesFall, 10);
            }
            else if (collision.collider.CompareTag("Target"))
            {
                float speed = MyRigidBody.velocity.magnitude;
                GameplayAudioManager audio = gameController.GetGameplayAudioManager();
                audio.PlayRandomSound(audio.golfBallAudioSource, audio.targetHitSounds, (speed / 10));
            }
            else if (collision.collider.name.Contains("barrier") || collision.collider.name.Contains("mesh .001"))
            {
                float speed = MyRigidBody.velocity.magnitude;
                GameplayAudioManager audio = gameController.GetGameplayAudioManager();
                audio.PlayRandomSound(audio.golfBallAudioSource, audio.targetHitSounds, (speed / 10));
            }

            #region Water

            // Layer 4 is Unity's built-in Water layer.
            if (collision.collider.gameObject.layer == 4)//LayerMask.NameToLayer("Water") = 4
            {
                // Captured before making the body kinematic; a falling ball gives a negative
                // value.
                float yVelocity = MyRigidBody.velocity.y;//Ball has just hit this velocity

                //make ball float, make ball slowly sink down
                GetComponent<Rigidbody>().isKinematic = true;

                GameObject waterSplash = Instantiate(waterSplashPrefab);
                waterSplash.transform.parent = this.transform.parent;
                waterSplash.transform.position = this.transform.position + new Vector3(0, 0.1f, 0);
                waterSplash.transform.localEulerAngles = new Vector3(-90, 0, 0);
                // Scale follows impact speed; a y velocity of -6 gives x and y scales of -2 and a
                // child scale of -1.2.
                waterSplash.transform.localScale = new Vector3(yVelocity / 3, yVelocity / 3, 1);
                waterSplash.transform.GetChild(0).localScale = new Vector3(yVelocity / 5, yVelocity / 5, yVelocity / 5);
                waterSplash.transform.parent = null;
                Destroy(waterSplash, 3);

                //play splash audio
                GameplayAudioManager audio = gameController.GetGameplayAudioManager();
                // Audio needs a positive volume, so any downward or zero speed becomes 1, giving
                // volume 0.1.
                if (yVelocity <= 0)//minimum is Y Velocity of 1
                    yVelocity = 1;

                audio.PlayRandomSound(audio.golfBallAudioSource, audio.waterSplashes, (yVelocity / 10));

                BallIsInWater = true;
                gameController.GetPar3Manager().ballIsInWater = true;
            }

            #endregion

        }
	}

	void OnTriggerEnter(Collider other)
	{
        // Entering the hole trigger ends play for this ball: camera follow stops, the score panel
        // shows, and the ball's parent is destroyed.
        if (other.gameObject.layer == LayerMask.NameToLayer("InTheHole"))
        {
            GetComponent<BallData>().IsInTheHole = true;
            Camera.main.GetComponent<CameraFollow>().enabled = false; //disable
            // Requires a scene object named "FSXBallInTheHolePanel" whose first child is the panel
            // to show.
            GameObject ballInTheHolePanel = GameObject.Find("FSXBallInTheHolePanel");
            ballInTheHolePanel.transform.GetChild(0).gameObject.SetActive(true);
            Text bitText = ballInTheHolePanel.transform.GetComponentInChildren<Text>();
            int par = GetComponent<BallData>().TeePlayingFrom.GetComponent<MarkerSettings>().Par;

            // Score text depends on stroke count against the tee's par; stroke 2 on par 4 gives
            // "Eagle!".
            switch (GetComponent<BallData>().CurrentStroke)
            {
                case 1:
                    bitText.text = "Hole In 1";
                    break;
                case 2:
                    if (par == 3)
                        bitText.text = "Birdie!";
                    if (par == 4)
                        bitText.text = "Eagle!";
                    if (par == 5)
                        bitText.text = "Albatross";
                    break;
                case 3:
                    if (par == 3)
                        bitText.text = "Par!";
                    if (par == 4)
                        bitText.text = "Birdie!";
                    if (par == 5)
                        bitText.text = "Eagle!";
                    break;
                case 4:
                    if (par == 3)
                        bitText.text = "Bogey!";
                    if (par == 4)
                        bitText.text = "Par!";
                    if (par == 5)
                        bitText.text = "Birdie!";
                    break;
                case 5:
                    if (par == 3)
                        bitText.text = "2* Bogey!";
                    if (par == 4)
                        bitText.text = "Bogey!";
                    if (par == 5)
                        bitText.text = "Par!";
                    break;
                case 6:
                    if (par == 3)
                        bitText.text = "3* Bogey!";
                    if (par == 4)
                        bitText.text = "2* Bogey!";
                    if (par == 5)
                        bitText.text = "Bogey!";
                    break;
                case 7:
                    if (par == 3)
                        bitText.text = "Oh Dear!";
                    if (par == 4)
                        bitText.text = "3* Bogey!";
                    if (par == 5)
                        bitText.text = "2* Bogey!";
                    break;
                case 8:
                    if (par == 3)
                        bitText.text = "That sucks!";
                    if (par == 4)
                        bitText.text = "Oh Dear!";
                    if (par == 5)
                        bitText.text = "3* Bogey!";
                    break;
                // Nine strokes gives the same text on any par, and more than nine falls to the
                // default.
                case 9:
                    bitText.text = "Go Home!";
                    break;
                default:
                    bitText.text = "Practice maybe?";
                    break;
            }

            Destroy(transform.parent.gameObject);//destroy ball
        }
    }

	/// <summary>
	/// Restores the Ball layer after leaving any trigger that is not on the BallInHole layer.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer != LayerMask.NameToLayer("BallInHole"))
		{
			this.gameObject.layer = LayerMask.NameToLayer("Ball");
		}
	}

    //Ball isn't immediately given a kinematic component from water, get to position its dropping to orientate reflection materials from boolean
    IEnumerator ResetBallIsInWater()
    {
        // Two seconds after entering water the sinking stops.
        yield return new WaitForSeconds(2);
        BallIsInWater = false;
        inWaterRoutine = null;
    }

    bool DidHitATree(Terrain terrain, Vector3 hitPos)
    {
        bool didHit = false;
        double worldHeight = terrain.SampleHeight(hitPos);
        // Height comes from the terrain heightmap, so anything two units above ground counts as a
        // tree.
        if (hitPos.y > (worldHeight + 2f))
        {//if height offset greater than, then we assume a tree was hit
            didHit = true;
        }
        return didHit;
    }


}
