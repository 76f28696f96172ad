/*
 * Window for clearing garbage entities by dragging the required item onto them. Opening is
 * refused, with a floating message, below the required level or without the required quest.
 * SetTargets puts the clicked garbage first among all entities of its category, and SetUIInfo
 * makes its required item the single recipe. While dragging, each matching garbage is either
 * collected at once or queued; at drag end the queue is paid for in one Payment, and each queued
 * entity is collected on success.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

public class UIGarbageInterface : UIFeedBase
{
    [SerializeField]
    protected int levelRequired = 1;
    public bool IsQuestRequired;
    public QuestData QuestRequired;
    public StringLocale OnBlockedMessage;

    bool isFirst;

    int itemId;

    protected override bool TryOpen()
    {
        if (Player.Current.level < levelRequired)
        {
            SoaringText.instance.Init(levelRequired, 1f);
            return false;
        }

        if (IsQuestRequired && !Player.Current.Quests.IsPlayingOrComplete(QuestRequired))
        {
            SoaringText.instance.Init(Language.Get(OnBlockedMessage.Tag, levelRequired.ToString()));
            return false;
        }

        return true;
    }

    protected override bool DragHandle(GameObject _mouseObject, int receipeId)
    {
        EntityGarbage garbage = this.CheckGarbage(_mouseObject);

        // Until the first collection, only the garbage that opened the window can be hit; after
        // that, any matching garbage in the category counts.
        if (isFirst && garbage != null && target != garbage)
        {
            return false;
        }

        if(garbage != null)
        {
            isFirst = false;
            HidePanelAndItems();
            // When Collect returns false, the garbage is queued with its required item's icon, to
            // be paid for at drag end.
            if (!garbage.Collect())
            {
                this.StartQueueAdd(garbage, garbage.ItemRequired.icon);
            }
            AddInCollectedItem(garbage);
        }

        // Returns false on every path.
        return false;
    }

    protected override void ReciepeDragEnd(int _recipeID)
    {
        if(startQueue != null)
        {
            // A single item entry whose count is the queue length, e.g. three queued garbage cost
            // three of the recipe item.
            Item item = new Item(ItemDatabase.instance[_recipeID], startQueue.Count);
            var queue = startQueue;
            Payment.Pay(new List<Item>() { item }, StatisticTag.GarbageOut, () =>
            {
                foreach (var entity in queue)
                {
                    (entity as EntityCollectable).Collect(true);
                }
            }, null, startQueue[0].ViewGameObject);
            StartQueueClear();
        }

        base.ReciepeDragEnd(_recipeID);
    }

    protected override void InitReciept(List<ItemCraftData> receipts)
    {
        int i = -1;

        // More than one recipe uses the two-slot layout; views beyond the returned positions keep
        // their current place.
        Vector3[] itemSpacing = receipts.Count > 1 ? GetPosition(2) : GetPosition(1);

        foreach (var item in receipts)
        {
            var view = RecieptItems.getElement(++i, true, true).GetComponent<DragItemPrefab>();
            var sawingIcon = GetSawingIcon(target);
			var itemIcon = item.Item.Data.icon;
			int id = item.Item.id;
            // A sawing icon for the target, when GetSawingIcon returns one, overrides the item's
            // own icon.
            view.InitGarbage(sawingIcon ?? itemIcon, 
			                 target.EntityData.Category, 
                             Player.Current.Items.ItemCount(id), 
                             null, 
                             true,
                             id);
            if (i < itemSpacing.Length)
            {
                view.transform.localPosition = itemSpacing[i];
            }
        }

        switch (target.EntityData.Category)
        {
            case EntityCategory.Farm:
            case EntityCategory.Factory:
            case EntityCategory.SpechialFactory:
				UIEventManager.OnProducerDragStart.Execute(target);
                break;
        }
    }
       
    private EntityGarbage CheckGarbage(GameObject _object)
    {
        foreach (EntityBase entity in targets)
        {
            if (entity.ViewGameObject == _object && !IsInCollectedItem(entity))
            {
                EntityGarbage garbage = (EntityGarbage)entity;
                // Only garbage that needs the same item as the opened one and is not already
                // collected is matched.
                if (itemId == garbage.ItemRequired.id)
                {
                    return garbage;
                }
            }
        }

        return null;
    }

    protected override void SetTargets(EntityBase _entity)
    {
        var allEntities = Player.Current.Entities.GetEntities(_entity.EntityData.Category);

        // The array is sized before the clicked entity is removed from the list, so it takes slot
        // 0 and the others fill the remaining slots in list order.
        targets = new EntityBase[allEntities.Count];
        allEntities.Remove(_entity);
        targets[0] = _entity;
        for (int i = 0; i < allEntities.Count; i++)
        {
            targets[i + 1] = allEntities[i];
        }

        isFirst = true;
    }

    protected override void SetUIInfo(ref FeedUIResult _info)
    {
        var garbage = target as EntityGarbage;

        itemId = garbage.ItemRequired.id;
        
        _info.Receipes = new List<ItemCraftData>() { new ItemCraftData(garbage.ItemRequired) };

        ShowPanel();
    }

    public static void Show(EntityBase entity)
    {
        GUIManager.Instance.GetWindow<UIGarbageInterface>().Open();
        GUIManager.Instance.GetWindow<UIGarbageInterface>().Init(entity);
    }
}
