using UnityEngine;

namespace Mimenia.SDK.Tools
{
    /// <summary>
    /// Calls into the device: opening links and the licence check of the installed copy.
    /// </summary>
    public static class NativeTools
    {
        /// <summary>
        /// Whether the device confirms a licensed copy of the game.
        /// </summary>
        public static bool isLegal
        {
            get { return Services.DeviceLicence.IsLegal; }
        }

        public static void OpenURL(string _url)
        {
            if (string.IsNullOrEmpty(_url))
            {
                Debug.LogWarning("NativeTools.OpenURL: empty link");
                return;
            }
            Application.OpenURL(_url);
        }
    }
}
