using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the play and cancel buttons; no behaviour is attached here.
/// </summary>
public class GameLaunchPanel : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField] private Button PlayButton;
    [SerializeField] private Button CancelButton;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
