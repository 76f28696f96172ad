using UnityEngine;

namespace Mimenia.SDK.Config
{
    /// <summary>
    /// What the running build is: its bundle identifier and the store it is made for.
    /// </summary>
    public static class CurrentBundle
    {
        public static string identifier
        {
            get { return Application.identifier; }
        }

        public static PlatformType platform
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer ? PlatformType.IOS : PlatformType.GOOGLE; }
        }

        /// <summary>
        /// One line for support reports and the system info window.
        /// </summary>
        public static string fullInfo
        {
            get { return identifier + " " + platform + " v" + Application.version + " (" + Application.platform + ")"; }
        }
    }
}
