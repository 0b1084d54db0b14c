// Stand-in for Unity's Starter Assets ThirdPersonController: a component that src/ only enables and disables.
namespace StarterAssets
{
    public class ThirdPersonController : UnityEngine.MonoBehaviour { }
}
