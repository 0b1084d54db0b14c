// Stand-in for UnityEngine.Sprite and Camera (Unity engine), minimal and temporary: the lead replaces it with the rendering stand-in's.
namespace UnityEngine
{
    public class Sprite : Object { }
    public class Camera : Behaviour { }
}
