/*
 * Shows the configured shop categories as tabs and the entities of the chosen subcategory in a
 * pooled scroll list, ordered by the rank that FillItems works out. The static Show overloads
 * reach Init, which opens the window, stores an optional entity to focus and calls ShopSettings;
 * that resets the pools and goes through changeCategory to LoadItems. LoadItems starts the
 * FillTabs coroutine, builds item infos from the ranked ids, scrolls to the focused entity and
 * raises the load events. The single instance set in Awake backs every static member, and Awake
 * also rebuilds the subcategories of each category that has entities in the database. Badge counts
 * come from Player.Current.NewsInList and are cleared with RemoveFromNews on tab change and close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618

public class ShopWindow : WindowBase
{
    [SerializeField] private Button closeButton;
    [SerializeField] private GroupLayoutPool tabs;
    public PooledScrollPanel items;
    /// <summary>
    /// GetPriceSprite indexes this: element 1 for Timer, 2 for MaxPeople and 0 for anything else,
    /// so the array needs at least three entries.
    /// </summary>
    [SerializeField] private Sprite[] priceImages;
    [SerializeField] private Text newInShopCountText;
    [SerializeField] private Text titleText;
    [SerializeField] private ScrollRect scroller;
    public static event Action OnCategoryChanged;
    public static event Action OnSubcategoryChanged;
    /// <summary>
    /// Raised just before OnCategoryChanged at the end of every LoadItems.
    /// </summary>
    public static event Action OnAllItemsLoad;
    /// <summary>
    /// Index 0 is the default when no category is given; for each category with entities, Awake
    /// replaces SubCategories with a single subcategory holding all of them.
    /// </summary>
    [SerializeField] private ShopCategory[] Categories;
    /// <summary>
    /// Holds the ShopItem views the pooled panel is showing, kept in step by OnItemShow and
    /// OnItemHide.
    /// </summary>
    private List<ShopItem> allItems = new List<ShopItem>();
    private ShopCategory currentCat;
    private ShopSubCategory currentSubCat;
    /// <summary>
    /// Position of currentCat in Categories, passed to FillTabs to mark the selected tab;
    /// Array.IndexOf gives -1 if currentCat is not in the array.
    /// </summary>
    private int currentCatNo;
    /// <summary>
    /// Entity to flag and scroll to on the next load; set by Init, cleared after LoadItems scrolls
    /// to it and on close.
    /// </summary>
    private EntityData currentEntityData;
    /// <summary>
    /// Set in Awake, so the static Show and GetPriceSprite need the window to have woken first.
    /// </summary>
    public static ShopWindow instance;

    public static Sprite GetPriceSprite(SpritesEnum name)
    {
        switch (name)
        {
            case SpritesEnum.Timer:
                return instance.priceImages[1];
            case SpritesEnum.MaxPeople:
                return instance.priceImages[2];
            default:
                return instance.priceImages[0];
        }
    }

    [CanBeNull]
    public ShopItemPath GetItemPath(EntityData _entity)
    {
        for (var catIndex = Categories.Length - 1; catIndex >= 0; catIndex--)
        {
            var cat = Categories[catIndex];
            for (var subcatIndex = cat.SubCategories.Length - 1; subcatIndex >= 0; subcatIndex--)
            {
                var subcat = cat.SubCategories[subcatIndex];
                for (var entityIndex = subcat.entetys.Length - 1; entityIndex >= 0; entityIndex--)
                {
                    if (_entity.id != subcat.entetys[entityIndex])
                        continue;

                    return new ShopItemPath()
                    {
                        Category = cat,
                        CategoryIndex = (byte) catIndex,
                        Subcategory = subcat,
                        SubcategoryIndex = (byte) subcatIndex,
                        Item = _entity
                    };
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Matches a subcategory only by the category of its first entity, again scanning from the end,
    /// and leaves Item null; each subcategory must hold at least one id.
    /// </summary>
    public ShopItemPath GetItemPath(Mimenia.SDK.Entities.EntityCategory _entity)
    {
        for (var catIndex = Categories.Length - 1; catIndex >= 0; catIndex--)
        {
            var cat = Categories[catIndex];
            for (var subcatIndex = cat.SubCategories.Length - 1; subcatIndex >= 0; subcatIndex--)
            {
                var subcat = cat.SubCategories[subcatIndex];
                if (EntityDatabase.instance[subcat.entetys[0]].Category == _entity)
                {
                    return new ShopItemPath()
                    {
                        Category = cat,
                        CategoryIndex = (byte) catIndex,
                        Subcategory = subcat,
                        SubcategoryIndex = (byte) subcatIndex
                    };
                }
            }
        }

        return null;
    }

    public bool IsCategorySelected(ShopItemPath _path)
    {
        // Reference comparison against the category chosen by the last changeCategory.
        return currentCat == _path.Category;
    }

    public bool IsSubcatSelected(ShopItemPath _path)
    {
        return _path.Subcategory == currentSubCat;
    }

    [NotNull]
    public Button GetCategoryObject(ShopItemPath _path)
    {
        // The byte CategoryIndex works as the tab pool index because FillTabs creates one tab per
        // category in array order.
        var tab = tabs.getElement(_path.CategoryIndex);
        if (tab == null)
        {
            Debug.LogError("GetCategoryObject returned null value!");
            return null;
        }
        return tab.GetComponent<Button>();
    }

    [CanBeNull]
    public Button GetSubcategoryObject(ShopItemPath _path)
    {
        // Gives null unless the path's category is showing while its subcategory is not; the
        // button then comes from the first ShopSubCategoryItem among the children.
        if (!IsCategorySelected(_path) || IsSubcatSelected(_path))
            return null;

        var subcategory = GetComponentInChildren<ShopSubCategoryItem>();
        return subcategory.Next;
    }

    public GUIItem GetItemObject(ShopItemPath _path)
    {
        if (!IsSubcatSelected(_path))
            return null;

        // Looks only among the entries the pooled panel holds, matching each ShopItem.InfoBase by
        // reference to the path's item.
        return (GUIItem) items.Find(_o => _o != null && ((ShopItem.InfoBase) _o).Data == _path.Item);
    }

    public Sprite GetCategoryIcon(Mimenia.SDK.Entities.EntityCategory category)
    {
        // Returns the icon of the first configured category whose Category list contains the
        // value, or null.
        foreach (var cat in Categories)
        {
            if (cat.Category.Contains(category))
                return cat.icon;
        }

        return null;
    }

    public void changeCategory(EntityData _entity)
    {
        // An entity listed in no subcategory falls back to the first category and its first
        // subcategory.
        var path = GetItemPath(_entity);

        if (path == null)
        {
            changeCategory();
            return;
        }

        changeCategory(path.Category, path.Subcategory);
    }

    public void changeCategory(Mimenia.SDK.Entities.EntityCategory category)
    {
        var path = GetItemPath(category);

        if (path == null)
        {
            changeCategory();
            return;
        }

        changeCategory(path.Category, path.Subcategory);
    }

    /// <summary>
    /// Null for both means the first category and its first subcategory; a category with a null
    /// subcategory opens on that category's first subcategory, as OnTabClick relies on.
    /// </summary>
    private void changeCategory(ShopCategory cat = null, ShopSubCategory subCat = null)
    {
        isLoading = true;
        currentCat = cat ?? Categories[0];
        currentSubCat = subCat ?? currentCat.SubCategories[0];
        currentCatNo = Array.IndexOf(Categories, currentCat);
        titleText.text = currentCat.name.Localize();
        countOfNew = 0;

        // Stops a FillTabs still running from the previous selection, so it cannot go on writing
        // tabs or adding to the countOfNew that was just reset.
        StopAllCoroutines();
        LoadItems();
    }

    /// <summary>
    /// Загружает товары
    /// </summary>
    private void LoadItems()
    {
        StartCoroutine(FillTabs(currentCatNo));
        var sortedIds = FillItems(currentSubCat.entetys);
        allItems.Clear();
        int indexToCenter = -1;
        var sorted = new object[sortedIds.Count];
        // Builds infos at the same indices as the ranked ids, flagging the focus entity and noting
        // its index for scrolling.
        for (var i = sortedIds.Count - 1; i >= 0; i--)
        {
            var entity = EntityDatabase.instance[sortedIds[i]];
            if (entity == currentEntityData)
                indexToCenter = i;
            sorted[i] = new ShopItem.Info(entity, entity == currentEntityData);
        }

        // The panel shows views from this list and reports them through OnItemShow.
        items.Set(sorted);

        if (indexToCenter >= 0)
        {
            items.ScrollTo(indexToCenter);
            // Cleared after one scroll, so later reloads such as tab clicks do not jump back to
            // it.
            currentEntityData = null;
        }

        // Runs at once, before FillTabs has finished its per-frame steps.
        LoadAllItems();
    }

    /// <summary>
    /// Spreads the work over frames, one category per frame. The first pass after ShopSettings
    /// creates tabs with Init and wires OnTabClick; later passes Reset the existing tabs. Each pass
    /// adds every category's count to countOfNew, so the badge shows the total at the end.
    /// </summary>
    private IEnumerator FillTabs(int pTabNo = 0)
    {
        var catNo = 0;
        if (allTabsLoad)
        {
            foreach (var category in Categories)
            {
                var newItemCnt = Player.Current.NewsInList(ItemsInShopCategoryList(category));
                countOfNew += newItemCnt;
                var tab = tabs.getElement(catNo).GetComponent<TabItem>();
                tab.Reset(catNo == pTabNo, newItemCnt);
                catNo++;
                yield return null;
            }
        }
        else
        {
            {
                foreach (var category in Categories)
                {
                    var tab = tabs.getElement(catNo, true).GetComponent<TabItem>();
                    var newItemCnt = Player.Current.NewsInList(ItemsInShopCategoryList(category));
                    countOfNew += newItemCnt;
                    tab.Init(category.icon, newItemCnt, catNo == pTabNo, catNo, OnTabClick);
                    catNo++;
                    yield return null;
                }

                allTabsLoad = true;
            }
        }

        // The badge is written once every tab has been counted.
        SetNewCountText();
    }

    /// <summary>
    /// Ranks purchasable entities and returns their ids from lowest rank up. Entities that Buyable
    /// reports as blocked get bands: 100 plus pack level when the population limit blocks a
    /// reachable pack, 200 plus the level of a pack above the player, 300 plus the level of a pack
    /// whose count limit is reached, with the last pack visited deciding. Otherwise the rank is the
    /// level of the last pack, in order, at or below the player's level, or -1 if even the first
    /// pack is above it.
    /// </summary>
    public static List<int> FillItems(int[] entities)
    {
        var levels = new SortedList<float, int>();

        foreach (var entityId in entities)
        {
            var item = EntityDatabase.instance[entityId];
            // Entities with no shop packs are left out of the shop.
            if (item.shopPacks.Length == 0)
                continue;

            var buyable = (EntityData.CanBuyResult) item.Buyable();

            float level = -1;
            if (buyable.CheckFlag(EntityData.CanBuyResult.FailLimitReached) ||
                buyable.CheckFlag(EntityData.CanBuyResult.FailInsufficientLevel) || 
                buyable.CheckFlag(EntityData.CanBuyResult.FailPoplulationLimit))
            {
                foreach (var pack in item.shopPacks)
                {
                    // A pack is reachable when the player's level meets it and they own fewer than
                    // maxSelfCount of the entity, or the pack has no cap (-1).
                    if (Player.Current.level >= pack.level &&
                        (Player.Current.Entities.GetEntities(item).Count < pack.maxSelfCount ||
                         pack.maxSelfCount == -1))
                    {
                        if (buyable.CheckFlag(EntityData.CanBuyResult.FailPoplulationLimit))
                        {
                            level = 100 + pack.level;
                            break;
                        }

                        level = pack.level;
                        continue;
                    }

                    if (Player.Current.level < pack.level)
                    {
                        level = 200 + pack.level;
                        break;
                    }

                    // For a player at level 5 with packs at 3 (maxed) and 8, the first pack gives
                    // 303, then the second gives 208 and stops.
                    level = 300 + pack.level;
                    continue;
                }
            }
            else
            {
                for (var j = 0; j < item.shopPacks.Length && item.shopPacks[j].level <= Player.Current.level; j++)
                {
                    level = item.shopPacks[j].level;
                }
            }
                

            if (levels.ContainsKey(level))
                level += item.id/1000f;

            levels.Add(level, item.id);
        }

        // SortedList keeps keys ascending, so Values gives ids from lowest rank to highest.
        return new List<int>(levels.Values);
    }

    private void LoadAllItems()
    {
        // Clears the flag changeCategory set and raises OnAllItemsLoad, then OnCategoryChanged.
        isLoading = false;
        OnAllItemsLoad.Execute();
        OnCategoryChanged.Execute();
    }

    private bool allTabsLoad;
    private int countOfNew;

    private void OnTabClick(int pCatNo)
    {
        // Entities of the category being left are marked as seen before the switch.
        Player.Current.RemoveFromNews(ItemsInShopCategoryList(currentCat));
        changeCategory(Categories[pCatNo], null);
    }

    private List<int> ItemsInShopCategoryList(ShopCategory shopCategory)
    {
        // Flattens every subcategory's ids in order, keeping duplicates.
        List<int> ids = new List<int>();
        foreach (var subcat in shopCategory.SubCategories)
        {
            foreach (var entId in subcat.entetys)
            {
                ids.Add(entId);
            }
        }

        return ids;
    }

    public int GetCountOfNew()
    {
        // Works out the badge total without touching tabs, so ShopSettings can show it before
        // FillTabs runs.
        int count = 0;
        foreach (ShopCategory category in Categories)
        {
            var newItemCnt = Player.Current.NewsInList(ItemsInShopCategoryList(category));
            count += newItemCnt;
        }

        return count;
    }

    private void SetNewCountText()
    {
        // Hides the badge's parent object when nothing is new and only rewrites the text when
        // something is.
        newInShopCountText.transform.parent.gameObject.SetActive(countOfNew > 0);
        if (countOfNew > 0)
        {
            newInShopCountText.text = countOfNew.ToString();
        }
    }

    public void ClearNewCountIndicators()
    {
        for (int i = 0; i < Categories.Length; i++)
        {
            // Does not update countOfNew or the badge text.
            Player.Current.RemoveFromNews(ItemsInShopCategoryList(Categories[i]));
        }
    }

    public static void Show()
    {
        instance.Init();
    }

    public static void Show(EntityData entity)
    {
        instance.Init(entity);
    }
    

    public static void Show(Mimenia.SDK.Entities.EntityCategory category)
    {
        // Falls back to the first entity of the category and takes the first one in database order
        // that has a last pack; Show then opens on its subcategory and scrolls to it.
        var sameCategory = EntityDatabase.instance.entries.FindAll(t =>
        {
            EntityData data = (EntityData) t;
            return data.Category == category;
        });

        var last = (EntityData) Extensions.First(sameCategory, null);
        foreach (var entry in sameCategory)
        {
            var data = (EntityData) entry;
            if (data.GetPackLast() == null)
                continue;

            last = data;
            break;
        }

        Show(last);
    }

    public override void OnClose()
    {
        // Marks the shown category as seen, and drops the close listener that ShopSettings adds on
        // every open.
        if (currentCat != null)
            Player.Current.RemoveFromNews(ItemsInShopCategoryList(currentCat));
        closeButton.onClick.RemoveAllListeners();
        currentEntityData = null;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        ShopItem.lastBought = null;
    }

    public void ShopSettings() 
    {
        isLoading = false;
        // With allTabsLoad false and the pool cleared, the next FillTabs creates the tabs again.
        allTabsLoad = false;
        allItems.Clear();
        items.Clear();
        tabs.Clear();
        countOfNew = GetCountOfNew();
        SetNewCountText();

        closeButton.gameObject.SetActive(true);
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        // On the first open both current fields are null, so changeCategory picks the first
        // category; later opens return to the previous category and subcategory unless an entity
        // was asked for.
        if (currentEntityData == null)
            changeCategory(instance.currentCat, instance.currentSubCat);
        else
            changeCategory(currentEntityData);
    }

    private void Init(EntityData entity = null)
    {
        // Opens first, then stores the focus entity that ShopSettings and LoadItems read.
        Open();
        currentEntityData = entity;
        ShopSettings();
    }


    protected override void Awake()
    {
        base.Awake();

        // Every scroll change turns inertia back on.
        scroller.onValueChanged.AddListener(CheckShopItemsPos);
        instance = this;
        items.OnItemShow += OnItemShow;
        items.OnItemHide += OnItemHide;

        var allEntities = EntityDatabase.instance;
        foreach (var cat in Categories)
        {
            var list = allEntities.GetByCategory(cat.Category);
            if (list.Count == 0)
                continue;

            var first = (EntityData) list[0];

            // The category name becomes its first category value's text, which changeCategory
            // localizes for the title.
            cat.name = cat.Category[0].ToString();
            cat.SubCategories = new[]
            {
                new ShopSubCategory
                {
                    icon = first.icon,
                    entetys = new int[list.Count]
                }
            };

            // Fills ids in database order, with the first entity's icon on the single subcategory;
            // categories with no entities keep their inspector subcategories.
            for (var j = list.Count - 1; j >= 0; j--)
                cat.SubCategories[0].entetys[j] = list[j].id;
        }
    }


    private void OnItemHide(IPooledScrollPanelItem _pooledScrollPanelItem)
    {
        // Each view the panel shows or hides must be a ShopItem, or the cast throws.
        allItems.Remove((ShopItem) _pooledScrollPanelItem);
    }

    private void OnItemShow(IPooledScrollPanelItem _pooledScrollPanelItem)
    {
        allItems.Add((ShopItem) _pooledScrollPanelItem);
    }

    /// <summary>
    /// Используется в анимации окна
    /// </summary>
    public void AnimationOpenFinish()
    {
        // The close button animation is optional; nothing plays without a MagicButtonAnim.
        var anim = closeButton.GetComponent<MagicButtonAnim>();
        if (anim != null)
            anim.PlayAnim(true);
    }

    public void CheckShopItemsPos(Vector2 v)
    {
        scroller.inertia = true;
    }

    
    /// <summary>
    /// Result of GetItemPath: where an entity or category sits in Categories, with Item left null
    /// for a category search.
    /// </summary>
    public class ShopItemPath
    {
        public byte CategoryIndex;
        public ShopCategory Category;
        public byte SubcategoryIndex;
        public ShopSubCategory Subcategory;
        public EntityData Item;
    }
}
