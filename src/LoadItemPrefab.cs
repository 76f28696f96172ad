/*
 * Shows one item requirement of a quest task. It compares the quest's needed count with the
 * player's stock and shows either a priced buy button for the shortfall or a load button.
 * CheckEnough drives the display from the task state. Init binds the buttons to payment calls,
 * which then change the task state and call the caller's refresh callback.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadItemPrefab : BuyItemPrefab
{


    [SerializeField]
    protected Button loadItemButton;

    private OtherQuestTask myQuest;

    public virtual bool LoadedItem
    {
        // A loaded task hides the load button and shows the check mark. The buy panel is hidden in
        // both cases.
        set
        {
            loadItemButton.gameObject.SetActive(!value);
            okImage.enabled = value;
            buyItemButton.transform.parent.gameObject.SetActive(false);
        }
    }
    protected override void CheckEnough()
    {
        // A task that is no longer active is drawn as fully supplied, for example "10/10" in
        // green. It counts as loaded only when its state is done.
        if (myQuest.State != OtherQuestState.active)
        {
            countText.color = GoodColor;
            countText.text = myItem.Count + "/" + myItem.Count;
            LoadedItem = myQuest.State == OtherQuestState.done;
            return;
        }
        var need = (int)myItem.Count;
        var count = Player.Current.Items.ItemCount(myItem.id);
        var enough = need <= count;
        if (enough)
        {
            // Having enough stock marks the task loaded. CheckEnough then runs again so the view
            // is redrawn from the new task state.
            myQuest.Quest.SetTaskLoad(myQuest);
            CheckEnough();
            return;
        }
        buyItemButton.transform.parent.gameObject.SetActive(true);
        loadItemButton.gameObject.SetActive(false);
        okImage.enabled = false;
        countText.color = BadColor;
        countText.text = count + "/" + need;
        // Only the shortfall is priced: needing 10 and owning 4 asks the hard price of 6 items.
        gemPrice = Payment.GetHardPrice(new Item(myItem.id, need - count));
        price.text = gemPrice.ToString();
    }

    protected virtual void LoadItemClick()
    {
        myQuest.Quest.SetTaskDone(myQuest);
    }
    protected virtual void BuyItemClick()
    {
        myQuest.Quest.SetTaskLoad(myQuest);
    }
    public virtual void Init(OtherQuestTask quest, Action refresh)
    {
        myQuest = quest;

        myItem = quest.Item;
        image.sprite = quest.Item.Data.icon;

        CheckEnough();
        // Old listeners are removed first so calling Init again on a reused row does not stack
        // handlers.
        buyItemButton.onClick.RemoveAllListeners();
        loadItemButton.onClick.RemoveAllListeners();
        buyItemButton.onClick.AddListener(() =>
        {
            // After the shortage purchase completes, the task is marked loaded and the row's owner
            // is asked to refresh. A null refresh is skipped.
            Payment.PurchaseShortage(new List<Item>() { myItem }, StatisticTag.QUEST, delegate
            {
                BuyItemClick();
                Action action;
                if ((action = refresh) != null)
                {
                    action();
                }
            }, null, null);
        });
        loadItemButton.onClick.AddListener(() =>
        {
            // Paying with the item marks the task done, then calls refresh if one was given.
            Payment.Pay(myItem, StatisticTag.QUEST, delegate
            {
                LoadItemClick();
                Action action;
                if ((action = refresh) != null)
                {
                    action();
                }
            }, null, null); ;
        });
    }
}
