// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): the state the game sets is kept.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// The UI classes hold plain properties with no layout or drawing, and pointer events reach
    /// handlers without any hit test.
    /// </summary>
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        /// <summary>
        /// SetNativeSize does nothing here, whereas Unity resizes the RectTransform to the sprite's
        /// pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class EventTrigger : MonoBehaviour { }

    public class EventSystem : MonoBehaviour
    {
        public int pixelDragThreshold { get; set; } = 10;

        /// <summary>The host's pointer input: hands the event to every active handler of its kind.</summary>
        public static void PointerDown(Vector2 position) { Each<IPointerDownHandler>(h => h.OnPointerDown(new PointerEventData { position = position })); }
        public static void Drag(Vector2 position) { Each<IDragHandler>(h => h.OnDrag(new PointerEventData { position = position })); }
        public static void PointerUp(Vector2 position) { Each<IPointerUpHandler>(h => h.OnPointerUp(new PointerEventData { position = position })); }

        static void Each<T>(System.Action<T> call)
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (mb is T handler && mb.isActiveAndEnabled)
                {
                    try { call(handler); }
                    catch (System.Exception e) { Engine.Error(mb.GetType().Name + ": " + e); }
                }
        }
    }
}
