using UnityEngine;

public class BallData : MonoBehaviour
{
    //custom ball logic
    public float BallVelocity = 10f; // Set to medium club measurement
    public float Mass = 0.2f;
    public float Radius = 0.05f;
    public float C_d = 0.24f; // Dimple coefficient of drag
    public float C_l = 0.5f; // Coefficient of lift
    public Vector3 SliceDrawVector = new Vector3(0,0,0);
    public float rho = 1.225f; // air density
    
    public float AimAngle;
    public Transform PinPlayingTo;
    public Transform TeePlayingFrom;
    public int BackSpin;
    public bool ApplySpin;
    public bool IsInTheHole;
    public int CurrentStroke;
    public float DistanceHit;
    public bool DrawLine;
    // Start is called before the first frame update
    void Start()
    {
        // Set at runtime so lookups by the "Ball" tag find this object. Unity throws if the tag is
        // not defined in the project.
        gameObject.tag = "Ball";
    }

    // Update is called once per frame
    void Update()
    {
        if(DrawLine) {
            // Each frame adds a one unit ray along the velocity that lasts 300 s, so a trail of
            // directions builds up. The object needs a Rigidbody.
            Debug.DrawLine(transform.position, transform.position + GetComponent<Rigidbody>().velocity.normalized, Color.red, 300);
        }
    }
}

[System.Serializable]
public struct BallStats
{ 
    public float distance;
    public float height;
    public int score;
    public bool scoreCounted;
    public bool pinHit;
    public bool holedIt;
    public bool BonusBall;
    public bool SoundPlayed;

    public override string ToString()
    {
        // The true flag pretty-prints all fields for logging.
        return JsonUtility.ToJson(this, true);
    }
}
