// Stand-in for the Unity engine (UnityEngine.UI): layout groups keep their settings; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal, Vertical }

        Axis m_StartAxis = Axis.Horizontal;

        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
    }
}
