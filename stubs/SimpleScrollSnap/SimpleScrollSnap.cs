// Stand-in for DanielLochner's Simple Scroll-Snap: a component that src/ only holds a field of.
namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SimpleScrollSnap : UnityEngine.MonoBehaviour { }
}
