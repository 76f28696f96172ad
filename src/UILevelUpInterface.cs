/*
 * A level-up window that lists the basic reward for the current level and what that level brings.
 * All of these go into one pool at consecutive indexes: new entities, unlocked entities, new
 * recipes other than currency or unknown ones, and capacity increases. While enabled it lifts
 * camera restrictions and hides the main UI. Opening sets canClose to false, so only the close
 * button or SetClose lets it close. On close it posts to Facebook if the box is ticked and the
 * level is at least 4, takes the level reward and clears both pools.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpInterface : WindowBase
{
    
    [SerializeField] private Button closeButton;
    [SerializeField] private Button fbButton;
    [SerializeField] private CheckBoxButton checkBoxButton;
    [SerializeField] private GroupLayoutPool newItemPanel;
    [SerializeField] private Text levelText;
    [SerializeField] private GroupLayoutPool rewardItems;
    
    /// <summary>
    /// Static, so the level recorded by the last Init is the one ShareWithFriend posts.
    /// </summary>
    private static int _currentLevel;
    private bool canClose = true;

    public void SetClose()
    {
        canClose = true;
    }

    protected override bool TryClose()
    {
        return canClose;
    }

    protected override void Awake()
    {
        base.Awake();
        fbButton.onClick.AddListener(() =>
        {
            SocialManager.FacebookLogin(AdjustFacebookButton);
        });
        closeButton.onClick.AddListener(() =>
        {
            canClose = true;
            this.Close();
        });
    }

    /// <summary>
    /// Logged-in players see the share checkbox, ticked by default; others see only the login
    /// button.
    /// </summary>
    private void AdjustFacebookButton()
    {
        bool loggedIn = SocialManager.facebookLoggedIn;
        fbButton.gameObject.SetActive(!loggedIn);
        checkBoxButton.transform.parent.gameObject.SetActive(loggedIn);
        checkBoxButton.Active = loggedIn;
    }

    private void OnEnable()
    {
        GameCamera.Allow(this, GameCamera.Restrictions.None, null,gameObject);
        UIEventManager.needShowMainUI.Execute(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameCamera.Disallow(this);
        UIEventManager.needShowMainUI.Execute(true);
    }

    private void Init()
    {
        _currentLevel = Player.Current.level;
        List<Item> items = PlayerExperience.BasicReward(Player.Current.level);
        int index = 0;
        foreach (var item in items)
        {
            ItemPrefab prefab = rewardItems.getElement(index).GetComponent<ItemPrefab>();
            prefab.Init(item.id, item.Count.ToString());
            index++;
        }

        if (Player.FBAvailible)
        {
            AdjustFacebookButton();
        }

        var news = EntityDatabase.GetNews(_currentLevel);
        List<EntityData> newEntities = news.NewEntities;
        List<ItemData> newItems = news.NewReceipes;
        List<EntityDatabase.NewsReport.EntityCapacity> capacities = news.IncreasedCapacity;

        int i = 0;
        foreach (var newEnt in newEntities)
        {
            NewItemsPrefab prefab = newItemPanel.getElement(i).GetComponent<NewItemsPrefab>();
            prefab.InitEntity(newEnt.id);
            i++;
        }
        foreach (var ent in news.Unlocked)
        {
            NewItemsPrefab prefab = newItemPanel.getElement(i).GetComponent<NewItemsPrefab>();
            prefab.InitEntity(ent.EntityData.id);
            i++;
        }
        foreach (var newItem in newItems)
        {
            // Skipped recipes do not advance i, so no empty cell is left between groups.
            if (newItem.Category == ItemCategory.Currency || newItem.Category == ItemCategory.Unknown)
                continue;

            NewItemsPrefab prefab = newItemPanel.getElement(i).GetComponent<NewItemsPrefab>();
            prefab.InitItem(newItem.id);

            i++;
        }

        foreach (var cap in capacities)
        {
            NewItemsPrefab prefab = newItemPanel.getElement(i).GetComponent<NewItemsPrefab>();
            prefab.Init(cap.Entity.id, cap.Count);
            i++;
        }

        levelText.text = _currentLevel.ToString();
    }

    public void ShareWithFriend()
    {
        // Levels below 4 never post, even with the box ticked.
        if (Player.Current.level < 4) return;
        
        if (checkBoxButton.Active)
        {
            SocialManager.FacebookPostLevelUp(_currentLevel);
        }
    }

    public override void OnOpen()
    {
        canClose = false;
        Init();
    }

    public override void OnClose()
    {
        ShareWithFriend();
        // The reward is taken on close, after the share attempt.
        PlayerExperience.TakeLevelReward();
        newItemPanel.Clear();
        rewardItems.Clear();
    }
}
