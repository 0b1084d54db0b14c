using UnityEngine;

/// <summary>
/// Trigger volume marking the play area; a ball leaving it is out of bounds.
/// </summary>
public class OutOfBoundsSystem : MonoBehaviour
{
    public GameObject fadeOutScreen;

    protected GameController gameController;

    void Awake()
    {
        //hide self
        gameObject.SetActive(false);
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
    }

    private void OnTriggerExit(Collider other)
    {
        // if the ballis detect to be out of bounds
        if (other.gameObject.CompareTag("Ball"))
        {
            //check to see if ball has already be triggerd out of bounds, as this funciton may be called multiple times. We only want it to execute once.
            if (gameController.GetShotManager().outOfBounds) { return; }

            Debug.Log("OutOfBoundsSystem:: Ball went of out bounds");
            //instantiate the oob UI
            fadeOutScreen.SetActive(true);
            //enable a bool that triggers the oob respawn vfx
            gameController.GetShotManager().outOfBounds = true;

        }
    }
}
