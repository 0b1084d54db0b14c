// Stand-in for the two-wheeled vehicle controller Vehicle2Wheel (outside asset): keeps whether the vehicle runs.
public class Vehicle2Wheel : UnityEngine.MonoBehaviour
{
    public bool Running { get; private set; }
    public void StopStartVehicle(bool start) => Running = start;
}
