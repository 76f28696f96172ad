/*
 * Storage window that lists, for the selected tab, the player's stored entities followed by the
 * item types of the tab's item categories, filling one GUIList over several frames. Show stores an
 * optional box number in the static _numberBox, which StorageItem reads to load goods instead of
 * selling; OnClose sets it back to -1. Opening updates the capacity bar and selects the first tab,
 * and each tab change rebuilds the tabs and the list.
 */
using System;
using System.Collections;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Player = Mimenia.SDK.Player;
using Random = UnityEngine.Random;
#pragma warning disable 618


public class UINewStorage : WindowBase
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button extendButton;
    [SerializeField] private GUIList items;
    [SerializeField] private GroupLayoutPool tabs;
    [SerializeField] private StorageProgressBar progressBar;

    [SerializeField] private StorageCategories[] Categories;
    /// <summary>
    /// -1 means normal browsing; other values come from Show and are read by StorageItem taps.
    /// </summary>
    public static int _numberBox = -1;
    private StorageCategories currentCategory;


    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        extendButton.onClick.AddListener(ExtendStorage);


        base.Awake();
    }

    private void CloseWindow()
    {
        Close();
    }

    private void ExtendStorage()
    {
        Close();
        UIExtendStorageInterface.Show();
    }

    private void OnTabClick(int pCatNo)
    {
        currentCategory = Categories[pCatNo];
        // The tabs are rebuilt with the clicked one selected.
        FillTabs(pCatNo);
        FillItems();
    }

    public void ChangeCategory(StorageCategories cat = null)
    {
        // Null picks the first category; the tabs are rebuilt with tab 0 selected whichever
        // category is given.
        currentCategory = cat ?? Categories[0];
        FillTabs(0);
        FillItems();
    }

    private void FillTabs(int pTabNo = 0)
    {
        var catNo = 0;
        foreach (var category in Categories)
        {
            var tab = tabs.getElement(catNo, true).GetComponent<TabItem>();
            tab.Init(category.icon, category.name, catNo == pTabNo, catNo, OnTabClick);
            catNo++;
        }
    }

    private void FillItems()
    {
        items.Clear();

        // Stops both loaders from an earlier fill before new ones start on the cleared list.
        StopAllCoroutines();


        System.Collections.Generic.List<EntityData> entities = new System.Collections.Generic.List<EntityData>();
        foreach (Mimenia.SDK.Entities.EntityCategory category in currentCategory.EntityCategory)
        {
            // An entity stored several times appears several times here; LoadEntitiesCoroutine
            // keeps one cell for each distinct entity.
            entities.AddRange(Mimenia.SDK.Player.Current.Entities.GetEntitiesInStorage(category));
        }

        if (entities.Count > 0)
            StartCoroutine(LoadEntitiesCoroutine(entities));

        System.Collections.Generic.List<Item> storedItems = new System.Collections.Generic.List<Item>();
        foreach (ItemCategory category in currentCategory.ItemCategory)
        {
            System.Collections.Generic.List<Item> itemsCat = Mimenia.SDK.Player.Current.Items.GetItemTypesByCategory(category);
            // Categories with null results are skipped.
            if (itemsCat != null)
                storedItems.AddRange(itemsCat);
        }

        // Item cells follow the entity cells (one per distinct entity), so neither overwrites the other.
        if (storedItems != null)
            StartCoroutine(LoadItemCoroutine(storedItems, entities.Distinct().Count()));
    }

    public void Refresh()
    {
        FillItems();
        // Rebuilds the current tab and sets the bar from totalCount over Size.
        progressBar.calcProgress(Player.Current.Items.totalCount(), Player.Current.Items.Size);
    }


    /// <summary>
    /// Places the item type at index i in cell first + i, one per wait; a type with count zero
    /// leaves its cell untouched. The wait is AnimationTime divided by ten times the list length,
    /// e.g. 0.5 s over 5 types waits 0.01 s.
    /// </summary>
    private IEnumerator LoadItemCoroutine(System.Collections.Generic.IList<Item> itemsArray, int first = 0)
    {
        int i = 0;
        while (i < itemsArray.Count)
        {
            Item item = itemsArray[i];
            int count = (int)item.Count;
            if (count > 0)
            {
                (items.getElement(first + i, true) as StorageItem).Init(item);
            }

            i++;
            yield return new WaitForSeconds(AnimationTime / (itemsArray.Count * 10f));
        }
    }

    /// <summary>
    /// Keeps distinct entities in first-seen order, using Contains, and fills one cell per frame
    /// from index 0.
    /// </summary>
    private IEnumerator LoadEntitiesCoroutine(System.Collections.Generic.IList<EntityData> entitiesArray)
    {
        int i = 0;
        System.Collections.Generic.List<EntityData> singleEntities = new System.Collections.Generic.List<EntityData>();
        foreach (EntityData data in entitiesArray)
        {
            if (!singleEntities.Contains(data))
                singleEntities.Add(data);
        }
        
        while (i < singleEntities.Count)
        {
            EntityData entityData = singleEntities[i];
            (items.getElement(i, true) as StorageItem).Init(entityData);

            i++;
            yield return null;
        }
    }

    public override void OnOpen()
    {
        progressBar.calcProgress(Player.Current.Items.totalCount(), Player.Current.Items.Size);
        ChangeCategory();
    }

    public override void OnClose()
    {
        // Returns to normal browsing, closes any item hint and empties the list.
        _numberBox = -1;
        WindowBase.Close<UIItemHInt>();
        items.Clear();
    }

    public static void Show(int Box = -1)
    {
        _numberBox = Box;
        GUIManager.Instance.GetWindow<UINewStorage>().Open();
    }
}

/// <summary>
/// Tab set up in the inspector: its name and icon, plus the entity and item categories whose stored
/// contents it lists.
/// </summary>
[Serializable]
public class StorageCategories
{
    public string name;
    public Sprite icon;
    public Mimenia.SDK.Entities.EntityCategory[] EntityCategory;
    public ItemCategory[] ItemCategory;
}
