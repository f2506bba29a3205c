// Stand-in for Unity's UI and EventSystems modules: UI elements hold their values; events reach the
// handler interfaces of a target's components; raycasts find the raycast-target elements under a
// screen position (a RectTransform's position is its centre, sizeDelta its size).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight = 1;
    }

    /// <summary>Places its active children in cells at the end of each frame, before end-of-frame coroutines: rows when startAxis is Horizontal.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 cellSize = new Vector2(100, 100);
        public Axis startAxis;
        public int constraintCount = 3;

        internal void Rebuild()
        {
            var cells = transform.children.Where(c => c.gameObject.activeSelf).ToList();
            for (int i = 0; i < cells.Count; i++)
            {
                int along = i % constraintCount, across = i / constraintCount;
                int column = startAxis == Axis.Horizontal ? along : across, row = startAxis == Axis.Horizontal ? across : along;
                cells[i].localPosition = new Vector3((column + 0.5f) * cellSize.x, -(row + 0.5f) * cellSize.y);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here; Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem
    {
        /// <summary>
        /// Always set here, as a plain object; in Unity current is null until an EventSystem
        /// component is enabled.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Frontmost first: what the hierarchy lists later is drawn on top.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = PlayerLoop.LiveObjects().Where(go => go.activeInHierarchy && go.transform is RectTransform)
                .SelectMany(go => go.components.OfType<UI.Graphic>()).Where(g => g.enabled && g.raycastTarget && Inside(g.transform as RectTransform, eventData.position))
                .Select(g => new RaycastResult { gameObject = g.gameObject });
            // Appends without clearing the list first, unlike Unity, whose RaycastAll clears
            // raycastResults before filling it.
            raycastResults.AddRange(hits.Reverse());
        }

        static bool Inside(RectTransform rect, Vector2 point)
        {
            Vector3 centre = rect.position;
            return Math.Abs(point.x - centre.x) <= rect.sizeDelta.x / 2 && Math.Abs(point.y - centre.y) <= rect.sizeDelta.y / 2;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = target.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            // A handler's exception reaches the caller here; Unity's Execute catches it, logs it
            // and goes on to the next handler.
            handlers.ForEach(h => functor(h, eventData));
            return handlers.Count > 0;
        }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerClick }

    /// <summary>What a scene wires to a UI element: on each pointer event it calls a method on a target.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public Object target;
            public string method;
            public object[] arguments = new object[0];
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerEnter(PointerEventData eventData) => Invoke(EventTriggerType.PointerEnter);
        public void OnPointerExit(PointerEventData eventData) => Invoke(EventTriggerType.PointerExit);
        public void OnPointerClick(PointerEventData eventData) => Invoke(EventTriggerType.PointerClick);

        void Invoke(EventTriggerType type)
        {
            foreach (var entry in triggers.Where(t => t.eventID == type).ToList())
                try
                {
                    entry.target.GetType().GetMethods().First(m => m.Name == entry.method && m.GetParameters().Length == entry.arguments.Length)
                        .Invoke(entry.target, entry.arguments);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
        }
    }
}
