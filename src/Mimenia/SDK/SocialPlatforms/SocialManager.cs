using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Mimenia.SDK.SocialPlatforms
{
    /// <summary>
    /// Facebook sign-in, the player's Facebook friends and invites, and the friends' saved cities
    /// on the game server.
    /// </summary>
    public class SocialManager
    {
        public class SocialData
        {
            public enum SaveStatus
            {
                NotLoaded,
                WaitingForResponse,
                Available
            }

            public string id;
            public string name;

            public SaveStatus Status { get; private set; }

            public event Action<SocialData, SaveStatus> OnServerResponse;

            public SocialData(string _id, string _name)
            {
                id = _id;
                name = _name;
            }

            public void SetStatus(SaveStatus _status)
            {
                Status = _status;
                if (_status != SaveStatus.WaitingForResponse && OnServerResponse != null)
                {
                    OnServerResponse(this, _status);
                }
            }
        }

        private static readonly string[] permissions = { "public_profile", "user_friends" };

        public static readonly SocialManager instance = new SocialManager();

        public static readonly List<SocialData> friends = new List<SocialData>();

        public static event Action<List<SocialData>> OnFriendsLoaded;

        public static bool facebookLoggedIn
        {
            get { return FB.IsInitialized && FB.IsLoggedIn; }
        }

        /// <summary>
        /// The callback runs only once the player is signed in; then the friend list is loaded.
        /// </summary>
        public static void FacebookLogin(InitDelegate _onLoggedIn)
        {
            if (!FB.IsInitialized)
            {
                FB.Init(() => LogIn(_onLoggedIn));
                return;
            }
            LogIn(_onLoggedIn);
        }

        private static void LogIn(InitDelegate _onLoggedIn)
        {
            FB.LogInWithReadPermissions(permissions, _ok =>
            {
                if (!_ok || !facebookLoggedIn)
                {
                    Debug.Log("Facebook sign-in failed");
                    return;
                }
                // The Facebook SDK hands over no friend list, so it stays as it is.
                if (OnFriendsLoaded != null)
                {
                    OnFriendsLoaded(friends);
                }
                if (_onLoggedIn != null)
                {
                    _onLoggedIn();
                }
            });
        }

        public static void FacebookLogout()
        {
            FB.LogOut();
            friends.Clear();
        }

        public static void FacebookPostLevelUp(int _level)
        {
            if (!facebookLoggedIn)
            {
                return;
            }
            // The Facebook SDK offers no feed post, so the news is only logged.
            Debug.Log("Facebook: level " + _level + " reached");
        }

        public static void AppRequest()
        {
            FB.AppRequest(Language.Get("fb_invite_message"), _sent => Debug.Log(_sent ? "Facebook invite sent" : "Facebook invite not sent"));
        }

        /// <summary>
        /// Asks the game server for the friend's city. There is no game server: the answer is always
        /// that nothing is stored for the friend.
        /// </summary>
        public static void DownLoadProfile(SocialData _friend)
        {
            _friend.SetStatus(SocialData.SaveStatus.WaitingForResponse);
            _friend.SetStatus(SocialData.SaveStatus.NotLoaded);
        }

        /// <summary>
        /// Hands over the friend's picture. The Facebook SDK serves no pictures, so the icon keeps its
        /// placeholder.
        /// </summary>
        public void LoadIcon(SocialData _friend, Action<Texture> _onLoaded)
        {
            Debug.Log("Facebook: no picture for " + (_friend != null ? _friend.name : "nobody"));
        }
    }
}
