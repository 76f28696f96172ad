/*
 * Holds store and contact settings for each bundle identifier and platform pair and exposes them
 * through static accessors. The singleton instance is taken from the first of deserialization or
 * Awake to run, or else found in the scene on first access. currentBundle finds the entry that
 * matches the running bundle's identifier and platform and caches it. The accessors built on it
 * return empty strings when no entry matches. AppLink builds a store link for the current
 * platform.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Tools;

namespace Mimenia.SDK.Config
{
    public class BundleManager : MonoBehaviour, ISerializationCallbackReceiver
    {

        public List<BundleDataSpecs> bundleList = new List<BundleDataSpecs>();

        private static BundleManager _instance = null;

        private static BundleDataSpecs _currentBundle;
        public static BundleManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (BundleManager)FindObjectOfType(typeof(BundleManager));
                }

                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Setting the instance here lets the static accessors work before Awake, and the first
        /// instance to arrive keeps the slot.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public void OnBeforeSerialize()
        {
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void Start()
        {
            if (!NativeTools.isLegal)
            {
                Debug.Log(CurrentBundle.fullInfo);
            }
        }

        public static BundleDataSpecs currentBundle
        {
            get
            {
                if (_currentBundle == null)
                {
                    // Only a successful match is cached, so with no match the search and the error
                    // log repeat on every access.
                    _currentBundle = instance.bundleList.Find(b => b.bundle.Equals(CurrentBundle.identifier) && b.platform.Equals(CurrentBundle.platform));
                    if (_currentBundle == null)
                    {
                        Debug.LogError("Bundle setup error!");
                    }
                }

                return _currentBundle;
            }
        }

        public static string publicMarketKey
        {
            get
            {
                // Reads the property once into a local, while the accessors below read it twice;
                // both give the same cached value after the first match.
                BundleDataSpecs bundle = currentBundle;
                return bundle == null ? string.Empty : bundle.publicMarketKey;
            }
        }

        public static string forumLink
        {
            get
            {
                return currentBundle == null ? string.Empty : currentBundle.ForumLink;
            }
        }

        public static string eMail
        {
            get
            {
                return currentBundle == null ? string.Empty : currentBundle.Email;
            }
        }

        public static string MarketAppID
        {
            get
            {
                return currentBundle == null ? string.Empty : currentBundle.MarketAppID;
            }
        }

        public static bool isValidID(string bundleID)
        {
            return instance != null && currentBundle != null;
        }

        [Serializable]
        public class BundleDataSpecs
        {
            public string bundle;
            public PlatformType platform;

            [Header("Store")]
            public string publicMarketKey;
            public string MarketAppID;

            [Tooltip("Ссылка на группу в FB")]
            public string ForumLink;
            public string Email;
        }

        /// <summary>
        /// Most platforms build the link from the running bundle identifier. The iOS case uses
        /// MarketAppID from the matched entry instead, and the web case returns forumLink. Any
        /// platform without its own case falls through to the default form.
        /// </summary>
        public static string AppLink()
        {
            switch (CurrentBundle.platform)
            {
                case PlatformType.BAZAAR:
                    return "bazaar://details?id=" + CurrentBundle.identifier;
                case PlatformType.AMAZON:
                    return "amzn://apps/android?p=" + CurrentBundle.identifier;
                case PlatformType.WEB:
                    return forumLink;
                case PlatformType.IOS:
                    return "itms-apps://itunes.apple.com/app/id" + MarketAppID;
                default:
                    return "market://details?id=" + CurrentBundle.identifier;
            }
        }
    }
}
