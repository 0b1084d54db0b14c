using UnityEngine;

/// <summary>
/// Empty behaviour; it adds no logic to the object it sits on.
/// </summary>
public class UIPrompt : MonoBehaviour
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
