/*
 * Shows one board order's rewards and required items and handles sending it. Init fills two
 * GUILists from the QuestInfo. While the flying ship is away carrying this same quest, Init swaps
 * the send icon for a countdown and speed-up price. Sending pays for the required items and
 * dispatches the ship; while the manager isn't ready, it offers a gem speed-up or a busy message
 * instead.
 */
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;

public class UIOrderDetailPanel : MonoBehaviour {

    [SerializeField] Text title;
    [SerializeField] GUIList rewardList;
    [SerializeField] GUIList needList;
    [SerializeField] public Button sendButton;
    [SerializeField] Button deleteButton;
    [SerializeField] Image sendIcon;
    [SerializeField] Text speedUpPriceText;
    [SerializeField] Text timeText;

    QuestInfo _currentQuest;

    QuestManagerBoard questManager => Player.Current.BoardQuests;

    public void SetActive(bool active) {
        gameObject.SetActive(active);
        // Listeners are cleared even when activating, so repeated SetActive(true) calls leave one
        // handler per button.
        sendButton.onClick.RemoveAllListeners();
        deleteButton.onClick.RemoveAllListeners();
        if(active) {
            sendButton.onClick.AddListener(OnSendClick);
            deleteButton.onClick.AddListener(Delete);
        }
    }

    void Delete() {
        questManager.forceReject(_currentQuest);
    }

    void OnSendClick() {

        // Blocked branch: a gem speed-up is offered only if the ship has a return time and this
        // panel shows the manager's current quest. Any other order only shows the busy text.
        if(!questManager.isReady) {
            if(FlyingShip.instance.ReturnTime > 0 && questManager.CurrentQuest == _currentQuest) {
                Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(FlyingShip.instance.ReturnTime)), Mimenia.SDK.Plugins.StatisticTag.CurrencySpend_PaymentyForSpeedUp, () => { FlyingShip.instance.SpeedUp(); }, targetObject: Player.Current.Entities.GetEntity<EntityPort>().ViewGameObject);
                // The window closes right after Pay is called, without waiting for the payment
                // callback.
                WindowBase.Close<UIOrdersInterface>();
            }
            else {
                SoaringText.instance.Init(Language.Get("flyingship_busy"));
            }

            return;
        }

        List<Item> needItems = new List<Item>();

        foreach(var task in _currentQuest.tasks) {
            needItems.Add(new Item(task.itemID, task.itemCount));
        }

        Payment.Pay(needItems, Mimenia.SDK.Plugins.StatisticTag.ServeOrder, () => {
            FlyingShip.instance.Send();
            _currentQuest.SetCurrent();
        }, targetObject: FlyingShip.instance.gameObject);

        UIOrdersInterface.Instance.Close();
    }

    /// <summary>
    /// Call after SetActive(true), because Unity can't start the countdown coroutine on an inactive
    /// object.
    /// </summary>
    public void Init(QuestInfo currentQuest) {

        _currentQuest = currentQuest;

        title.text = "order_details".Localize();

        rewardList.Clear();
        for(int i = 0; i < currentQuest.rewards.Count; i++) {
            QuestReward reward = currentQuest.rewards[i];
            ItemPrefab item = (ItemPrefab)rewardList.getElement(i);
            item.Init(reward.itemID, reward.itemCount.ToString());

        }

        needList.Clear();
        for(int i = 0; i < currentQuest.tasks.Count; i++) {
            QuestTask task = currentQuest.tasks[i];
            ItemData itemData = DataManager.items[task.itemID];
            UIOrderTaskItem item = (UIOrderTaskItem)needList.getElement(i);
            // The task index is passed on so each row's check-mark animation is staggered.
            item.Set(i, task.itemID, Player.Current.Items.ItemCount(task.itemID), task.itemCount, itemData.icon);
           
        }

        // ReturnTime is compared with `Clocks.time` as an absolute moment, and the countdown shows
        // only for the quest the ship currently carries.
        if(FlyingShip.instance.ReturnTime > Clocks.time && _currentQuest == questManager.CurrentQuest) {
            StartCoroutine(UpdateSpeedUp());
            timeText.transform.parent.gameObject.SetActive(true);
            sendIcon.enabled = false;
        }
        else {
            timeText.transform.parent.gameObject.SetActive(false);
            sendIcon.enabled = true;
            StopCoroutine(UpdateSpeedUp());
        }
    }

    /// <summary>
    /// Ends on its own once the return time passes, leaving the last shown values until the next
    /// Init.
    /// </summary>
    IEnumerator UpdateSpeedUp() {
        while(FlyingShip.instance.ReturnTime > Clocks.time) {
            timeText.text = Clocks.SecToTime(FlyingShip.instance.ReturnTime - Clocks.time);
            speedUpPriceText.text = GamePricing.SpeedUpPrice(FlyingShip.instance.ReturnTime).ToString();
            yield return new WaitForSeconds(1);
        }
    }

    void OnDisable() {
        StopCoroutine(UpdateSpeedUp());
    }
}
