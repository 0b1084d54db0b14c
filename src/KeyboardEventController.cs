using UnityEngine;

/// <summary>
/// Attach to a panel so Escape closes it.
/// </summary>
public class KeyboardEventController : MonoBehaviour
{
    private void Update()
    {
        //If the escape key is pressed then deactivate the object
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Because it deactivates itself, Update stops and the panel stays hidden until
            // something enables it again.
            gameObject.SetActive(false);
        }
    }
}
