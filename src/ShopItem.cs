/*
 * Renders one pooled shop entry for a buildable entity and turns a rightward drag into placing
 * that entity. OnShow takes the Data object set by the pooled scroll panel, wraps it in a
 * ShopItemInfo and calls Init. Init clears every widget with ClearAll, then fills the price,
 * description rows and warnings through SetItemDescription or CanNotBuy, depending on the buy
 * check. Drags go to the parent ScrollRect; once the pointer passes a quarter of the screen width,
 * the item either runs the stored _openTabs action or starts a draggable builder and closes the
 * ShopWindow. The static lastBought and openShop fields, driven by the static constructor's
 * subscription, show the shop again for the same entity after a confirmed build.
 */
#pragma warning disable 0108
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using Mimenia.SDK.Entities;
using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.GUI;

public class ShopItem : GUIItem, IPointerClickHandler, IEndDragHandler, IDragHandler, IBeginDragHandler, IPooledScrollPanelItem
{
    [SerializeField] Image image = null;
    [SerializeField] Image newBuildingImage = null;
    [SerializeField] Text priceText = null;
    [SerializeField] Image coinImage = null;
    [SerializeField] Image attentionImage = null;
    [SerializeField] Image needBuildingImage = null;
    [SerializeField] Text nameText = null;
    [SerializeField] Text descriptionText = null;
    [SerializeField] GUIList descriptionItems = null;
    [SerializeField] GUIList descriptionSpecialItems = null;
    [SerializeField] GUIList additionalItems = null;
    [SerializeField] Button infoButton = null;
    [SerializeField] Text saledText = null;
    [SerializeField] Image saledImage = null;
    [SerializeField] Image arrowImage = null;
    /// <summary>
    /// Pack taken from ShopItemInfo in Init; it can be null, and CanNotBuy and the count display
    /// fall back or skip when it is.
    /// </summary>
    EntityBuildData entityBuildData;

    /// <summary>
    /// Active writes these to image.color: buyable items get alpha 0 and blocked ones alpha 1, the
    /// only channel that differs.
    /// </summary>
    static Color clrNormal = new Color(1, 1, 1, 0);
    static Color clrGrayscale = new Color(1, 1, 1, 1);
    SpriteToggle infoButtonToggle;
    TweenScaleMulti tweener;
    [SerializeField] Transform dragger = null;

    ScrollRect scroller;

    /// <summary>
    /// One subscription for the whole type rather than one per instance, so the handler reads only
    /// static state.
    /// </summary>
    static ShopItem()
    {
        EntityBuilder.OnGlobalConfirm += EntityBuilder_OnGlobalBuilt;
    }

    public EntityData entity { get; protected set; }
    public int ItemId { get; protected set; }

    bool _active;
    /// <summary>
    /// Setting Active also retints the icon, so every branch that decides buyability must assign it
    /// after ClearAll.
    /// </summary>
    bool Active { get { return _active; } set { _active = value; image.color = value ? clrNormal : clrGrayscale; } }

    /// <summary>
    /// Uses the last pack for the current player; returns 0 when there is no entity or no pack.
    /// </summary>
    int GetMaxSelfCount()
    {
        if (entity == null)
            return 0;
        var pack = entity.GetPackLast(Player.Current);
        return pack != null ? pack.maxSelfCount : 0;
    }

