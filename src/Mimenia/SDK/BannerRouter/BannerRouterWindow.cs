using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.BannerRouter
{
    /// <summary>
    /// A window with a banner button that shows the banners of the window's banner file in turn; a
    /// press opens the shown banner's link.
    /// </summary>
    public class BannerRouterWindow : WindowBase
    {
        [Serializable]
        public class Banner
        {
            public string title;
            public string url;
        }

        [Serializable]
        private class BannerFile
        {
            public List<Banner> banners = new List<Banner>();
        }

        [SerializeField]
        protected Button bannerButton;

        /// <summary>
        /// The banner file as JSON text, {"banners": [{"title": ..., "url": ...}]}; null when the
        /// window has none.
        /// </summary>
        [SerializeField]
        protected string myFile;

        /// <summary>
        /// Null while the file holds no banner.
        /// </summary>
        protected List<Banner> banners;

        private int shown = -1;

        /// <summary>
        /// Reads the banner file when needed and shows the next banner, or the same one again
        /// without _next.
        /// </summary>
        protected void UpdateBanners(bool _next)
        {
            if (banners == null && !string.IsNullOrEmpty(myFile))
            {
                BannerFile file = JsonUtility.FromJson<BannerFile>(myFile);
                banners = file != null && file.banners != null && file.banners.Count > 0 ? file.banners : null;
            }
            if (banners == null || bannerButton == null)
            {
                return;
            }
            shown = _next || shown < 0 ? (shown + 1) % banners.Count : shown;
            Banner banner = banners[shown];
            Text title = bannerButton.GetComponentInChildren<Text>();
            if (title != null)
            {
                title.text = banner.title;
            }
            bannerButton.onClick.RemoveAllListeners();
            bannerButton.onClick.AddListener(() => NativeTools.OpenURL(banner.url));
        }
    }
}
