// Stand-in for UnityEngine.CanvasGroup (Unity uGUI): alpha and the interactable/raycast flags of a UI subtree.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
