// Stand-in for the Unity engine (UnityEngine.EventSystems): the EventSystem keeps the selected object; nothing is raycast,
// since the host delivers touches itself through ExecuteEvents.

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem preferred;

        // The first active and enabled EventSystem of the scene (the one last assigned to current, if it still is).
        public static EventSystem current
        {
            get
            {
                if (preferred != null && preferred.isActiveAndEnabled && System.Array.IndexOf(Object.FindObjectsOfType<EventSystem>(), preferred) >= 0) return preferred;
                foreach (var es in Object.FindObjectsOfType<EventSystem>())
                    if (es.isActiveAndEnabled) return es;
                return null;
            }
            set => preferred = value;
        }

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;
        BaseEventData m_DummyData;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        BaseEventData baseEventDataCache => m_DummyData ??= new BaseEventData(this);

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, baseEventDataCache);

        // Deselects the old object and selects the new one, sending IDeselectHandler / ISelectHandler.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (preferred == null || !preferred.isActiveAndEnabled) preferred = this;
        }

        protected override void OnDisable()
        {
            if (preferred == this) preferred = null;
            base.OnDisable();
        }

        public override string ToString() => "<b>Selected:</b>" + (currentSelectedGameObject == null ? "" : currentSelectedGameObject.name);
    }
}
