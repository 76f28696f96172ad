using UnityEngine;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// The road editing panel. While it is shown, taps on the window backdrop go to the map
    /// (WindowBackground.MapClick) instead of closing the windows.
    /// </summary>
    public class UIRoadEditInterface : MonoBehaviour
    {
        public static UIRoadEditInterface Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
