using UnityEngine;

/// <summary>
/// Empty behaviour; attaching it to an object has no effect.
/// </summary>
public class CheckAlreadyInstalled : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
