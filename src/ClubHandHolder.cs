using UnityEngine;

/// <summary>
/// Marker only: AvatarPlayerSelector finds each character's hand by this component.
/// </summary>
public class ClubHandHolder : MonoBehaviour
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
