/*
 * Relays the hit event of the active player model. SetAnimationEventListener subscribes BallHit to
 * the given AnimationControlBallHit and first unsubscribes from the previous one, so only one
 * model drives it at a time. BallHit marks the ball as hit on the shot manager and then raises
 * this component's own onAnimHitBall.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventMarshaller : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent onAnimHitBall = new UnityEngine.Events.UnityEvent();
    [SerializeField] AnimationControlBallHit amcbh;

    private GameController gameController;

    void Start()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
    }

    public void SetAnimationEventListener(AnimationControlBallHit newAmcbh)
    {
        
        //if already assigned, remove listener from old amcbh
        if (amcbh)
        {
            amcbh.onAnimHitBall.RemoveListener(BallHit);
        }

        //copy in new amcbh
        amcbh = newAmcbh;
        
        // newAmcbh must not be null; reading its event would throw.
        amcbh.onAnimHitBall.AddListener(BallHit);
    }

    void OnDisable()
    {
        // Unity's object test is also false for a destroyed component, so no removal is attempted
        // on it.
        if (amcbh)
        {
            amcbh.onAnimHitBall.RemoveListener(BallHit);
        }
    }
	
    void BallHit()
    {
        Debug.Log("Ball hit & SwingManager.cs Hit Ball function called");

        // Set before the event fires, so listeners already see ballHit as true.
        gameController.GetShotManager().ballHit = true;

        onAnimHitBall?.Invoke();
    }

    
}
