// Stand-in for the Unity engine (UnityEngine.UI): InputField keeps its text (on one line); there is no keyboard.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        protected string m_Text = "";

        public string text { get => m_Text; set => m_Text = (value ?? "").Replace("\n", "").Replace("\t", ""); }

        // A click would bring up the keyboard; it ends here rather than reaching the parents.
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
