// Stand-in for Unity's UI setup (Unity uGUI/TextMeshPro): the concrete types the scene filler makes for abstract UI fields.
using TMPro;

namespace UnityEngine.UI
{
    public static class UIStandIns
    {
        /// <summary>Called by the host at start, before scenes are built.</summary>
        public static void Register()
        {
            SceneFiller.Concrete[typeof(TMP_Text)] = typeof(TextMeshProUGUI);
            SceneFiller.Concrete[typeof(Graphic)] = typeof(Image);
            SceneFiller.Concrete[typeof(MaskableGraphic)] = typeof(Image);
            SceneFiller.Concrete[typeof(Selectable)] = typeof(Button);
        }
    }
}
