// Stand-in for UnityEngine.UI.Extensions' UILineRenderer (Unity UI Extensions): a UI line through Points; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : Graphic
    {
        public Vector2[] Points = new Vector2[0];

        /// <summary>Marks the line for rebuilding after Points changed (no drawing here).</summary>
        public void SetAllDirty() { }
    }
}
