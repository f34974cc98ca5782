// Stands in for Unity's event system (UnityEngine.EventSystems): EventSystem, the input module, pointer
// event data and the pointer/drag handler interfaces. The player raises UI events through the stand-in
// entries EventSystem.Click and EventSystem.Drag (Unity takes them from its own input module).
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public bool dragging { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    [RequireComponent(typeof(EventSystem))]
    public class StandaloneInputModule : MonoBehaviour
    {
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;
        // the object a stand-in entry is sending events to, while it runs
        static GameObject pointerOver;

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }

        public bool IsPointerOverGameObject() => pointerOver != null || Object.FindObjectsOfType<UI.Graphic>().Any(Hit);
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        // as Unity's graphic raycaster: an enabled raycast target whose rect holds the pointer
        static bool Hit(UI.Graphic g) =>
            g.raycastTarget && g.enabled && g.transform is RectTransform rect && RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition);

        /// <summary>Stand-in: a tap on go (press, release, click), as Unity sends it to the first object up
        /// the hierarchy that handles each event.</summary>
        public static void Click(GameObject go) => Drag(go, Input.mousePosition, Input.mousePosition);

        /// <summary>Stand-in: a press on go at from (screen pixels), moved in steps of at most 10 pixels to to,
        /// then released: down, begin drag, drag..., up, click or end drag, as Unity sends them.</summary>
        public static void Drag(GameObject go, Vector2 from, Vector2 to)
        {
            var e = new PointerEventData { position = from };
            var threshold = current != null ? current.pixelDragThreshold : 10;
            pointerOver = go;
            try
            {
                var press = Handler<IPointerDownHandler>(go);
                Run<IPointerDownHandler>(press, h => h.OnPointerDown(e));
                press = press ?? Handler<IPointerClickHandler>(go);
                var drag = Handler<IDragHandler>(go);
                int steps = Mathf.CeilToInt(Vector2.Distance(from, to) / 10f);
                for (int i = 1; i <= steps && drag != null; i++)
                {
                    var p = Vector2.Lerp(from, to, (float)i / steps);
                    e.position = p;
                    if (!e.dragging && Vector2.Distance(p, from) >= threshold)
                    {
                        e.dragging = true;
                        Run<IBeginDragHandler>(drag, h => h.OnBeginDrag(e));
                        if (press != drag)
                        {
                            Run<IPointerUpHandler>(press, h => h.OnPointerUp(e));
                            press = null;
                        }
                    }
                    if (e.dragging) Run<IDragHandler>(drag, h => h.OnDrag(e));
                }
                e.position = to;
                Run<IPointerUpHandler>(press, h => h.OnPointerUp(e));
                if (!e.dragging && press != null && press == Handler<IPointerClickHandler>(go))
                    Run<IPointerClickHandler>(press, h => h.OnPointerClick(e));
                if (e.dragging) Run<IEndDragHandler>(drag, h => h.OnEndDrag(e));
            }
            finally { pointerOver = null; }
        }

        static bool Live(object c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        // the first active object from go up its parents with an enabled T component
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<T>())
                    if (Live(c)) return t.gameObject;
            return null;
        }

        // runs every enabled T component of target
        static void Run<T>(GameObject target, Action<T> run)
        {
            if (target == null) return;
            foreach (var c in target.GetComponents<T>())
                if (Live(c)) run(c);
        }
    }
}
