/*
 * A friends window. On open it subscribes to active-player changes, which close the window, and to
 * friends-loaded events, which rebuild it; OnClose removes both. Init hides the Facebook panel
 * once logged in and wires the Facebook and add buttons to require a login first. It then fills
 * one FriendsIcon per known friend at consecutive list indexes.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;

public class UIFriendsInterface  : WindowBase
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button facebookButton;
    [SerializeField] private Button addButton;
    [SerializeField] private GUIList friendsList;

    private void Init()
    {
        facebookButton.transform.parent.gameObject.SetActive(!SocialManager.facebookLoggedIn);

        facebookButton.onClick.RemoveAllListeners();
        facebookButton.onClick.AddListener(() =>
        {
            if (SocialManager.facebookLoggedIn)
            {
                facebookButton.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                // Passing Init as the login callback rebuilds the window after login, which also
                // hides the Facebook panel.
                SocialManager.FacebookLogin(Init);
            }
        });
			
        addButton.onClick.RemoveAllListeners();
        addButton.onClick.AddListener(() =>
        {
            if (SocialManager.facebookLoggedIn)
            {
                SocialManager.AppRequest();
            }
            else
            {
                SocialManager.FacebookLogin(Init);
            }
        });
			
        var friends = SocialManager.friends;
        int index = 0;
        foreach (var friend in friends)
        {
            FriendsIcon prefab = (FriendsIcon) friendsList.getElement(index++);
            prefab.Init(friend);
        }
    }

    public static void Show()
    {
        GUIManager.Instance.GetWindow<UIFriendsInterface>().Open();
    }

    public override void OnOpen()
    {
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
        // This listener is added on each open and removed in OnClose, so every open must be
        // followed by a close to avoid stacking listeners.
        closeButton.onClick.AddListener(() => this.Close());
        Init();
        SocialManager.OnFriendsLoaded += OnLoaded;
    }

    private void OnLoaded(System.Collections.Generic.List<SocialManager.SocialData> _socialDatas)
    {
        Init();
    }

    private void PlayerOnOnActiveChanged(Player player)
    {
        Close();
    }

    public override void OnClose()
    {
        Player.OnActiveChanged -= PlayerOnOnActiveChanged;
        closeButton.onClick.RemoveAllListeners();
        SocialManager.OnFriendsLoaded -= OnLoaded;
    }
}
