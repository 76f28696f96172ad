// Stand-in for the Unity engine (UnityEngine.EventSystems): the EventSystem keeps the selected object; raycasters and input
// modules exist but find nothing, since the host delivers touches itself through ExecuteEvents.
using System.Collections.Generic;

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

        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        public GameObject firstSelectedGameObject;

        // Stand-in only: what IsPointerOverGameObject answers; the host sets it while a touch is over the UI.
        public bool pointerOverGameObject { get; set; }

        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        [System.Obsolete] public GameObject lastSelectedGameObject => null;
        public bool isFocused => true;
        public bool alreadySelecting => m_SelectionGuard;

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

        public bool IsPointerOverGameObject() => pointerOverGameObject;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverGameObject;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in Object.FindObjectsOfType<BaseRaycaster>())
                if (r.IsActive()) r.Raycast(eventData, raycastResults);
        }

        public void UpdateModules() { }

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

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
    }

    // Finds nothing: nothing is drawn, so there is nothing for a ray to hit.
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override Camera eventCamera => GetComponent<Camera>() ?? Camera.main;
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class Physics2DRaycaster : PhysicsRaycaster { }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
        public virtual bool IsPointerOverGameObject(int pointerId) => eventSystem != null && eventSystem.IsPointerOverGameObject(pointerId);
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() => true;
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;
        public const int kFakeTouchesId = -4;
    }

    // The host plays input itself, so Process does nothing.
    public class StandaloneInputModule : PointerInputModule
    {
        public string horizontalAxis = "Horizontal";
        public string verticalAxis = "Vertical";
        public string submitButton = "Submit";
        public string cancelButton = "Cancel";
        public float inputActionsPerSecond = 10f;
        public float repeatDelay = 0.5f;
        public bool forceModuleActive;
        public override void Process() { }
    }
}
