using UnityEngine;

public class scooterCtrl : MonoBehaviour
{
    private float delay = 1;
    // Start is called before the first frame update
    void Start()
    {
        // Each scooter gets its own turn factor between 0 and 1, so a group of scooters steers at
        // different rates.
        delay = UnityEngine.Random.Range(0.0f, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // Turns by the axis value times the factor, in degrees per frame.
        transform.Rotate(Vector3.up, Input.GetAxis("Horizontal") * delay);
    }
}
