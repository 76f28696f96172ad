/*
 * A row for one social friend that shows the friend's name and photo. When the friend's save is
 * available, its button loads that friend as the active player. Otherwise it subscribes to the
 * friend's server response, starts a profile download, or shows a loading notice while one is
 * pending. RefreshStatus sets switcher mode 2 while waiting, which includes the case where this
 * friend is the active or loading player and is not yet loaded. Otherwise mode is 1 when a friend
 * reward can be collected, else 0, and the photo is grayscaled unless the save is available. The
 * second Init only shows name and photo and forwards clicks to an invite callback.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;

public class FriendsIcon : GUIItem
{
    [SerializeField] protected Text name;
    [SerializeField] protected RawImage image;
    [SerializeField] protected Button inviteButton;
    [SerializeField] protected EntityModeSwitcher modeSwitcher;


    private SocialManager.SocialData myFriend;

    public void Init(SocialManager.SocialData friend)
    {
        myFriend = friend;
        SocialManager.instance.LoadIcon(friend, photo => { image.texture = photo; });
        name.text = friend.name;
        RefreshStatus();
        inviteButton.onClick.RemoveAllListeners();
        inviteButton.onClick.AddListener(() =>
        {
            if (myFriend.Status == SocialManager.SocialData.SaveStatus.Available)
            {
                Players.LoadFriend(myFriend);
                RefreshStatus();
            }
            else
            {
                // Removing before adding keeps a single CheckResponse subscription however often
                // the button is clicked.
                myFriend.OnServerResponse -= CheckResponse;
                myFriend.OnServerResponse += CheckResponse;

                if (myFriend.Status == SocialManager.SocialData.SaveStatus.NotLoaded)
                {
                    SocialManager.DownLoadProfile(myFriend);
                }

                else if (myFriend.Status == SocialManager.SocialData.SaveStatus.WaitingForResponse)
                {
                    SoaringText.instance.Init("friendLoading");
                }
                RefreshStatus();
            }
        });
    }

    /// <summary>
    /// Looked up from the current player on first use and then shared by every icon through the
    /// static field.
    /// </summary>
    private static FriendReward _rewards;
    private static FriendReward rewards
    {
        get
        {
            if (_rewards != null) return _rewards;
            _rewards = Player.Current.GetComponent<FriendReward>();
            return _rewards;
        }
    }
    

    private void RefreshStatus()
    {
        var status = myFriend.Status;

        if (Players.ActiveOrLoading.UserId == myFriend.id && !Players.ActiveOrLoading.Loaded)
        {
            status = SocialManager.SocialData.SaveStatus.WaitingForResponse;
        }

        image.material = status == SocialManager.SocialData.SaveStatus.Available ? null : Materials.Get(MaterialType.Grayscale);

        if (status == SocialManager.SocialData.SaveStatus.WaitingForResponse)
            modeSwitcher.Mode = 2;

        else modeSwitcher.Mode = rewards.CanCollectReward(myFriend.id) ? 1 : 0;
    }

    private void CheckResponse(SocialManager.SocialData _socialData,
        SocialManager.SocialData.SaveStatus _saveStatus)
    {
        // Unsubscribes itself so each response is handled once, then loads the friend only when
        // Player.Current.IsCurrent() holds.
        _socialData.OnServerResponse -= CheckResponse;
        RefreshStatus();
        if (Player.Current.IsCurrent()) Players.LoadFriend(myFriend);
    }

    public void Init(SocialManager.SocialData friend, System.Action<SocialManager.SocialData> invite)
    {
        SocialManager.instance.LoadIcon(friend, photo => { image.texture = photo; });
        name.text = friend.name;
        inviteButton.onClick.RemoveAllListeners();
        inviteButton.onClick.AddListener(() =>
        {
            if (invite != null)
            {
                invite(friend);
            }
        });
    }
}
