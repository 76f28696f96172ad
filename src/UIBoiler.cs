/*
 * A window for loading ingredients into the Boiler singleton. TryOpen redirects to the progress
 * window while a job runs or to the produce window when output waits; otherwise OnOpen zooms the
 * boiler, fills the loaded-slot list and the ingredient list, and subscribes to recipe drags, item
 * deletion and the start button, which closes the window once the boiler starts. A drag remembers
 * the dragged id; on drop the first empty slot index goes out through OnItemPlaced, and an
 * OnItemAdded handler that removes itself refreshes that slot and the ingredient list.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Utils;
using Mimenia.SDK;
using System;
using Mimenia.SDK.Effects;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Rules;
using Mimenia.SDK.Items;

public class UIBoiler : WindowBase {
    [SerializeField]
    private GUIList ingridients;
    [SerializeField]
    private GUIList tasks;
    [SerializeField]
    private Button StartButton;
    /// <summary>
    /// Must be assigned before any drop; ReciepeDragEnd invokes it directly when a slot is free.
    /// </summary>
    public Action<Item, int> OnItemPlaced;
    /// <summary>
    /// Built at drag start with count 1 and read again in OnItemAdded.
    /// </summary>
    private Item dragedItem;

    protected override bool TryOpen()
    {
        // A running job is checked before waiting output.
        if(Boiler.Instance.BoilerJobQueueData.GetCurrentJob() != null)
        {
            WindowBase.Open<UIProgressInterface>(Boiler.Instance.BoilerEntityBase);
            return false;
        }
        if (Boiler.Instance.BoilerJobQueueData.GotDrop())
        {
            WindowBase.Open<UIProduceInterface>(Boiler.Instance.BoilerEntityBase);
            return false;
        }
        return base.TryOpen();
    }

	public override void OnOpen()
    {        
        Boiler.Instance.StartCoroutine(Boiler.Instance.ZoomBoiler());
        SetIngridients();
        SetItems();

        // Removing before adding leaves one subscription each even if OnOpen runs twice; removing
        // an absent handler does nothing.
        UIEventManager.onReciepeDragStart -= new UIEventManager.ReciepeDragOverAct(ReciepeDragStart);
        UIEventManager.onReciepeDragEnd -= new UIEventManager.ReciepeDragOverAct(ReciepeDragEnd);

        UIEventManager.onReciepeDragStart += new UIEventManager.ReciepeDragOverAct(ReciepeDragStart);
        UIEventManager.onReciepeDragEnd += new UIEventManager.ReciepeDragOverAct(ReciepeDragEnd);

        Boiler.Instance.OnItemDeleted += SetItems;
        StartButton.onClick.AddListener(() => { if (Boiler.Instance.TryStartBoiler()) Close(); });
    }

    public override void OnClose()
    {
        UIEventManager.onReciepeDragStart -= new UIEventManager.ReciepeDragOverAct(ReciepeDragStart);
        UIEventManager.onReciepeDragEnd -= new UIEventManager.ReciepeDragOverAct(ReciepeDragEnd);
        StartButton.onClick.RemoveAllListeners();

        Boiler.Instance.OnItemDeleted -= SetItems;
    }

    public void SetItems()
    {
        int i = 0;
        foreach (Ingridient ingridient in Boiler.Instance.Ingridients)
        {
            // Pool element i shows the i-th ingredient and must be a ColorDragItem or the cast
            // throws.
            ColorDragItem nextItem = (ColorDragItem)ingridients.getElement(i);
            nextItem.Init(ingridient.IngridientItem.id);
            i++;
        }
    }

    private void SetIngridients()
    {
        for (int i = 0; i < Boiler.Instance.BoilerLoadedItems.Length; i++)
        {
            ReceipeItem slot = (ReceipeItem)tasks.getElement(i);
            Item loadedItem = Boiler.Instance.BoilerLoadedItems[i];
            // A slot's clear event deletes the item from the boiler, which then triggers SetItems
            // through OnItemDeleted.
            slot.OnReceipeItemClear += Boiler.Instance.DeleteItem;
            slot.RefreshItem(loadedItem);
        }
    }

    protected void ReciepeDragStart(int _reciepeId)
    {
        dragedItem = new Item(_reciepeId, 1);
    }

    protected void ReciepeDragEnd(int receipeId)
    {
        // Only the first empty slot is used; if none is empty, the drop does nothing.
        for (int i = 0; i < Boiler.Instance.BoilerIngridientsCount; i++)
        {
            ReceipeItem slot = (ReceipeItem)tasks.getElement(i);
            
            if(slot.IsEmpty() == true)
            {
                // Subscribed before OnItemPlaced so an OnItemAdded raised during that call is
                // caught.
                Boiler.Instance.OnItemAdded += OnItemAdded;
                OnItemPlaced(dragedItem,i);
                break;
            }
        }
    }

    private void OnItemAdded(int index)
    {
        ReceipeItem slot = (ReceipeItem)tasks.getElement(index);
        slot.RefreshItem(dragedItem);
        SetItems();
        // Unsubscribes itself so each drop refreshes once.
        Boiler.Instance.OnItemAdded -= OnItemAdded;
    }

    private void Destroy()
    {
        for (int i = 0; i < Boiler.Instance.BoilerIngridientsCount; i++)
        {
            ReceipeItem slot = (ReceipeItem)tasks.getElement(i);
            slot.OnReceipeItemClear -= Boiler.Instance.DeleteItem;
        }
    }
}
