// Stand-in for UnityEngine.EventSystems (Unity uGUI): handler interfaces, event data and the event system; raycasts hit nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    /// <summary>A hit of a raycaster: the object hit and the raycaster (the canvas's GraphicRaycaster) that found it.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    /// <summary>The scene's event system: the selected object and pointer queries. Nothing is drawn, so no raycast hits.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }

        /// <summary>Selects an object: its old selection gets OnDeselect, the new one OnSelect.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var old = currentSelectedGameObject;
            foreach (var h in Handlers<IDeselectHandler>(old)) h.OnDeselect(new BaseEventData(this));
            currentSelectedGameObject = selected;
            foreach (var h in Handlers<ISelectHandler>(selected)) h.OnSelect(new BaseEventData(this));
        }

        /// <summary>The handlers on an object that get events: those on active and enabled components.</summary>
        internal static IEnumerable<T> Handlers<T>(GameObject go) =>
            go ? go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled) : Enumerable.Empty<T>();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
