using UnityEngine;

public class Rotate : MonoBehaviour
{
    [SerializeField]
    float Speed;
    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per second around the local Z axis, independent of frame rate.
        transform.Rotate(0, 0, Speed*Time.deltaTime);
    }
}
