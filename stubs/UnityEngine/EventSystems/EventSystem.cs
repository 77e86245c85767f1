// Stand-in for UnityEngine.EventSystems: EventSystem (raycasts report the element the host says the pointer is over), event data, handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static List<EventSystem> systems;
        static GameObject pointerOver;
        static List<EventSystem> Systems => systems ?? (systems = new List<EventSystem>());

        public static EventSystem current
        {
            get => Systems.Count > 0 ? Systems[0] : null;
            // A system that is not in the enabled list is ignored silently here, while Unity logs
            // an error for it.
            set { int i = Systems.IndexOf(value); if (i > 0) { Systems.RemoveAt(i); Systems.Insert(0, value); } }
        }

        // Host side: the UI element the pointer is over (null: none).
        public static void SetPointerOver(GameObject target) { pointerOver = target; }

        protected virtual void OnEnable() { Systems.Add(this); }
        protected virtual void OnDisable() { Systems.Remove(this); }

        static bool PointerHit => pointerOver && pointerOver.activeInHierarchy;

        /// <summary>
        /// Unity runs every active raycaster and sorts their hits; this stub gives at most one hit,
        /// the object passed to SetPointerOver, and only while it is active in the hierarchy.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (PointerHit) raycastResults.Add(new RaycastResult { gameObject = pointerOver, screenPosition = eventData.position });
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Unity also defines Right and Middle.
        /// </summary>
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
