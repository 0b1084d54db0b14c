// Stand-in for the EnergyShield effect component (outside asset): GetHit shows a ripple where hit, nothing to do here.
public class EnergyShield : UnityEngine.MonoBehaviour
{
    public void GetHit(UnityEngine.RaycastHit hit) { }
}
