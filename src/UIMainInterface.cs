/*
 * Drives the main HUD. It shows counters for gems, coins, population and new shop items, and holds
 * buttons for settings, shop, friends, bank and other windows. Awake wires the buttons and game
 * events, and Init runs when the current player loads, filling the counters and caching the
 * storage entity. Dropping a dragged building onto storage grid nodes offers to move it into
 * storage. WaitCloseWindows defers actions until no window, tutorial or key block is active. Two
 * vote-prompt flags are saved under the player data key "vote".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Units;
using UnityEngine;
using UnityEngine.UI;

public class UIMainInterface : MonoBehaviour
{
    [SerializeField]
    private Mimenia.SDK.GUI.UIItemCountSlider expSlider;

    [SerializeField] private Text peopleCount;
    [SerializeField] private PeopleIndicator tweenColor;
    [SerializeField] private Image peopleAttentionImage;
    [SerializeField]
    private Image peopleImage;

    [SerializeField]
    private Button peopleButton;
    [SerializeField]
    private Button settingsButton;
    [SerializeField]
    private Button shopButton;
    [SerializeField]
    private Button friendsButton;

    [SerializeField]
    private Button freeCrystallButton;
    [SerializeField]
    private Button addCrystalButton;
    [SerializeField]
    private Button addCoinsButton;

    [SerializeField]
    private Text crystalCountText;
    [SerializeField]
    private Text coinsCountText;
    [SerializeField]
    private Text itemsCountText;

    [SerializeField]
    private Text newItemsInShopCountText;

    [SerializeField]
    private Text cityNameText;
    [SerializeField] private Button renameCityButton;

    [SerializeField]
    public Button SpecialOfferButton;
    [SerializeField]
    private Text specialOfferTime;
    [SerializeField]
    private Button fbButton;

    [SerializeField]
    private Animation hideAnimation;

    [HideInInspector]
    public bool LvlUpWindowCompleted = true;
    /// <summary>
    /// Holds the last state requested through NeedShowMainUi.
    /// </summary>
    private bool uiIsShown = true;
    /// <summary>
    /// Init looks this up under the key "Storage"; while it is null, OnDragEnd returns early.
    /// </summary>
    private EntityBase Storage;
    [HideInInspector]
    public Transform draggedObject;
    [HideInInspector]
    public Vector3 startPosition;
    public MagicButtonAnim goHomeButton;

    /// <summary>
    /// Awake sets this; the static ShowVote and NeedPeopleMessages reach the instance through it.
    /// </summary>
    public static UIMainInterface MainInterface = null;
    /// <summary>
    /// Set by the vote window's callback; once true, ShowVote returns at once.
    /// </summary>
    private static bool _isVote;
    /// <summary>
    /// Set when the vote prompt is scheduled, so later item updates don't schedule it again.
    /// </summary>
    private static bool _isLevelShow;

    public Canvas myCanvas
    {
        // Searches the parents on every access.
        get { return GetComponentInParent<Canvas>(); }
    }

    void Init()
    {
        expSlider.Init();

        // Fills the population counter once at load, before any population event arrives.
        Population_OnValuesGlobalChanged();
        crystalCountText.text = Player.Current.Items.Gems.Count.ToString();
        coinsCountText.text = Player.Current.Items.Coins.Count.ToString();

        // Init runs on each load of the current player, and each run adds this handler.
        GameCamera.instance.OnDragStart += OnDragStart;
        // Drop checks compare against this entity and read its nodes; without it no drop offers
        // the storage.
        Storage = Player.Current.Entities.GetEntity("Storage");

        if (Storage == null)
            Debug.LogWarning("Storage is not found");

        SetCountOfNewInShop();
        ShowFBButton(Player.FBAvailible);
        ShowDaily();
    }

    void OnDragStart(Transform obj)
    {
        if (obj == null)
            return;

        EntityView _view = obj.GetComponent<EntityView>();
        if (_view == null)
            return;

        if (_view.Entity as EntityBuilder)
            return;

        if (_view.Entity.EntityData.Category == EntityCategory.Road)
            return;

        draggedObject = obj;
        startPosition = draggedObject.position;
    }

    /// <summary>
    /// The filters repeat OnDragStart's checks and also exclude the storage itself. For example, if
    /// the storage covers nodes {100, 101} and the object's box covers {101, 102}, node 101 matches
    /// and the move window opens once.
    /// </summary>
    void OnDragEnd()
    {
        if (draggedObject == null)
            return;
        EntityView _view = draggedObject.GetComponent<EntityView>();
        if (_view == null)
            return;

        if (_view.Entity as EntityBuilder)
            return;
        if (_view.Entity.EntityData.Category == EntityCategory.Road)
            return;
        if (Storage == null || _view.Entity == Storage)
            return;

        var _grid = AstarPath.active.astarData.gridGraph;
        var _mapObject = draggedObject.gameObject.GetComponent<MapObject>();
        // The ceiled bounding box covers every node the object touches, even partly.
        var _nodesInBox = _grid.GetNodesInArea(_mapObject.BoundingBoxCeiled);

        var _storageNodes = Storage.GetData<ComponentMapObjectData>().mapObject.Nodes;

        foreach (var _node in _storageNodes)
        {
            foreach (var _boxNode in _nodesInBox)
            {
                if (_node.NodeIndex == _boxNode.NodeIndex)
                {
                    UIMoveBuildingsInStorage.Show(
                        draggedObject.gameObject.GetComponent<EntityView>().Entity);
                    return;
                }
            }
        }
    }

    private void ItemUpdate(int pId, int pCount, StatisticTag pStatisticTag)
    {
        // Only a negative change refreshes the gem and coin labels; zero or positive changes may
        // trigger ShowVote instead.
        if (pCount < 0)
        {
            crystalCountText.text = Player.Current.Items.Gems.Count.ToString();
            coinsCountText.text = Player.Current.Items.Coins.Count.ToString();
        }
        else
        {
            if (!_isLevelShow)
            {
                ShowVote();
            }
        }
    }

    /// <summary>
    /// Waits one frame before acting. With setStartPos it restores the object's position, reapplies
    /// the nav area and rebuilds the fences; draggedObject is cleared either way.
    /// </summary>
    public IEnumerator ResetObject(bool setStartPos = false)
    {
        yield return null;
        if (setStartPos)
        {
            draggedObject.position = startPosition;
            foreach (MapObject _object in MapObject.objectList)
            {
                // Objects are matched by name, so every map object with the dragged object's name
                // has its nav area reapplied.
                if (_object.transform.name == draggedObject.name)
                {
                    Map.ApplyNavArea(_object.BoundingBox, _object, applyRect: false);
                }
            }

            HouseFenceBuilder.Instance.ReBuild();
            Map.instance.DeselectCurrentMapObject(draggedObject);
        }

        draggedObject = null;
    }

    void PlayerOnOnActiveChanged(Player player)
    {
        // Runs when the active player changes and at each load; the home and social buttons depend
        // on whether the given player is the current one.
        SetCountOfNewInShop();
        goHomeButton.SetSprite(player.IsCurrent());
        fbButton.gameObject.SetActive(player.IsCurrent());
    }

    void OpenSettings()
    {
        UISettingsInterface.Show();
    }

    void OpenShop()
    {
        // When another player's city is shown, or a tutorial is open, the shop button returns home
        // instead.
        if (Player.Active.IsCurrent() && !UITutorialInterface.IsOpen())
            ShopWindow.Show();
        else Players.ReturnHome();
    }

    void OpenFriends()
    {
        // While the feature is unavailable, a floating text shows the level from Player.FBLevel.
        if (!Player.FBAvailible)
        {
            SoaringText.instance.Init(Player.FBLevel);
            return;
        }
        UIFriendsInterface.Show();
    }

    void BuyDiamonds()
    {
        UIBank.ShowGem(StatisticTag.DIRECT_FOLLOW);
    }

    void BuyCoins()
    {
        UIBank.ShowCoin(StatisticTag.DIRECT_FOLLOW);
    }

    public void ShowFBButton(bool active)
    {
        fbButton.gameObject.SetActive(active);
    }

    void ShowFbQuest()
    {
        GUIManager.Instance.OpenWindow<UISuperFriendly>();
    }

    void FreeCrystal()
    {
        TapjoyMimenia.ShowOffers();
    }

    public void RefreshOfferButton(bool enabled)
    {
        SpecialOfferButton.gameObject.SetActive(enabled);
    }

    public void UpdateOfferTime(long time)
    {
        specialOfferTime.text = Clocks.SecToTimeWithoutLetters(time);
    }

    void Awake()
    {
        UIEventManager.needShowMainUI += NeedShowMainUi;
        MainInterface = this;
        settingsButton.onClick.AddListener(OpenSettings);
        shopButton.onClick.AddListener(OpenShop);
        friendsButton.onClick.AddListener(OpenFriends);
        addCrystalButton.onClick.AddListener(BuyDiamonds);
        addCoinsButton.onClick.AddListener(BuyCoins);
        fbButton.onClick.AddListener(ShowFbQuest);
        freeCrystallButton.onClick.AddListener(FreeCrystal);
        // At or above the population limit the button shows the max-people message; below it opens
        // the hint window.
        peopleButton.onClick.AddListener(() =>
        {
            if (Player.Current.Population.Value >= Player.Current.Population.Limit)
                NeedPeopleMessages.Instance.Show(true);
            else GUIManager.Instance.OpenWindow<UIHintInterface>();
        });
        Player.Current.Items.ItemsUpdatedEvent += ItemUpdate;
        PlayerExperience.LevelUpEvent += OpenLevelUpWindow;
        // A second level-up handler refreshes the button, since availability may depend on level.
        PlayerExperience.LevelUpEvent += () => ShowFBButton(Player.FBAvailible);
        Player.NewBuildingListUpdate += SetCountOfNewInShop;
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
        Population.OnValuesDown += SetPopulation;
        // The lambda discards the event's argument and rereads the current player's population.
        Population.OnValuesGlobalChanged += _population => Population_OnValuesGlobalChanged();
        CityBillboard.OnNameLoad += newName => cityNameText.text = newName;
        renameCityButton.onClick.AddListener(BillboardInterface.Show);
        PlayerData.SerializationSubscribe<JsonObject>("vote", Serialize, Deserialize);
        SpecialOfferButton.gameObject.SetActive(false);
        // GameCamera.instance must already exist when Awake runs.
        GameCamera.instance.onDragEnd += OnDragEnd;
    }

    private void SetPopulation(int _change)
    {
        // Any nonzero change, up or down, flashes the counter in the bad color.
        if (_change == 0) return;
        tweenColor.StartTween(ItemPrefab.BadColor);
    }

    public void Population_OnValuesGlobalChanged()
    {
        peopleCount.text = Player.Current.Population.Value.ToString();
        int _people = Player.Current.Population.Value;
        int _limit = Player.Current.Population.Limit;

        // Only going over the limit shows the attention icon. Example: 10 people, limit 10, last
        // house reports 3: 13 is over 10, so the bad color and max sprite show without the icon.
        if (_people > _limit)
        {
            peopleAttentionImage.enabled = true;
            peopleCount.color = ItemPrefab.BadColor;
            peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople);
        }
        else
        {
            peopleAttentionImage.enabled = false;
            List<EntityBuilder> houses = Player.Current.Entities.GetEntities<EntityBuilder>();
            int _incoming = 0;
            // Each house overwrites _incoming, so only the last house in the list counts toward the
            // forecast, not a sum.
            foreach (EntityBuilder house in houses)
            {
                if (house.EntityData.Category == EntityCategory.House)
                {
                    _incoming = Population.GetPopulationInfo(house.Entity).Value;
                }
            }
            peopleCount.color = (_people + _incoming > _limit) ? ItemPrefab.BadColor : Color.white;
            peopleImage.sprite = (_people + _incoming > _limit)
                ? ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople)
                : ShopWindow.GetPriceSprite(SpritesEnum.People);
        }
    }

    void SetCountOfNewInShop()
    {
        if (!Player.Active.IsCurrent())
        {
            // The badge's parent object is hidden, not just its text.
            newItemsInShopCountText.transform.parent.gameObject.SetActive(false);
            return;
        }
        int _count = ShopWindow.instance.GetCountOfNew();
        // When the count is 0 the badge is hidden and its old text stays.
        newItemsInShopCountText.transform.parent.gameObject.SetActive(_count > 0);
        if (_count > 0)
            newItemsInShopCountText.text = _count.ToString();
    }

    void OpenLevelUpWindow()
    {
        // Stays false until a UILevelUpInterface window closes.
        LvlUpWindowCompleted = false;
        // Removing before adding keeps one subscription across repeated level-ups.
        GUIElement<WindowBase>.OnClosed -= WindowBase_OnClosed;
        GUIElement<WindowBase>.OnClosed += WindowBase_OnClosed;
        WaitCloseWindows(() => GUIManager.Instance.OpenWindowQueued<UILevelUpInterface>());
    }

    private void WindowBase_OnClosed(WindowBase window)
    {
        if (window is UILevelUpInterface)
        {
            // The handler removes itself after the first level-up window closes.
            GUIElement<WindowBase>.OnClosed -= WindowBase_OnClosed;
            LvlUpWindowCompleted = true;
        }
    }

    /// <summary>
    /// WaitCloseAllWindows sets this true when it starts and false when it finishes;
    /// ShowVoteInterface does nothing while it is true.
    /// </summary>
    bool wait = false;

    public void WaitCloseWindows(Action action, float waitTime = 0)
    {
        StartCoroutine(WaitCloseAllWindows(action, waitTime));
    }

    public IEnumerator WaitCloseAllWindows(Action action, float waitTime = 0)
    {
        wait = true;
        // With waitTime 0 there is no delay, and the action can run in the same frame if nothing
        // blocks it.
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }

        // Checked once per frame: any open window counted with the true argument, an open
        // tutorial, or the ForciblyBlockKeys restriction.
        while (GUIManager.Instance.AnyWindowsOpened(true) || UITutorialInterface.IsOpen() ||
               (GameCamera.GetRestrictions() & GameCamera.Restriction.ForciblyBlockKeys) > 0)
        {
            yield return null;
        }

        wait = false;
        action.Execute();
    }

    void Deserialize(Player _player, JsonObject _jsonObject)
    {
        // Reads the flags stored under keys "v" and "l" by Serialize.
        _isVote = JSONHelper.Get<bool>(_jsonObject, "v");
        _isLevelShow = JSONHelper.Get<bool>(_jsonObject, "l");
    }

    JsonObject Serialize(Player _player)
    {
        JsonObject _json = new JsonObject();
        _json["v"] = _isVote;
        _json["l"] = _isLevelShow;

        return _json;
    }

    public void ShowVoteInterface()
    {
        // A call made while wait is true is dropped, not deferred; otherwise the vote window is
        // queued after 5 seconds.
        if (!wait)
            this.CallTimeout(
                () =>
                {
                    GUIManager.Instance.CallInQueue(() => { UIVoteInterface.Show(() => { _isVote = true; }); });
                }
                , 5);
    }

    public void ShowDaily()
    {
        // At level 3 or below neither the daily bonus nor the vote prompt is shown from here.
        if (Player.Current.level <= 3)
            return;

        var _keysBlocked = (GameCamera.GetRestrictions() & GameCamera.Restriction.ForciblyBlockKeys) > 0;
        if (_keysBlocked)
            return;

        // If the bonus is already collected, the vote check is queued; otherwise the daily bonus
        // window is queued after 2 seconds.
        if (UIDailyBonus.Instance.IsCollected)
        {
            GUIManager.Instance.CallInQueue(
                ShowVote);
        }
        else
        {
            this.CallTimeout(() =>
            {
                GUIManager.Instance.OpenWindowQueued<UIDailyBonus>();
            }, 2f);
        }
    }

    /// <summary>
    /// Schedules the vote prompt only if it is not yet voted, the level is 6 or more, the prompt
    /// was never scheduled, and experience is at least 10.
    /// </summary>
    public static void ShowVote()
    {
        if (_isVote)
            return;


        if (Player.Current.level < 6)
        {
            return;
        }

        if (!_isLevelShow)
        {
            if (Player.Current.Items.Experience.Count < 10) return;
            _isLevelShow = true;
            MainInterface.ShowVoteInterface();
        }
    }

    void NeedShowMainUi(bool show)
    {
        // A request for the state already animating is ignored. A different request stops the
        // current clip and plays the other one, so a show during "hideMain" switches to
        // "showMain".
        if (!hideAnimation.isPlaying || uiIsShown != show)
        {
            uiIsShown = show;
            hideAnimation.Stop();
            hideAnimation.Play(show ? "showMain" : "hideMain");
        }
    }

    private void OnLoad(Player _player, bool _isFirstLoad)
    {
        // Any loaded player refreshes the active-player buttons, but only the current player runs
        // Init.
        PlayerOnOnActiveChanged(_player);
        if (_player.IsCurrent())
            Init();
    }

    void OnEnable()
    {
        Player.OnLoaded += OnLoad;
    }

    void OnDisable()
    {
        Player.OnLoaded -= OnLoad;
    }
}