    void SetDiscriptionInfoList()
    {
        ClearAll();
        if (entityBuildData != null && entityBuildData.maxSelfCount > 0)
        {
            priceText.text = Player.Current.Entities.GetEntities(entity).Count + "/" + GetMaxSelfCount();
            priceText.enabled = true;
        }
        else
        {
            priceText.enabled = false;
        }
        var settings = entity.GetSettings<ComponentJobQueueSettings>();
        if (settings == null || settings.RecipeList == null || settings.RecipeList.Count < 1)
        {
            descriptionText.enabled = true;
            arrowImage.enabled = false;
            descriptionText.text = (entity.name + "_info").Localize();
        }
        else
        {
            descriptionText.enabled = false;
            arrowImage.enabled = true;
            if (settings.RecipeList != null && settings.RecipeList.Count > 0)
            {
                var recipe = settings.RecipeList[0];
                int count = -1;
                int cost = recipe.Components != null && recipe.Components.Count > 0 ? (int)recipe.Components[recipe.Components.Count - 1].Count : -1;
                if (cost > 0)
                {
                    var row = descriptionItems.getElement(++count) as ShopItemDescriptionPrefab;
                    row.Init(recipe.Components[recipe.Components.Count - 1].Data.icon, cost);
                }
                int times = recipe.Time;
                if (times > 0)
                {
                    var row = descriptionItems.getElement(++count) as ShopItemDescriptionPrefab;
                    row.Init(Clocks.SecToTime(times));
                }
                int result = (int)recipe.Item.Count;
                if (result > 0)
                {
                    var row = descriptionItems.getElement(++count) as ShopItemDescriptionPrefab;
                    row.Init(recipe.Item.Data.icon, result, true);
                }

                var population = Population.GetPopulationInfo(entity);
                int limit = population.Limit(Player.Current);
                if (limit > 0)
                {
                    coinImage.enabled = true;
                    this.coinImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
                    priceText.enabled = true;
                    priceText.text = "+" + limit;
                }
            }
            Item[] drops = ToolsDropper.GetEntityDrop(entity);
            if (drops != null)
            {
                int slot = 0;
                foreach (var drop in drops)
                    if (settings.RecipeList[0].Item.Data != drop.Data && drop.Data.id != Player.Current.Items.Experience.id)
                    {
                        var cell = additionalItems.getElement(slot, true) as ItemPrefab;
                        cell.Init(drop.id);
                        slot++;
                    }
            }
        }
    }

    /// <summary>
    /// Rows are indexed with ++count starting from -1, so the first row lands at index 0. Example:
    /// limit 5, population value 0 and two recipes give limit at 0 and recipes at 1 and 2. With no
    /// recipes, only the limit row is built. Only when neither population row was added, and there
    /// are more than three recipes or the entity is a special factory, are outputs shown as
    /// ItemPrefab cells in descriptionSpecialItems instead.
    /// </summary>
    void SetDescriptionList(List<ItemCraftData> reciepts = null)
    {
        var population = Population.GetPopulationInfo(entity);
        int count = -1;
        int limit = population.Limit(Player.Current);
        if (limit > 0)
        {
            var row = descriptionItems.getElement(++count) as ShopItemDescriptionPrefab;
            row.Init(limit);
        }
        if (reciepts == null)
        {
            return;
        }
        int val = population.Value;
        if (val > 0)
        {
            var row = descriptionItems.getElement(++count) as ShopItemDescriptionPrefab;
            row.Init(ShopWindow.GetPriceSprite(SpritesEnum.People), val, true);
        }
        if (count == -1)
        {
            if (reciepts.Count > 3 || entity.Category == EntityCategory.SpechialFactory)
            {
                foreach (ItemCraftData r in reciepts)
                {
                    int amount = (int)r.Item.Count;
                    if (amount > 0)
                    {
                        var cell = descriptionSpecialItems.getElement(++count) as ItemPrefab;
                        cell.Init(r.Item.id);
                    }
                }
                return;
            }
        }
        foreach (ItemCraftData r in reciepts)
        {
            int amount = (int)r.Item.Count;
            if (amount > 0)
            {
                var row = descriptionItems.getElement(++count) as ShopItemDescriptionPrefab;
                row.Init(r.Item.Data.icon, amount, true);
            }
        }
    }

    /// <summary>
    /// Starts by marking the item active; callers that know the buy result override Active
    /// afterwards.
    /// </summary>
    void DefaultDescription()
    {
        Active = true;

        var settings = entity.GetSettings<ComponentJobQueueSettings>();
        if (entity.Category == EntityCategory.Decoration || entity.Category == EntityCategory.Fence)
        {
            descriptionText.enabled = false;
            // Decorations and fences show their coin bonus from the "coins" value (default 0),
            // e.g. 10 becomes "+10%".
            var row = descriptionItems.getElement(0) as ShopItemDescriptionPrefab;
            row.Init(Player.Current.Items.Coins.Data.icon, "+" + entity.GetValue<int>("coins", 0) + "%");
        }
        else if (entity.Category == EntityCategory.Road)
        {
            descriptionText.enabled = true;
            descriptionText.text = (entity.name + "_info").Localize();
        }
        else if (settings == null)
        {
            descriptionText.enabled = true;
            descriptionText.text = (entity.name + "_info").Localize();
        }
        else
        {
            descriptionText.enabled = false;

            if (settings.RecipeList != null && settings.RecipeList.Count > 0)
            {
                SetDescriptionList(settings.RecipeList);
            }
            else
            {
                // Without recipes, only the population limit row can appear.
                SetDescriptionList();
            }
        }
    }

