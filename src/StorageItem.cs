/*
 * Storage cell that shows either an inventory item or a stored entity with its icon and count, and
 * reacts to a tap. Init(Item) clears entityData and Init(EntityData) sets it, and the release
 * handler sells whichever kind that leaves. While UINewStorage._numberBox holds a box number, a
 * tap sends one unit of the cell's id to UILoadGoods instead, and the press is not passed to the
 * base class.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
#pragma warning disable 618


public class StorageItem : ClickableItemPrefab
{
    private EntityData entityData;
    private Vector2 clickPoint = Vector2.zero;

    public void Init(Item item)
    {
        var data = ItemDatabase.instance[item.id];
        entityData = null;
        myId = item.id;
        image.sprite = data.icon;
       
        // Subtracts units already in the festival interface's list, e.g. 10 held with 3 listed
        // shows 7.
        var countItem = (int) item.Count - UINewFestivalInterface.Instance.ItemInListCount(item);
        countText.text = countItem.ToString();
        showHint = true;
    }


    public void Init(EntityData entity)
    {
        myId = entity.id;
        // Reads the entity again from the database by id; the count is how many of that id sit in
        // storage.
        entityData = EntityDatabase.instance[entity.id];
        image.sprite = entityData.icon;

        int storedCount = Player.Current.Entities.GetEntitiesInStorage(entityData.id).Count;
        countText.text = storedCount.ToString();
        showHint = true;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // A myId of -1 ignores the press.
        if (myId == -1)
            return;
        clickPoint = eventData.position;
        if (UINewStorage._numberBox < 0)
            base.OnPointerDown(eventData);
    }


    public override void OnPointerUp(PointerEventData eventData)
    {
        // A release 5 or more pixels from the press point counts as a drag and does nothing.
        if (Vector2.Distance(clickPoint, eventData.position) >= 5)
            return;
        if (UINewStorage._numberBox > -1)
            UILoadGoods.Show(new Item(myId, 1), UINewStorage._numberBox);
        else
        {
            base.OnPointerUp(eventData);
            // The cell opens the sale dialog for what it holds (UISaleItem.Init takes either kind).
            var sale = GUIManager.Instance.GetWindow<UISaleItem>();
            if (entityData != null) sale.Init(entityData); else sale.Init(new Item(myId, 0));
            // It stands in for the storage window, which its closing opens again.
            GUIManager.Instance.GetWindow<UINewStorage>().Close();
            sale.Open();
        }
    }

}
