// TEMPORARY (the lead deletes this file at merge): minimal engine types the asset stand-ins compile against until the UI/Rendering/Physics/TMPro stand-ins land.
namespace UnityEngine
{
    public class Collider : Component { }
    public struct RaycastHit { }
    public class Mesh : Object { }
    public class Material : Object { }
}
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { public virtual Color color { get; set; } = Color.white; }
    public class Slider : MonoBehaviour { public float value { get; set; } }
}
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic { public string text { get; set; } public void SetText(string value) => text = value; }
}
