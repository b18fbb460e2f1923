// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// images and texts that hold their state, and clicks that the host sends through Engine.Click. There is no
// UI geometry, so GraphicRaycaster finds nothing under a tap.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public sealed class EventSystem : Component
    {
    }

    public sealed class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; }
        public Vector3 position { get; set; }
        public Vector3 pressPosition { get; set; }
    }

    public struct RaycastResult
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public sealed class Image : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Text : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class GraphicRaycaster : Component
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
