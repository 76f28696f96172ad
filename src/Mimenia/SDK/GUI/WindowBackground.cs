/*
 * Runs one shared backdrop image that sits just behind the window or menu being shown, either
 * dimmed black at 0.4 alpha or fully transparent. The static entry points resolve the shared
 * Instance, falling back to the first WindowBackground under the GUIManager when Awake has not set
 * it, then hand over to the instance Show. Showing plays the alpha tween forward, and Close plays
 * it in reverse and hides the image when the fade ends. A click on the backdrop either closes the
 * open windows or, while road editing is active, goes out through MapClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    [RequireComponent(typeof(Image))]
    public class WindowBackground : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Receives the pointer position of a backdrop click made while road editing is active.
        /// </summary>
        public delegate void MapClickHandler(Vector2 worldPoint);

        private Image backImage;
        private TweenAlpha alphaTweener;

        public static WindowBackground Instance { get; private set; }

        private static Color shadow = new Color(0f, 0f, 0f, 0.4f);
        private static Color transparent = new Color(0, 0, 0, 0);

        /// <summary>
        /// Only the first backdrop to wake claims Instance and caches its Image, but every one
        /// caches its tween and sets the fade to 0.2 seconds.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                backImage = GetComponent<Image>();
            }
            alphaTweener = GetComponent<TweenAlpha>();

            alphaTweener.duration = 0.2f;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Outside road editing, a click closes all windows and fades the backdrop out, but
            // only when GUIManager reports open windows.
            if (UIRoadEditInterface.Instance == null || !UIRoadEditInterface.Instance.isActiveAndEnabled)
            {
                if (GUIManager.Instance.AnyWindowsOpened(true))
                {
                    GUIManager.Instance.CloseAllWindows(false);
                    Close();
                }
            }
            else
            {
                MapClick(eventData.position);
            }
        }

        public event MapClickHandler MapClick;

        public void Show(RectTransform windowTransform, bool black)
        {
            // An inactive backdrop is switched on and its tween rewound, so the fade starts from
            // its first value rather than from where it last stopped.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
                alphaTweener.ResetToBeginning();
            }
            
            backImage.enabled = true;
            backImage.color = black ? shadow : transparent;

            // Drops any hide handler left by Close, so a fade-out cut short by this show does not
            // disable the image when the forward fade finishes.
            alphaTweener.onFinished = null;
            alphaTweener.PlayForward();

            Instance.transform.SetParent(windowTransform.parent);
            // Directly before the window among its siblings, so it draws beneath the window but over
            // earlier siblings; a backdrop standing before the window leaves one place as it moves.
            int windowIndex = windowTransform.GetSiblingIndex();
            // Example: with the backdrop at index 2 and the window at 5, the backdrop moves to 4
            // and the window ends up at 5.
            Instance.transform.SetSiblingIndex(Instance.transform.GetSiblingIndex() < windowIndex ? windowIndex - 1 : windowIndex);
        }

        public static void Show(bool show, WindowBase window)
        {
            if (!show)
            {
                Close();
                return;
            }
            // Awake never runs on a backdrop that has never been active, so Instance may be unset.
            // The search includes inactive children, and the call does nothing when none is found.
            if (Instance == null)
            {
                var backImages = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
                if (backImages != null && backImages.Length > 0)
                {
                    Instance = backImages[0];
                    Instance.backImage = Instance.gameObject.GetComponent<Image>();
                }
                else
                {
                    return;
                }
            }

            Instance.Show(window.transform as RectTransform, true);
        }

        public static void ShowTransparent(WindowBase window)
        {
            if (Instance == null)
            {
                var backImages = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
                if (backImages != null && backImages.Length > 0)
                {
                    Instance = backImages[0];
                    Instance.backImage = Instance.gameObject.GetComponent<Image>();
                }
                else
                {
                    return;
                }
            }

            Instance.Show(window.transform as RectTransform, false);
        }

        public static void Show(bool show, MenuBase menu)
        {
            if (!show)
            {
                Close();
                return;
            }
            if (Instance == null)
            {
                var backImages = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
                if (backImages != null && backImages.Length > 0)
                {
                    Instance = backImages[0];
                    Instance.backImage = Instance.gameObject.GetComponent<Image>();
                }
                else
                {
                    return;
                }
            }

            // Menus get the transparent backdrop, unlike the window overload above.
            Instance.Show(menu.transform as RectTransform, false);
        }

        public static void Close()
        {
            if (Instance == null)
            {
                var backImages = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
                if (backImages != null && backImages.Length > 0)
                {
                    Instance = backImages[0];
                    Instance.backImage = Instance.gameObject.GetComponent<Image>();
                    // This lookup also caches the tween, which Close uses just below.
                    Instance.alphaTweener = Instance.gameObject.GetComponent<TweenAlpha>();
                }
                else
                {
                    return;
                }
            }
            // Replaces any earlier handlers. When the reverse fade ends, the image is disabled and
            // made transparent, and a later Show clears this handler again.
            Instance.alphaTweener.onFinished = new List<EventDelegate>()
            { 
                new EventDelegate(delegate
                {
                    Instance.backImage.enabled = false;
                    Instance.backImage.color = transparent;
                })
            };
            Instance.alphaTweener.PlayReverse();
        }
    }
}
