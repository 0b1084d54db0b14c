using UnityEngine;

public class LightFollowCamera : MonoBehaviour
{
    public Transform camera;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Copies only the camera's yaw, so the light turns with the view while its pitch and roll
        // stay at zero.
        Quaternion q = new Quaternion();
        q.eulerAngles = new Vector3(0, camera.rotation.eulerAngles.y, 0);
        gameObject.transform.rotation = q;
    }
}
