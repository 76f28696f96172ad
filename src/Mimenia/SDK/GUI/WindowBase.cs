using System;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// A window of the GUI. Open switches its object on and calls OnOpen, Close calls OnClose and
    /// switches it off; TryOpen and TryClose may refuse. GUIManager keeps the open windows, their
    /// backdrop and the queue.
    /// </summary>
    public abstract class WindowBase : GUIElement<WindowBase>
    {
        /// <summary>
        /// Seconds a window takes to appear; windows spread their row reveal over it.
        /// </summary>
        public static float AnimationTime = 0.5f;

        [SerializeField]
        private WindowSettings settings;

        private bool opened;

        public WindowSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public bool IsOpened
        {
            get { return opened; }
        }

        /// <summary>
        /// True while OnClose runs.
        /// </summary>
        public bool isClosing { get; private set; }

        public bool isLoading { get; protected set; }

        public static T Open<T>() where T : WindowBase
        {
            return GUIManager.Instance.OpenWindow<T>();
        }

        public static T Open<T>(EntityBase _entity) where T : WindowBase
        {
            return GUIManager.Instance.OpenWindow<T>(_entity);
        }

        public static void Close<T>() where T : WindowBase
        {
            T window = GUIManager.Instance.FindWindow<T>();
            if (window != null) window.Close();
        }

        protected virtual void Awake()
        {
            GUIManager.Register(this);
        }

        /// <summary>
        /// An open window stays open and reports true.
        /// </summary>
        public bool Open()
        {
            if (opened) return true;
            if (!TryOpen()) return false;
            opened = true;
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            GUIManager.Instance.WindowOpening(this);
            MarkOpened();
            Call(OnOpen);
            if (opened) GUIManager.Instance.WindowOpened(this);
            return opened;
        }

        /// <summary>
        /// The entity is for the windows that show one; the base opens as Open() does.
        /// </summary>
        public virtual bool Open(EntityBase _entity)
        {
            return Open();
        }

        public void Close()
        {
            Close(false);
        }

        /// <summary>
        /// A forced close does not ask TryClose.
        /// </summary>
        public void Close(bool _force)
        {
            if (!opened || isClosing) return;
            if (!_force && !TryClose()) return;
            opened = false;
            isClosing = true;
            Call(OnClose);
            isClosing = false;
            // OnClose may have opened it again.
            if (opened) return;
            gameObject.SetActive(false);
            MarkClosed();
            GUIManager.Instance.WindowClosed(this);
        }

        protected virtual bool TryOpen()
        {
            return true;
        }

        protected virtual bool TryClose()
        {
            return true;
        }

        public virtual void OnOpen()
        {
        }

        public virtual void OnClose()
        {
        }

        /// <summary>
        /// A window switched off from outside counts as closed.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (opened && !isClosing) Close(true);
        }

        // A failing hook is logged so that the window is not left half open or half closed.
        private static void Call(Action _hook)
        {
            try
            {
                _hook();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
