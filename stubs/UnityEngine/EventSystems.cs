// Stand-in for UnityEngine.EventSystems: EventSystem, event data, handler interfaces, ExecuteEvents, EventTrigger, and a pointer driver for the host.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        internal static GameObject s_Selected;

        /// <summary>
        /// The most recently enabled system becomes current, and disabling it leaves none. Unity
        /// instead keeps a list of enabled systems, where the first one stays current and the next
        /// takes over when it goes.
        /// </summary>
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        /// <summary>Moves the selection: OnDeselect to the old object's handlers, OnSelect to the new one's.</summary>
        internal static void Select(GameObject go, BaseEventData data)
        {
            // Unlike Unity's SetSelectedGameObject, nothing here stops a select or deselect
            // handler from changing the selection again during this call. Unity logs an error and
            // ignores such a nested call.
            if (go == s_Selected) return;
            GameObject old = s_Selected;
            s_Selected = go;
            data = data ?? new BaseEventData(current);
            if (old != null) ExecuteEvents.Execute(old, data, ExecuteEvents.deselectHandler);
            if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.selectHandler);
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here. In Unity the data keeps it and also carries a
        /// used flag and the selected object.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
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
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    /// <summary>
    /// Unity's enum also lists the pointer, drag, drop, scroll, move, submit and cancel events.
    /// Only these two exist here, with Unity's numbers.
    /// </summary>
    public enum EventTriggerType { Select = 9, Deselect = 10 }

    /// <summary>Calls the callbacks of its entries on the events of their ids (here selection).</summary>
    public class EventTrigger : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>
        /// Only selection reaches the entries here. Unity's EventTrigger handles every event type
        /// in its enum, pointer and drag events included.
        /// </summary>
        void Execute(EventTriggerType id, BaseEventData eventData) { foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);

        static T[] Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null) return new T[0];
            return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
        }

        /// <summary>Calls the function on every active handler of T on the object; exceptions are logged.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            T[] handlers = Handlers<T>(target);
            foreach (T h in handlers) Engine.Guard(() => functor(h, eventData));
            return handlers.Length > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Length > 0; }

        /// <summary>The first object from root up the parent chain that has a handler of T, or null.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }
    }

    /// <summary>For the host: the pointer events the EventSystem sends when the pointer acts on a UI element.</summary>
    public static class PointerDriver
    {
        static Vector2 ScreenPoint(GameObject go) { return go.transform.position; }

        /// <summary>Moves the hover: exit to the old element's chain and enter to the new one's, below their common parent.</summary>
        static void Hover(PointerEventData data, GameObject target)
        {
            Transform common = null;
            if (data.pointerEnter != null && target != null)
                for (Transform t = data.pointerEnter.transform; t != null && common == null; t = t.parent)
                    if (target.transform.IsChildOf(t)) common = t;
            for (Transform t = data.pointerEnter == null ? null : data.pointerEnter.transform; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            data.pointerEnter = target;
            for (Transform t = target == null ? null : target.transform; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        static PointerEventData Press(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(target) };
            Input.mousePosition = data.position;
            Hover(data, target);
            if (EventSystem.s_Selected != null && !target.transform.IsChildOf(EventSystem.s_Selected.transform)) EventSystem.Select(null, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            return data;
        }

        static PointerEventData s_Hover;

        /// <summary>Moves the pointer over target (null: over nothing): exit and enter events as the EventSystem sends them.</summary>
        public static void Hover(GameObject target)
        {
            if (s_Hover == null) s_Hover = new PointerEventData(EventSystem.current);
            if (target != null) Input.mousePosition = s_Hover.position = ScreenPoint(target);
            Hover(s_Hover, target);
        }

        public static void Click(GameObject target)
        {
            PointerEventData data = Press(target);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            Hover(data, null);
        }

        public static void Drag(GameObject from, GameObject to)
        {
            PointerEventData data = Press(from);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(from);
            Vector2 start = data.position;
            data.position = ScreenPoint(to);
            data.delta = data.position - start;
            Input.mousePosition = data.position;
            Hover(data, to);
            // Begin drag and drag go out right after the press, with no drag threshold. Unity's
            // input module starts a drag only once the pointer moves past the drag threshold,
            // unless the data turns the threshold off.
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerDrag != null) ExecuteEvents.ExecuteHierarchy(to, data, ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            Hover(data, null);
        }

        /// <summary>Focuses the InputField on target, sets its text and presses Enter (which ends the edit).</summary>
        public static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<UnityEngine.UI.InputField>();
            if (field == null) { Debug.LogError(target.name + " has no InputField"); return; }
            field.ActivateInputField();
            field.text = text;
            Input.SetKey(KeyCode.Return, true);
            Engine.Guard(field.DeactivateInputField);
            Input.SetKey(KeyCode.Return, false);
        }
    }
}
