/*
 * Runs a market with timed payouts. Players buy items from a rotating offer list with the basic
 * currency. Selling goods adds their sell value to a pending reward and starts a wait whose length
 * comes from the WaitTime formula. A once-a-second coroutine raises OnAvailable when NextAvailable
 * passes, and SpeedUp can end the wait early. The offer list, reward, end time and
 * first-generation flag are saved and loaded under SaveKey. The list is regenerated whenever a
 * restock hour is reached, whether offline, at save time or while running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;

using UnityEngine;
using Random = UnityEngine.Random;

public class FestivalManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later copy deactivates its own GameObject and
    /// never registers for saving.
    /// </summary>
    public static FestivalManager Instance { get; set; }
    /// <summary>
    /// Raised by StartFestival only after a job has actually been started.
    /// </summary>
    public static event Action OnFestivalStart;
    
    /// <summary>
    /// Used by GetBuyPrice for non-tool items: basic price 10 in a stack of 3 costs RoundToInt(10 *
    /// 1.1 * 3) = 33 coins.
    /// </summary>
    [SerializeField]
    [Tooltip("Коэффициент покупки предмета")]
    private float buyKoef = 1.1f;
    
    /// <summary>
    /// Used by GetSellPrice for non-tool items: basic price 10 in a stack of 3 pays RoundToInt(10 *
    /// 0.9 * 3) = 27.
    /// </summary>
    [SerializeField]
    [Tooltip("Коэффициент продажи предмета")]
    private float sellKoef = 0.9f;
    
    /// <summary>
    /// Replaces buyKoef for ItemCategory.Tool, so a tool of basic price 2 costs 10 coins to buy.
    /// </summary>
    [SerializeField]
    [Tooltip("Коэффициент покупки инструмента")]
    private float toolBuyKoef = 5;
    
    [SerializeField]
    [Tooltip("Коэффициент продажи инструмента")]
    private float toolSellKoef = 4;

    /// <summary>
    /// Evaluated by GetWaitTimeForReward. With the default formula, p = 100 and l = 10 give
    /// round(100 / 2) * 30 = 1500 seconds.
    /// </summary>
    [Tooltip("Формула для нахождения времени продажи загруженных товаров. p - общая выручка с продажи товаров, l - уровень игрока")]
    public Expression WaitTime = new Expression("round(p / (1 + 0.1 * l)) * 30");

    [Tooltip("Ключ для сохранения.")]
    public string SaveKey = "festival";
    
    /// <summary>
    /// Checked by OnSerialize, OnDeserialize and RefreshImport; reaching any listed hour
    /// regenerates the offer list.
    /// </summary>
    [Tooltip("Часы обновления товаров")]
    public int[] RestockHours; 
    
    /// <summary>
    /// Caps the offer list: AddItem refuses once it is reached, and GenerateItems fills up to it.
    /// </summary>
    [Tooltip("Количество предметов, которые можно купить")]
    public int SellItemsCount = 4;
    
    [Tooltip("Максимальное количество предметов, которые можно продать.")]
    public int MaxBuyItemsCount = 4;

    /// <summary>
    /// Matched in PlayerOnOnAfterLoaded and OnEntityCreate to generate the first list once this
    /// entity exists.
    /// </summary>
    [DatabaseEntryFilter("Administration")]
    public EntityData FestivalEntity;
    
    /// <summary>
    /// Below this level OnSerialize returns null, and OnDeserialize restores only NextAvailable.
    /// </summary>
    [Tooltip("Уровень, с которого будет доступен фестиваль")]
    public int Level = 1;
    
    /// <summary>
    /// Added only on the first generation, each wrapped as ItemFlagged; entries beyond
    /// SellItemsCount are dropped by AddItem.
    /// </summary>
    [Tooltip("Товары, которые будут включены в список при первой генерации")]
    public Item[] FirstGenerationItems;
    
    [Tooltip("количество рубинов для ускорения")]
    public int SpeedPrice = 5;

    /// <summary>
    /// End of the current wait; a value at or before now means the reward can be collected. It is
    /// saved as "t" only while it is still in the future.
    /// </summary>
    public DateTime NextAvailable = DateTime.Now;

    /// <summary>
    /// Stays true until the first GenerateItems call. The "isfirst" key is written only once this
    /// is false, and its presence on load clears it.
    /// </summary>
    private bool isFirst = true;
    
    protected List<ItemFlagged> items;
    
    public List<ItemFlagged> Items
    {
        get
        { 
            // Created lazily with capacity SellItemsCount, so the property never returns null.
            return items ?? (items = new List<ItemFlagged>(SellItemsCount));
        }
    }

    public bool IsAvailable
    {
        get
        {
            // Depends only on whether Festival.Instance reports a running job; StartFestival
            // returns early while one runs.
            return !Festival.Instance.GotJob();
        }
    }

    private void StartFestival()
    {
        if (!IsAvailable)
        {
            return;
        }

        // The wait is computed from the whole accumulated RewardCount, not from the last batch
        // sold.
        NextAvailable = DateTime.Now.AddSeconds(GetWaitTimeForReward());
        Festival.Instance.StartJob(GetWaitTimeForReward());
        StartTimer();

        if (OnFestivalStart != null)
        {
            OnFestivalStart.Execute();
        }
    }

    /// <summary>
    /// Previews the wait for a proposed sale without changing state. Each item's sell price is
    /// rounded on its own before summing, matching how Sell adds to RewardCount.
    /// </summary>
    public int GetWaitTime(IList<Item> _items)
    {
        int sellPrice = 0;

        for (int i = _items.Count - 1; i >= 0; i--)
        {
            sellPrice += (int)GetSellPrice(_items[i]).Count;
        }

        return GetWaitTimeForReward(sellPrice);
    }

    private int GetWaitTimeForReward()
    {
        return GetWaitTimeForReward(RewardCount);
    }
    
    /// <summary>
    /// Clamped to at least one second, so p = 0 (formula result 0) still yields a wait of 1.
    /// </summary>
    private int GetWaitTimeForReward(int cost)
    {
        var seconds = (int)WaitTime.Evaluate(new Expression.Arg("p", cost), new Expression.Arg("l", Player.Current.level));
        return Mathf.Max(1, seconds);
    }
    
    public bool IsPendingReward
    {
        get
        {
            return RewardCount > 0;
        }
    }

    /// <summary>
    /// Coins owed to the player: Sell adds to it, a successful GetReward() zeroes it, and it is
    /// saved as "r".
    /// </summary>
    public int RewardCount { get; set; }

    private void StartTimer()
    {
        // Skips when the wait is already over or a timer is running, so this method never starts a
        // second Timer.
        if (NextAvailable <= DateTime.Now || routine != null)
        {
            return;
        }

        routine = StartCoroutine(Timer());
    }

    private Coroutine routine;
    IEnumerator Timer()
    {
        yield return null;
        var waiter = new WaitForSeconds(1);
        
        // Polls once per second, so OnAvailable can fire up to about a second after NextAvailable.
        while (NextAvailable > DateTime.Now)
        {
            yield return waiter;
        }

        // Cleared before raising OnAvailable, so a handler that calls StartTimer can start a fresh
        // timer.
        routine = null;
        
        if (OnAvailable != null)
        {
            OnAvailable.Execute();
        }
    }

    public event Action OnAvailable;

    /// <summary>
    /// null and None give 0, Resource gives 5, and every other category gives 3.
    /// </summary>
    public int GetMaxBuyCount(ItemData _item)
    {
        if (_item == null)
        {
            return 0;
        }
        
        switch (_item.Category)
        {
            case ItemCategory.None:
                return 0;
                
            case ItemCategory.Resource:
                return 5;
        }
        
        return 3;
    }
    
    /// <summary>
    /// Returns 0 for null, no recipe, a recipe above the player's level, weightless items, or
    /// None/Currency/Unique. Tool and Resource give 1.
    /// </summary>
    protected int GetSellCount(ItemData _item)
    {
        if (_item == null || _item.Recipe == null || _item.Recipe.Level > Player.Current.level ||
            _item.Weightless)
        {
            return 0;
        }

        switch (_item.Category)
        {
            case ItemCategory.None:
            case ItemCategory.Currency:
            case ItemCategory.Unique:
                return 0;     
                          
            case ItemCategory.Tool:
            case ItemCategory.Resource:
                return 1;                             
        }
        
        // Grows by one per three levels above the recipe's level, capped at 5. Player 10 with
        // recipe 4 gives 1 + 6 / 3 = 3, and a gap of 15 gives 6, capped to 5.
        return Mathf.Min(5, 1 + (Player.Current.level - _item.Recipe.Level) / 3);
    }
    
    public Item GetBuyPrice(Item _item)
    {
        // Price is max(1, max(round(basic price × coefficient × count), count)), with Count cast
        // to int. A non-tool with basic price 0 in a stack of 3 still costs 3.
        return new Item(ItemDatabase.instance.basicCurrencyId,
            Mathf.Max(1, Mathf.Max(Mathf.RoundToInt(_item.Data.BasicPrice *
                                                    (_item.Category == ItemCategory.Tool ? toolBuyKoef : buyKoef) *
                                                    (int) _item.Count), (int) _item.Count)));
    }

    public Item GetSellPrice(Item _item)
    {
        // Same rule as GetBuyPrice with the sell coefficients, so selling never pays less than the
        // stack count or less than 1.
        return new Item(ItemDatabase.instance.basicCurrencyId,
            Mathf.Max(1, Mathf.Max(Mathf.RoundToInt(_item.Data.BasicPrice *
                                                    (_item.Category == ItemCategory.Tool ? toolSellKoef : sellKoef) *
                                                    (int) _item.Count), (int) _item.Count)));
    }

    public enum Result
    {
        Success,
        NotInTheList,
        NotEnoughSpace,
        NotEnoughMoney
    }

    /// <summary>
    /// Membership uses List.Contains, so it relies on ItemFlagged equality. Space is checked before
    /// money, so a player lacking both gets NotEnoughSpace.
    /// </summary>
    public Result CanBuy(ItemFlagged _item)
    {
        if (!Items.Contains(_item))
        {
            return Result.NotInTheList;
        }
        
        Item price = GetBuyPrice(_item);
        
        if (!Player.Current.Items.CanAddItem(_item.id, (int)_item.Count))
        {
            return Result.NotEnoughSpace;
        }
        if (!Player.Current.Items.CanRemoveItem(price))
        {
            return Result.NotEnoughMoney;
        }
        return Result.Success;
    }

    public bool Buy(ItemFlagged _item, bool _forced = false)
    {
        var price = GetBuyPrice(_item);
        
        if (!_forced)
        {
            // On NotEnoughMoney, Payment.Pay receives a callback that retries with _forced true
            // and skips every check; this call returns false immediately. Success falls through to
            // the purchase.
            switch (CanBuy(_item))
            {
                case Result.NotEnoughMoney:
                    Payment.Pay(price, StatisticTag.FestivalBuy, () => { Buy(_item, true); },
                        null, Festival.Instance.MapObject);
                    return false;
                
                case Result.NotEnoughSpace:
                    UIExtendStorageInterface.Show();
                    return false;

                case Result.NotInTheList:
                    return false;
            }
        }
        
        // The item is added with ProcessMethod.Force before the price is removed. It stays in
        // Items with IsBought set rather than being taken off the list.
        Player.Current.Items.AddItem(_item, Festival.Instance.MapObject, StatisticTag.FestivalBuy, ProcessMethod.Force);
        Player.Current.Items.RemoveItem(price, (int)price.Count, Festival.Instance.MapObject, StatisticTag.FestivalBuy);
        _item.IsBought = true;

        return true; 
    }

    public bool CanSell(Item  _item)
    {
        return Player.Current.Items.CanRemoveItem(_item);
    }
    
    public bool CanSell(IList<Item> _item)
    {
        // An empty list cannot be sold; otherwise every entry produced by
        // PlayerItems.AddItemsToListWithoutDuplicates must pass the single-item CanSell.
        if (_item.Count == 0)
        {
            return false;
        }

        List<Item> items = PlayerItems.AddItemsToListWithoutDuplicates(_item);

        foreach (Item item in items)
        {
            if (!CanSell(item))
            {
                return false;
            }
        }

        return true;
    }

    public bool Sell(IList<Item> _items, bool _forced = false)
    {
        if (!_forced && !CanSell(_items))
        {
            return false;
        }

        // Each item is priced and removed on its own. The total is added to any reward still
        // pending.
        foreach (Item item in _items)
        {
            Item price = GetSellPrice(item);
            Player.Current.Items.RemoveItem(item, Festival.Instance.MapObject, StatisticTag.FestivalSell);
            RewardCount += (int)price.Count;
        }

        // Runs after RewardCount is updated. While a job is running, StartFestival returns early,
        // so coins still accrue but the wait is not restarted.
        StartFestival();
        return true;
    }

    /// <summary>
    /// Grants an arbitrary item with ProcessMethod.Partial and leaves RewardCount untouched.
    /// </summary>
    public bool GetReward(Item _item)
    {
        if (!Player.Current.Items.AddItem(_item, Festival.Instance.MapObject, StatisticTag.FestivalReward, ProcessMethod.Partial))
        {
            return false;
        }

        return true;
    }
    
    public bool GetReward()
    {
        // Pays the whole RewardCount as the player's coin item. The count is zeroed only if
        // AddItem succeeds, so a failed grant can be retried.
        var item = new Item(Player.Current.Items.Coins.id, RewardCount);
        
        if (!Player.Current.Items.AddItem(item, Festival.Instance.MapObject, StatisticTag.FestivalReward, ProcessMethod.Partial))
        {
            return false;
        }

        RewardCount = 0;
        
        return true;
    }

    public bool GotReward()
    {       
        return RewardCount > 0;
    }
    
    /// <summary>
    /// Offer entry carrying an IsBought flag. It is serialized under "b" and defaults to false when
    /// that key is missing.
    /// </summary>
    public class ItemFlagged : Item
    {
        public bool IsBought;

        public ItemFlagged(int id, int pCount) : base(id, pCount)
        {
        }

        public ItemFlagged(Item _item) : base(_item)
        {
        }

        public ItemFlagged(ItemData _data, int _count) : base(_data, _count)
        {
        }

        public ItemFlagged(JsonObject jData) : base(jData)
        {
            IsBought = JSONHelper.Get(jData, "b", false);
        }

        public override JsonObject Serialize()
        {
            JsonObject jData = base.Serialize();
            jData["b"] = IsBought;
            return jData;
        }
    }

    public void SpeedUp()
    {
        // No-op once the wait has passed. Otherwise OnAvailable is raised here only if a timer
        // coroutine was running.
        if (NextAvailable < DateTime.Now)
        {
            return;
        }

        NextAvailable = DateTime.Now;

        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;

            if (OnAvailable != null)
            {
                OnAvailable.Execute();
            }
        }
    }

    public void GenerateItems()
    {
        // Rebuilds the list from scratch. Random picks come from the Tool and Resource database
        // entries, one of each, until SellItemsCount is reached. With SellItemsCount 4 and two
        // first-generation items, two random entries are added.
        Items.Clear();

        if (isFirst)
        {
            isFirst = false;

            foreach (Item item in FirstGenerationItems)
            {
                AddItem(new ItemFlagged(item));
            }
        }

        var itemList = ItemDatabase.instance.getByCategory(new List<ItemCategory> {ItemCategory.Tool, ItemCategory.Resource}).ToList();


        while (Items.Count < SellItemsCount)
        {
            var dataResource = itemList.GetRandom();

            // Stops when GetRandom gives null, so a pool smaller than the free slots leaves the
            // list short.
            if (dataResource == null)
            {
                break;
            }

            // Removing the picked entry keeps one fill from offering the same database entry
            // twice.
            itemList.Remove(dataResource);

            if (!AddItem(new ItemFlagged(dataResource.id, 1)))
            {
                break;
            }
        }
    }
    
    private bool AddItem(ItemFlagged _item)
    {
        if (Items.Count >= SellItemsCount)
        {
            return false;
        }
        
        Items.Add(_item);
        return true;
    }

    /// <summary>
    /// Returns null for a non-current player or one below Level. Saving has a side effect: if a
    /// restock hour is reached now, the list is regenerated before it is written.
    /// </summary>
    private JsonObject OnSerialize(Player _player)
    {
        if (!_player.IsCurrent() || _player.level < Level)
        {
            return null;
        }

        JsonObject jResult = new JsonObject();

        if (NextAvailable > DateTime.Now)
        {
            jResult["t"] = NextAvailable.ToBinary();
        }

        foreach (var hour in RestockHours)
        {
            if (!_player.IsTimeReachedNow(hour))
            {
                continue;
            }

            GenerateItems();
            break;
        }

        if (items != null && items.Count > 0)
        {
            JsonArray jItems = new JsonArray(items.Count);

            foreach (Item item in items)
            {
                jItems.Add(item.Serialize());
            }

            jResult["g"] = jItems;
        }

        jResult["r"] = RewardCount;
        if (!isFirst) {
            jResult["isfirst"] = isFirst;
        }
        return jResult;
    }

    private void OnDeserialize(Player _player, JsonObject _jsonObject)
    {
        if (!_player.IsCurrent())
        {
            return;
        }

        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        
        // Restored before the level check, so a missing "t" always means the reward is available
        // now.
        NextAvailable = (_jsonObject != null && _jsonObject.ContainsKey("t"))
            ? DateTime.FromBinary(JSONHelper.Get(_jsonObject, "t", 0L))
            : DateTime.Now;

        if (_player.level < Level)
        {
            return;
        }

        if (_jsonObject != null && _jsonObject.ContainsKey("isfirst"))
        {
            isFirst = false;
        }

        bool restockPassed = false;
        foreach (var hour in RestockHours)
        {
            if (_player.IsTimeReachedOffline(hour))
            {
                restockPassed = true;
                break;
            }
        }

        // The saved list is kept only if no restock hour passed offline and data exists; a missing
        // "g" gives an empty list, which TryCall may then fill.
        if (!restockPassed && _jsonObject != null)
        {
            Items.Clear();

            var jItems = JSONHelper.Get<JsonArray>(_jsonObject, "g");

            if (jItems != null)
            {
                foreach (JsonObject jItem in jItems)
                {
                    Items.Add(new ItemFlagged(jItem));
                }
            }
        }
        else
        {
            GenerateItems();
        }
        RewardCount = JSONHelper.Get(_jsonObject, "r", 0);
        // Runs after the list and reward are restored, so OnAvailable handlers see the loaded
        // state.
        TryCall();
        
        closestHour = Mimenia.SDK.Tools.Clocks.GetClosestHour(Instance.RestockHours);

        // Each load restarts the endless restock coroutine, so only one runs.
        if (refreshImport != null)
            StopCoroutine(refreshImport);
        refreshImport = StartCoroutine(RefreshImport(closestHour));
    }

    /// <summary>
    /// During a pending wait it only starts the timer. Otherwise it makes sure the list is not
    /// empty and raises OnAvailable.
    /// </summary>
    void TryCall()
    {
        if (NextAvailable > DateTime.Now)
        {
            StartTimer();
        }
        else
        {
            if (Items == null || Items.Count == 0)
            {
                GenerateItems();
            }

            if (OnAvailable != null)
            {
                OnAvailable.Execute();
            }
        }
    }
    
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            if (!string.IsNullOrEmpty(SaveKey))
            {
                PlayerData.SerializationSubscribe(SaveKey, OnSerialize, OnDeserialize);
            }

            if (OnAvailable != null)
            {
                OnAvailable.Execute();
            }

            // One-shot hook: the handler unsubscribes itself after the first load.
            Player.OnAfterLoaded += PlayerOnOnAfterLoaded;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void PlayerOnOnAfterLoaded(Player player, bool isFirstLoad)
    {
        // If the festival entity does not exist yet, the first list is generated when it is
        // created instead.
        if (Player.Current.Entities.GetEntity(FestivalEntity) == null)
        {
            EntityBase.OnEntityCreate += OnEntityCreate;
        }

        Player.OnAfterLoaded -= PlayerOnOnAfterLoaded;
    }

    private void OnEntityCreate(EntityBase entityBase)
    {
        // Generates once for the matching entity, then stops listening.
        if (entityBase.EntityData.Equals(FestivalEntity))
        {
            GenerateItems();
            EntityBase.OnEntityCreate -= OnEntityCreate;
        }
    }

    private int closestHour;
    private Coroutine refreshImport;
    /// <summary>
    /// Loops forever, checking once per second; reaching the target hour regenerates the list and
    /// picks the next closest hour. Updates stay in the local parameter, so the closestHour field
    /// is not changed here.
    /// </summary>
    public IEnumerator RefreshImport(int closestHour)
    {
        var sec = new WaitForSeconds(1);

        while (true)
        {
            if (Player.Current.IsTimeReachedNow(closestHour))
            {
                GenerateItems();
                closestHour = Mimenia.SDK.Tools.Clocks.GetClosestHour(RestockHours);
            }

            yield return sec;
        }
    }

    void OnDestroy()
    {
        // Only the instance that subscribed the save key takes it away; a disabled copy leaves it.
        if (Instance == this && !string.IsNullOrEmpty(SaveKey))
        {
            PlayerData.SerializationUnsubscribe(SaveKey);
        }
    }
}
