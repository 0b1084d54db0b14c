/*
 * Component holding a serialized BallData reference, with Start, Update and UpdatePower as empty
 * bodies that perform no work.
 */
using UnityEngine;

public class PowerControl : MonoBehaviour
{
    [SerializeField] BallData ballData;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdatePower()
    {

    }
}