    /// <summary>
    /// Active comes from a fresh EntityHelper.Buyable result through a new ShopItemInfo, not from
    /// the caller's check, so calls from the FailCustom branch end with whatever that new check
    /// returns.
    /// </summary>
    void SetItemDescription(EntityData ent)
    {
        DefaultDescription();

        ShopItemInfo info = new ShopItemInfo(ent);
        var canbuy = info.Buyable;

        Active = canbuy.Type == EntityData.CanBuyResult.Success;

        var price = EntityHelper.Price(entity);
        coinImage.enabled = true;
        priceText.enabled = true;
        priceText.text = price.Count.ToString();
        // Keeps the current sprite when the price item has no data.
        coinImage.sprite = price.Data != null ? price.Data.icon : coinImage.sprite;
        newBuildingImage.enabled = Player.Current.IsNewBuilding(ent.id);
    }

    /// <summary>
    /// Recomputes the buy check when the caller has none.
    /// </summary>
    void CanNotBuy(EntityData ent)
    {
        CanNotBuy(ent, EntityHelper.Buyable(ent));
    }
    /// <summary>
    /// Chooses one of three displays from the failure flags. A population shortfall or an overfull
    /// people cap keeps the item active but stores an _openTabs action, so a drag shows a message
    /// instead of building. A reached limit at the last pack's level shows the sold-out badge.
    /// Anything else shows a formatted failure text with the level at which buying unlocks.
    /// </summary>
    void CanNotBuy(EntityData ent, EntityData.CanBuyInfo canbuy)
    {
        Active = false;

        // Only when the building limit itself is not also reached.
        if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailPoplulationLimit) && !canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached))
        {
            Active = true;
            needBuildingImage.enabled = true;
            needBuildingImage.sprite = ShopWindow.instance.GetCategoryIcon(EntityCategory.House);
            attentionImage.enabled = true;
            descriptionText.enabled = true;
            if (entityBuildData != null)
            {
                var required = entityBuildData.PopulationRequired;
                descriptionText.text = string.Format(EntityData.CanBuyResult.FailPoplulationLimit.ToString().Localize(), required);
            }
            var coin = entityBuildData != null ? entityBuildData.Item : new Item(ItemDatabase.instance.basicCurrency, 0);
            coinImage.sprite = coin.Data != null ? coin.Data.icon : coinImage.sprite;
            // OnDrag runs this instead of creating a builder.
            _openTabs = () =>
            {
                NeedPeopleMessages.Instance.Show(false);
                ShopWindow.instance.ClearNewCountIndicators();
            };
        }
        else if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailCustom) && !canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached) && !canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailInsufficientLevel))
        {
            // Example: cap 100, current 90, incomplete 5 and this entity's value 10 gives 100 <
            // 105, so the max-people warning is shown.
            if (Player.Current.Population.Limit < Player.Current.Population.Value + Player.Current.Population.IncompletePopulationInfo.Value + Population.GetPopulationInfo(entity).Value)
            {
                Active = true;

                needBuildingImage.enabled = true;
                needBuildingImage.sprite = ShopWindow.instance.GetCategoryIcon(EntityCategory.Administration);

                descriptionText.enabled = true;
                descriptionText.text = "maxPeopleShop".Localize();
                attentionImage.enabled = true;


                var coin = entityBuildData != null ? entityBuildData.Item : new Item(ItemDatabase.instance.basicCurrency, 0);
                coinImage.sprite = coin.Data != null ? coin.Data.icon : coinImage.sprite;

                _openTabs = () =>
                {
                    NeedPeopleMessages.Instance.Show(true);
                    ShopWindow.instance.ClearNewCountIndicators();
                };
            }
            else
            {
                SetItemDescription(ent);
            }
        }
        else
        {
            // Assumes shopPacks is non-empty.
            int lastLevel = ent.shopPacks[ent.shopPacks.Length - 1].level;
            if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached) && lastLevel <= Player.Current.level)
            {
                saledText.enabled = true;
                saledText.text = string.Format(EntityData.CanBuyResult.FailLimitReached.ToString().Localize());
                saledImage.enabled = true;
            }
            else
            {
                string revLevel = string.Empty;
                string fail = string.Empty;
                // Both flags lead to the level message; the loop keeps the first pack whose
                // maxSelfCount exceeds the owned count. Example: packs with max 1, 3, 5 at levels
                // 2, 5, 8 and 3 owned give level 8.
                if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached) || canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailInsufficientLevel))
                {
                    foreach (var pack in ent.shopPacks)
                    {
                        if (Player.Current.Entities.GetEntities(ent).Count < pack.maxSelfCount && revLevel == string.Empty)
                        {
                            revLevel = pack.level.ToString();
                        }
                    }
                    fail = EntityData.CanBuyResult.FailInsufficientLevel.ToString().Localize();
                }
                // Reached when no pack qualifies or other flags failed: uses the first pack's
                // level and localizes each comma-separated key from canbuy.Message, joining them
                // with trailing spaces.
                if (revLevel == string.Empty)
                {
                    revLevel = ent.shopPacks[0].level.ToString();

                    fail = canbuy.Message;

                    var keys = fail.Split(',');
                    fail = string.Empty;
                    foreach (var key in keys)
                    {
                        fail += key.Localize() + " ";
                    }
                }
                int count = Player.Current.Entities.GetEntities(entity).Count;
                // Unlike SetDiscriptionInfoList, the owned count is shown here only when at least
                // one is owned.
                if (entityBuildData != null && count > 0 && entityBuildData.maxSelfCount > 0)
                {
                    priceText.text = count + "/" + GetMaxSelfCount();
                    priceText.enabled = true;
                }
                else
                {
                    priceText.enabled = false;
                }
                descriptionText.enabled = true;
                // The level is passed as argument {0} to the failure text.
                descriptionText.text = string.Format(fail, revLevel);
            }
        }
    }

    /// <summary>
    /// Resets every widget and _openTabs so a pooled item reused for another entity keeps nothing
    /// from its last use. Active is left for the filling paths to set.
    /// </summary>
    void ClearAll()
    {
        descriptionItems.Clear();
        descriptionSpecialItems.Clear();
        descriptionText.enabled = false;

        additionalItems.Clear();
        arrowImage.enabled = false;
        attentionImage.enabled = false;

        needBuildingImage.enabled = false;
        _openTabs = null;
        priceText.enabled = false;

        coinImage.enabled = false;
        newBuildingImage.enabled = false;
        attentionImage.enabled = false;
        needBuildingImage.enabled = false;
        saledImage.enabled = false;
        saledText.enabled = false;
    }

    /// <summary>
    /// False when the entity already sits in storage; passed to EntityBuilder.CreateDraggable when
    /// building.
    /// </summary>
    bool takeMoney = true;
    void Init(ShopItemInfo _info)
    {
        entity = _info.Data;
        var inStorage = Player.Current.Entities.GetEntitiesInStorage(entity.id).Count > 0;
        takeMoney = !inStorage;
        image.sprite = entity.icon;
        nameText.enabled = true;
        nameText.text = _info.Name;
        // entity and pack must be set before ClearAll and the fill methods, which read them.
        entityBuildData = _info.Pack;

        ClearAll();

        if (!_info.InfoButtonActive)
        {
            infoButton.gameObject.SetActive(false);
        }
        else
        {
            infoButton.gameObject.SetActive(true);
            // Pooled items are reinitialized, so old listeners are removed to avoid stacking;
            // after the info view, the callback re-runs Init with the same info.
            infoButton.onClick.RemoveAllListeners();
            infoButton.onClick.AddListener(() => { ShowInfo(() => Init(_info)); });
            infoButtonToggle.Active = true;
        }

        // Items taken from storage skip the buy check and show no price.
        if (inStorage)
        {
            Active = true;
        }
        else
        {
            var canbuy = _info.Buyable;
            if (canbuy.Type == EntityData.CanBuyResult.Success)
            {
                SetItemDescription(_info.Data);
            }
            else
            {
                CanNotBuy(_info.Data, canbuy);
            }
        }
    }

    public void Init(EntityData ent)
    {
        Init(new ShopItemInfo(ent));
    }

    /// <summary>
    /// Awake runs before OnEnable on the same component, so the tweener exists when OnEnable plays
    /// it: scale 0.1 to 1.1 to 1 over 0.2 seconds.
    /// </summary>
    void Awake()
    {
        tweener = dragger.gameObject.AddComponent<TweenScaleMulti>();
        tweener.Stages = new Vector3[]
            {
                Vector3.one * 0.1f,
                Vector3.one * 1.1f,
                Vector3.one
            };
        tweener.duration = 0.2f;
        infoButtonToggle = infoButton.GetComponent<SpriteToggle>();
    }
    /// <summary>
    /// Fraction of screen width compared with the absolute pointer x in OnDrag; on a 1920-pixel
    /// screen, it triggers past x = 480.
    /// </summary>
    const float popTreshold = 0.25f;
    void OnEnable()
    {
        tweener.ResetToBeginning();
        tweener.PlayForward();
    }

    /// <summary>
    /// Payload carried through the pooled panel; Pump makes OnShow play ShowAnimation.
    /// </summary>
    public class InfoBase
    {
        public DatabaseEntry Data;
        public bool Pump;
        public InfoBase() { }
        public InfoBase(DatabaseEntry _data, bool Pump = false)
        {
            this.Data = _data;
            this.Pump = Pump;
        }
    }
    public class Info : InfoBase
    {
        public int Count = -1;
        public Info(DatabaseEntry _data, bool Pump = false) : base(_data, Pump) { }
    }

    /// <summary>
    /// Snapshot built once per item: localized name, pack from GetPack(null), the info button for
    /// administration, factory and house categories, and the buy check. Data reads the base entry
    /// back as EntityData.
    /// </summary>
    class ShopItemInfo : InfoBase
    {
        public string Name;
        public EntityBuildData Pack;
        public bool InfoButtonActive;
        public EntityData.CanBuyInfo Buyable;
        public new EntityData Data
        {
            get { return base.Data as EntityData;}
            set { base.Data = value; }
        }
        public ShopItemInfo(EntityData _data) : base(_data)
        {
            Name = _data.name.CapitalLocalize();
            Pack = _data.GetPack(null);
            if (_data.Category == EntityCategory.Administration
                || _data.Category == EntityCategory.Factory
                || _data.Category == EntityCategory.House
                )
            {
                InfoButtonActive = true;
            }
            Buyable = EntityHelper.Buyable(_data);
        }
    }

    /// <summary>
    /// x scales the damped horizontal offset and y shrinks the vertical one while the drag stays
    /// below the threshold.
    /// </summary>
    static readonly Vector2 dragDelta = new Vector2(2, 0.1f);
    bool IsDragging = false;

    /// <summary>
    /// Found lazily in the parents, so drags can be forwarded to the list.
    /// </summary>
    ScrollRect Scroller { get { if (scroller == null) { scroller = GetComponentInParent<ScrollRect>(); } return scroller; } }
    /// <summary>
    /// When set by CanNotBuy, a completed drag runs it instead of building.
    /// </summary>
    Action _openTabs = null;
    public void OnBeginDrag(PointerEventData eventData)
    {
        IsDragging = true;
        Scroller.OnBeginDrag(eventData);
    }
    /// <summary>
    /// Set when a drag starts a builder; the build handler compares it with the built entity.
    /// </summary>
    public static EntityData lastBought = null;

    /// <summary>
    /// Skipped entirely while the window-open restriction is active, and lastBought is dropped
    /// then. After a confirmed build of the same entity, OpenShop may show the shop again.
    /// </summary>
    static void EntityBuilder_OnGlobalBuilt(EntityBase entityBase, bool built)
    {
        if (lastBought == null)
            return;
        if ((GameCamera.GetRestrictions() & RestricionsEntities.OpenWindow) > 0)
        {
            lastBought = null;
            return;
        }
        if (built)
        {
            if (lastBought == entityBase.EntityData)
            {
                OpenShop(entityBase.EntityData);
            }
        }
    }

    /// <summary>
    /// Lets OpenShop show the window once; OnDrag clears it when a new build drag starts.
    /// </summary>
    static bool openShop = false;

    public void OnDrag(PointerEventData eventData)
    {
        if (!IsDragging)
            return;
        // && binds tighter than ||, so an inactive item, or a restricted one that passes
        // CheckUINoChild, only scrolls the list.
        if (!Active || (GameCamera.GetRestrictions() & RestricionsEntities.OpenWindow) > 0 && GameCamera.CheckUINoChild(gameObject))
        {
            Scroller.OnDrag(eventData);
            return;
        }
        // Stops a running return so it does not fight the drag position.
        if (DragReturnCoroutine != null)
        {
            StopCoroutine(DragReturnCoroutine);
            DragReturnCoroutine = null;
        }
        Scroller.OnDrag(eventData);
        // Offset of the pointer from the press point, set anew each event, so the damping below
        // never compounds.
        dragger.localPosition = new Vector2(eventData.position.x - eventData.pressPosition.x, eventData.position.y - eventData.pressPosition.y);
        if (eventData.position.x / Screen.width > popTreshold)
        {
            openShop = false;
            // Ends the scroll drag and clears IsDragging before building, so later drag events for
            // this gesture are ignored.
            OnEndDrag(eventData);
            dragger.localPosition = Vector3.zero;
            if (_openTabs != null)
            {
                _openTabs.Invoke();
                return;
            }
            lastBought = entity;
            if (entity.Category == EntityCategory.Road)
            {
                EntityRoadBuilder.CreateDraggable(entity);
            }
            else
            {
                EntityBuilder.CreateDraggable(entity, takeMoney);
            }

            ShopWindow shop = GUIManager.Instance.GetWindow<ShopWindow>();
            shop.Close();
        }
        else
        {
            // Damps the offset below the threshold: x = |x|^0.65 × sign × 2 and y × 0.1. Example:
            // x 100 becomes about 39.9.
            dragger.localPosition = new Vector3(Mathf.Pow(Mathf.Abs(dragger.localPosition.x), 0.65f) * Mathf.Sign(dragger.localPosition.x) * dragDelta.x, dragger.localPosition.y * dragDelta.y);
        }
    }

    /// <summary>
    /// Shows the shop only if no reopen has happened since the last build drag and the entity is
    /// still buyable.
    /// </summary>
    public static void OpenShop(EntityData _entity)
    {
        if (openShop)
            return;
        EntityData.CanBuyResult res = EntityHelper.Buyable(_entity);
        if (res == EntityData.CanBuyResult.Success)
        {
            openShop = true;
            ShopWindow.Show(_entity);
        }
    }
    Coroutine DragReturnCoroutine;

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsDragging)
            return;
        Scroller.OnEndDrag(eventData);
        IsDragging = false;
        // Inactive items never move the dragger, so only active ones need the return.
        if (Active && DragReturnCoroutine == null)
        {
            DragReturnCoroutine = StartCoroutine(DragReturn());
        }
    }

    /// <summary>
    /// Shrinks the offset to 10% each frame and snaps to zero below 0.1. Example: 50 goes to 5, 0.5
    /// and 0.05, then zero after three frames.
    /// </summary>
    IEnumerator DragReturn()
    {
        while (dragger.localPosition.magnitude > 0.1f)
        {
            dragger.localPosition *= 0.1f;
            yield return null;
        }
        dragger.localPosition = Vector3.zero;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        newBuildingImage.enabled = false;
    }

    InfoBase data;
    /// <summary>
    /// The cast throws InvalidCastException for a non-null value that is not an InfoBase.
    /// </summary>
    public object Data { get { return data; } set { data = (InfoBase)value; } }

    protected override string InfoText { get { return (entity.name + "_info").Localize(); } }

    /// <summary>
    /// An Info payload is turned into a ShopItemInfo and stored back in data, so later shows reuse
    /// it and Pump animates only on the first show.
    /// </summary>
    public void OnShow()
    {
        if (data is ShopItemInfo)
        {
            Init((ShopItemInfo)data);
        }
        else
        {
            Info info = data as Info;
            if (info != null)
            {
                data = new ShopItemInfo(info.Data as EntityData);
                Init((ShopItemInfo)data);
                if (info.Pump)
                {
                    ShowAnimation();
                }
            }
        }
    }

    public void OnHide()
    {
    }

    /// <summary>
    /// Finds the first pack whose maxSelfCount exceeds the owned count and floats its level, then
    /// pulses the item after half a second.
    /// </summary>
    public void ShowAnimation()
    {
        int nextLevel = 0;
        var canBuy = entity.CanBuy(Player.Current);
        if (canBuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached) || canBuy.Type.CheckFlag(EntityData.CanBuyResult.FailInsufficientLevel))
        {
            foreach (var pack in entity.shopPacks)
            {
                if (Player.Current.Entities.GetEntities(entity).Count < pack.maxSelfCount)
                {
                    nextLevel = pack.level;
                    break;
                }
            }
        }
        if (nextLevel > 0)
        {
            SoaringText.instance.Init(nextLevel, 1f);
        }
        StartCoroutine(Wait());
    }
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.5f);
        TweenScaleMulti.Begin(gameObject, 0.5f, Vector3.one, new Vector3[] { new Vector3(0.95f, 0.95f, 1), new Vector3(1.1f, 1.1f, 1), Vector3.one });
    }

    /// <summary>
    /// Explicit interface members that expose the component's own gameObject and transform to the
    /// pooled panel.
    /// </summary>
    GameObject IPooledScrollPanelItem.gameObject
    {
        get { return gameObject; }
    }

    Transform IPooledScrollPanelItem.transform
    {
        get { return transform; }
    }
}
