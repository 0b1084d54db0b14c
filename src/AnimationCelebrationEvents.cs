/*
 * Receives animation events for the celebration. Start finds the game controller and picks the
 * male or female player animator from the current avatar's gender, falling back to the male player
 * if reading the gender throws. TriggerEndGame opens the end game panel, and StartPlayerDance sets
 * the victory dance flag on the chosen animator.
 */
using UnityEngine;

public class AnimationCelebrationEvents : MonoBehaviour
{
    private GameController gameController;
    [SerializeField] Animator playerAnimator;

    private AvatarManager avatarManager;

    // Start is called before the first frame update
    void Start()
    {
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();
        try
        {
            // A gender that is neither value leaves playerAnimator at its serialized reference.
            if (avatarManager.CurrentAvatarData["gender"].ToString() == "Male")
            {
                playerAnimator = GameObject.Find("Player (male)").GetComponent<Animator>();
            }
            else if (avatarManager.CurrentAvatarData["gender"].ToString() == "Female")
            {
                playerAnimator = GameObject.Find("Player (female)").GetComponent<Animator>();
            }   
        } catch(System.Exception)
        {
            playerAnimator = GameObject.Find("Player (male)").GetComponent<Animator>();
        }
        
    }

    public void TriggerEndGame()
    {
        // Show receives this fixed string as its argument.
        gameController.GetEndGamePanel().Show("EndGamePanel Message 8");
    }

    public void StartPlayerDance()
    {
        playerAnimator.SetBool("StartVictoryDance", true);
    }
}
