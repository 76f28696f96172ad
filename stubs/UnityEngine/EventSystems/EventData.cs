// Stand-in for the Unity engine (UnityEngine.EventSystems): the data carried by pointer and selection events.

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, whereas Unity's BaseEventData keeps
        /// it and exposes it through currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            button = InputButton.Left;
        }

        public GameObject pointerDrag { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector3 worldPosition { get; set; }
        public InputButton button { get; set; }

        public GameObject pointerPress { get; set; }

        public override string ToString() =>
            "position: " + position + " delta: " + delta + " pressPosition: " + pressPosition + " button: " + button +
            " pointerPress: " + (pointerPress == null ? "null" : pointerPress.name) + " pointerDrag: " + (pointerDrag == null ? "null" : pointerDrag.name);
    }
}
