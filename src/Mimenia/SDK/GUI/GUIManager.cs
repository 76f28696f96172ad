using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// Finds and creates the windows under the GUI root (the object named "GUI" with a Canvas),
    /// keeps the open ones in opening order with their backdrop, vignette and main-interface
    /// state, and runs the window queue: a queued call waits until no window but popups is open.
    /// </summary>
    public class GUIManager : MonoBehaviour
    {
        public const string RootName = "GUI";

        public static event Action<WindowBase> OnWindowOpened;
        public static event Action<WindowBase> OnWindowClosed;

        private static GUIManager instance;

        [Tooltip("Окна, которые создаются из префабов, а не пустыми")]
        [SerializeField]
        private List<WindowBase> windowPrefabs = new List<WindowBase>();

        [Tooltip("Что префабы окон содержат помимо данных: строки списков, пустые спрайты, значки")]
        [SerializeField]
        private List<PrefabRule> prefabRules = new List<PrefabRule>();

        private readonly List<WindowBase> known = new List<WindowBase>();
        private readonly List<WindowBase> opened = new List<WindowBase>();
        private readonly Queue<Action> queue = new Queue<Action>();
        private Transform root;
        private bool backdropShown;
        private bool vignetteShown;
        private bool mainUIHidden;

        /// <summary>
        /// The scene's manager; without one it is added to the GUI root.
        /// </summary>
        public static GUIManager Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<GUIManager>();
                if (instance == null)
                {
                    GameObject rootObject = GameObject.Find("/" + RootName);
                    if (rootObject == null) rootObject = new GameObject(RootName, typeof(Canvas));
                    rootObject.AddComponent<GUIManager>();
                }
                return instance;
            }
        }

        private Transform Root
        {
            get
            {
                if (root == null)
                {
                    GameObject rootObject = GameObject.Find("/" + RootName);
                    root = rootObject != null && rootObject.GetComponent<Canvas>() != null ? rootObject.transform : transform;
                }
                return root;
            }
        }

        private void Awake()
        {
            // A manager made on demand before the scene's own one hands its windows over.
            if (instance != null && instance != this)
            {
                known.AddRange(instance.known);
                opened.AddRange(instance.opened);
                foreach (Action call in instance.queue) queue.Enqueue(call);
                Destroy(instance);
            }
            instance = this;
            // The root's own parts (the bubble prefabs, say) as its prefab holds them.
            Prepare(gameObject);
        }

        /// <summary>
        /// Gives a GUI object, before it wakes, what its prefab holds beyond its data: the rows its
        /// lists copy, the components its prefab fields carry, its sprite arrays, its badges.
        /// </summary>
        public void Prepare(GameObject _prefab)
        {
            PrefabRule.ApplyAll(prefabRules, _prefab);
        }

        /// <summary>
        /// A window's prefab, made where prefabs are kept with its data: the window is created from
        /// it when it is first asked for.
        /// </summary>
        public void AddWindowPrefab(WindowBase _prefab)
        {
            if (_prefab == null) return;
            Prepare(_prefab.gameObject);
            windowPrefabs.RemoveAll(p => p == null || p.GetType() == _prefab.GetType());
            windowPrefabs.Add(_prefab);
        }

        /// <summary>
        /// Windows the scene placed switched on have woken up; they start closed.
        /// </summary>
        private void Start()
        {
            // Parts placed under the root without their prefab's contents get them now.
            Prepare(Root.gameObject);
            foreach (WindowBase window in Root.GetComponentsInChildren<WindowBase>(true))
            {
                Register(window);
                if (!window.IsOpened && window.gameObject.activeSelf) window.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        private void Update()
        {
            if (queue.Count > 0 && !AnyWindowsOpened(true)) queue.Dequeue()();
        }

        public static void Register(WindowBase _window)
        {
            if (instance != null && _window != null && !instance.known.Contains(_window)) instance.known.Add(_window);
        }

        public static bool IsWindowOpened<T>() where T : WindowBase
        {
            return instance != null && instance.opened.Exists(w => w != null && w is T);
        }

        /// <summary>
        /// The window of exactly this type, open or not; it is created closed when there is none.
        /// </summary>
        public T GetWindow<T>() where T : WindowBase
        {
            T window = FindWindow<T>();
            return window != null ? window : CreateWindow<T>();
        }

        public T FindWindow<T>() where T : WindowBase
        {
            known.RemoveAll(w => w == null);
            foreach (WindowBase window in known)
            {
                if (window.GetType() == typeof(T)) return (T)window;
            }
            foreach (T window in Root.GetComponentsInChildren<T>(true))
            {
                if (window.GetType() != typeof(T)) continue;
                Register(window);
                return window;
            }
            foreach (T window in FindObjectsOfType<T>())
            {
                if (window.GetType() != typeof(T)) continue;
                Register(window);
                return window;
            }
            return null;
        }

        public T OpenWindow<T>() where T : WindowBase
        {
            T window = GetWindow<T>();
            window.Open();
            return window;
        }

        public T OpenWindow<T>(EntityBase _entity) where T : WindowBase
        {
            T window = GetWindow<T>();
            window.Open(_entity);
            return window;
        }

        /// <summary>
        /// Returns the window at once; it opens now or when its turn in the queue comes.
        /// </summary>
        public T OpenWindowQueued<T>() where T : WindowBase
        {
            T window = GetWindow<T>();
            CallInQueue(() => window.Open());
            return window;
        }

        public void CallInQueue(Action _call)
        {
            if (_call == null) return;
            if (queue.Count == 0 && !AnyWindowsOpened(true)) _call();
            else queue.Enqueue(_call);
        }

        public bool AnyInQueue()
        {
            return queue.Count > 0;
        }

        public bool AnyWindowsOpened(bool _ignorePopups = false)
        {
            opened.RemoveAll(w => w == null);
            return opened.Exists(w => !_ignorePopups || !IsPopup(w));
        }

        /// <summary>
        /// Closes the open windows, the newest first; each may still refuse through TryClose.
        /// </summary>
        public void CloseAllWindows(bool _includePopups = false)
        {
            WindowBase[] windows = opened.ToArray();
            for (int i = windows.Length - 1; i >= 0; i--)
            {
                if (windows[i] != null && (_includePopups || !IsPopup(windows[i]))) windows[i].Close();
            }
        }

        /// <summary>
        /// A locked area was tapped: says why it cannot be unlocked yet, or offers it for its price.
        /// </summary>
        public void OnAreaSelect(Area _area)
        {
            if (_area == null || _area.Unlocked) return;
            AreaInfoController info = FindObjectOfType<AreaInfoController>();
            string blocked = info != null ? info.GetAreaUnlockable(_area) : null;
            if (blocked != null)
            {
                if (SoaringText.instance != null) SoaringText.instance.Init(blocked);
                return;
            }
            // The area's own price, when it has one, goes before the controller's.
            var ownPrice = new List<Item>();
            if (_area.BasicPrice > 0) ownPrice.Add(new Item(ItemDatabase.instance.basicCurrencyId, _area.BasicPrice));
            List<Item> price = info != null ? info.GetAreaPrice(_area, ownPrice) : ownPrice;
            List<Item> reward = info != null ? info.GetAreaReward(_area, new List<Item>()) : new List<Item>();
            UIDialog.Show(Language.Get("area_unlock_title"), Language.Get("area_unlock_text"), price,
                new UIDialog.ButtonInfo(Language.Get("area_unlock_buy"), () => Payment.Pay(price, StatisticTag.SHOP_BUY, () =>
                {
                    _area.Set(true, true);
                    if (reward.Count > 0) Player.Current.Items.AddItems(reward, _area.gameObject, StatisticTag.SHOP_BUY, ProcessMethod.NoCheck);
                }, null, _area.gameObject)));
        }

        internal void WindowOpening(WindowBase _window)
        {
            opened.Remove(_window);
            opened.Add(_window);
            UpdateBackground();
        }

        internal void WindowOpened(WindowBase _window)
        {
            if (OnWindowOpened != null) OnWindowOpened(_window);
        }

        internal void WindowClosed(WindowBase _window)
        {
            opened.Remove(_window);
            UpdateBackground();
            if (OnWindowClosed != null) OnWindowClosed(_window);
        }

        private T CreateWindow<T>() where T : WindowBase
        {
            WindowBase prefab = windowPrefabs.Find(p => p != null && p.GetType() == typeof(T));
            if (prefab == null)
            {
                // Built as a prefab, switched off where prefabs are kept, so that its parts are in
                // place before the copy placed under the root wakes.
                GameObject go = DataPrefabs.Create(typeof(T).Name);
                prefab = go.AddComponent<T>();
                Prepare(go);
                windowPrefabs.Add(prefab);
            }
            T window = (T)Instantiate(prefab, Root, false);
            window.name = prefab.name;
            Register(window);
            // It has woken up switched on, as scene windows do, and waits closed.
            if (!window.IsOpened) window.gameObject.SetActive(false);
            return window;
        }

        /// <summary>
        /// The newest open window that wants a backdrop gets it; vignette and main interface follow
        /// whether any open window asks for them.
        /// </summary>
        private void UpdateBackground()
        {
            opened.RemoveAll(w => w == null);
            WindowBase back = opened.FindLast(w => !IsPopup(w) && (Has(w, WindowSettings.UseTransparentBack) || !Has(w, WindowSettings.HideDarkBack)));
            if (back != null)
            {
                if (Has(back, WindowSettings.UseTransparentBack)) WindowBackground.ShowTransparent(back);
                else WindowBackground.Show(true, back);
            }
            else if (backdropShown)
            {
                WindowBackground.Close();
            }
            backdropShown = back != null;

            bool vignette = opened.Exists(w => Has(w, WindowSettings.UseVignetteBack));
            if (vignette != vignetteShown)
            {
                vignetteShown = vignette;
                if (vignette) GUIVignette.Show();
                else GUIVignette.Hide();
            }

            bool hideMain = opened.Exists(w => Has(w, WindowSettings.HideMainUI));
            if (hideMain != mainUIHidden)
            {
                mainUIHidden = hideMain;
                if (UIEventManager.needShowMainUI != null) UIEventManager.needShowMainUI(!hideMain);
            }
        }

        private static bool IsPopup(WindowBase _window)
        {
            return Has(_window, WindowSettings.Popup);
        }

        private static bool Has(WindowBase _window, WindowSettings _flag)
        {
            return (_window.Settings & _flag) != 0;
        }
    }
}
