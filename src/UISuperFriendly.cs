/*
 * Three-step social quest. Step 1 is a Facebook login worth 3 gems. Step 2 opens the forum link
 * for 5 gems. Step 3 needs at least FriendsRequired friends and pays 10 gems. The static
 * questStage records the last finished step and is saved under "fbquest". Each
 * UISuperFriendlyButton calls FBButtonPressed with its step number, and a step runs only when the
 * previous one is done. Gems are granted inside the UIGemsGift callback.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using Mimenia.SDK;
using Mimenia.SDK.Assets;
using Mimenia.SDK.Bonuses;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Hosting;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Config;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISuperFriendly : BannerRouterWindow {
    public static UISuperFriendly instance = null;

    public UISuperFriendlyButton[] buttons;
    public Button CloseButton;
    public int FriendsRequired = 3;

    Action<int> onClick = null;
    /// <summary>
    /// Number of finished steps, from 0 to 3. It is static, so every instance and the buttons share
    /// it.
    /// </summary>
    private static int questStage;

    private string LikeURL { get { return BundleManager.forumLink; } }

    [SerializeField] private Button infoButton;
    [SerializeField] private GameObject infoHint;

    public static int QuestStage { get { return questStage; } }
    public static bool QuestDone { get { return questStage >= 3; } }

    protected override void Awake() {
        instance = this;
        // Unsubscribes first so that re-creating the window does not register the "fbquest"
        // handlers twice.
        PlayerData.SerializationUnsubscribe("fbquest");
        PlayerData.SerializationSubscribe<JsonObject>("fbquest", OnSerialize, OnDeserialize);

        onClick += FBButtonPressed;
    }

    private void OnDeserialize(Player player, JsonObject jsonObject) {
        questStage = JSONHelper.Get<int>(jsonObject, "questStage");
    }

    private JsonObject OnSerialize(Player player) {
        JsonObject jsonObject = new JsonObject();
        jsonObject["questStage"] = questStage;
        return jsonObject;
    }

    public void FBButtonPressed(int FBType) {
        // Steps that are already done are ignored. Each case also requires the immediately
        // preceding stage, so pressing step 3 at stage 0 does nothing.
        if (FBType <= questStage) { return; }
        switch (FBType) {
            case 1:
                if (questStage == 0) {
                    bool loggedIn = SocialManager.facebookLoggedIn;
                    if (loggedIn) {
                        questStage = 1;
                        UIGemsGift giftWindow = GUIManager.Instance.GetWindow<UIGemsGift>();
                        giftWindow.Init(() => {
                            Player.Current.Items.AddItem(new Item(Player.Current.Items.Gems.id, 3), null, StatisticTag.Bonus, ProcessMethod.Silently);
                        }, Player.Current.Items.Gems.id, 3, "FB_QUEST_1");
                    } else {
                        // Without a login, the Facebook login starts, and CheckFBLogin completes
                        // the step if it succeeds.
                        SocialManager.FacebookLogin(CheckFBLogin);
                    }
                }
                break;
            case 2:
                if (questStage == 1) {
                    NativeTools.OpenURL(LikeURL);
                    // The stage advances as soon as the link is opened.
                    questStage = 2;

                    UIGemsGift giftWindow = GUIManager.Instance.GetWindow<UIGemsGift>();
                    giftWindow.Init(() => {
                        Player.Current.Items.AddItem(new Item(Player.Current.Items.Gems.id, 5), null, StatisticTag.Bonus, ProcessMethod.Silently);
                        // Reopens this window after the reward when the friend requirement is
                        // already met, so step 3 can be claimed next.
                        if (SocialManager.friends.Count >= FriendsRequired) this.Open();
                    }, Player.Current.Items.Gems.id, 5, "FB_QUEST_2");
                }
                break;
            case 3:
                if (questStage == 2) {
                    List<SocialManager.SocialData> friends = SocialManager.friends;
                    if (friends.Count >= FriendsRequired) {
                        questStage = 3;

                        UIGemsGift giftWindow = GUIManager.Instance.GetWindow<UIGemsGift>();
                        giftWindow.Init(() => {
                            Player.Current.Items.AddItem(new Item(Player.Current.Items.Gems.id, 10), null, StatisticTag.Bonus, ProcessMethod.Silently);
                        }, Player.Current.Items.Gems.id, 10, "FB_QUEST_3");
                    }
                    else {
                        // With too few friends, an app request is sent and the window closes. The
                        // stage stays at 2.
                        SocialManager.AppRequest();
                        Close();
                    }
                }
                break;
        }
    }

    void CheckFBLogin() {
        bool loggedIn = SocialManager.facebookLoggedIn;
        if (loggedIn) {
            questStage = 1;

            UIGemsGift giftWindow = GUIManager.Instance.GetWindow<UIGemsGift>();
            giftWindow.Init(() => {
                Player.Current.Items.AddItem(new Item(Player.Current.Items.Gems.id, 3), null, StatisticTag.Bonus, ProcessMethod.Silently);
            }, Player.Current.Items.Gems.id, 3, "FB_QUEST_1");
        }
    }

    public override void OnOpen() {
        // Buttons are re-initialised on every opening, so they reflect the current questStage.
        foreach (UISuperFriendlyButton button in buttons) {
            button.Init(onClick);
        }

        infoButton.onClick.AddListener(() => SetHintVisible(!infoHint.activeSelf));
        CloseButton.onClick.AddListener(() => Close());

        UpdateBanners(true);
        // The banner button is hidden when there are no banners or no banner file.
        if (banners == null || myFile == null) {
            bannerButton.gameObject.SetActive(false);
        }

        base.OnOpen();
    }

    public override void OnClose() {
        CloseButton.onClick.RemoveAllListeners();
        infoButton.onClick.RemoveAllListeners();
        infoHint.SetActive(false);

        base.OnClose();
    }

    private void SetHintVisible(bool _visible) {
        infoHint.SetActive(_visible);
    }
}
