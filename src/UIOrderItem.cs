/*
 * List row for one board order. Quests whose timer has run out show an active fold with a check
 * mark and rewards; others show an inactive fold. Clicking asks UIOrdersInterface to select this
 * row's index.
 */
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using Mimenia.SDK;

public class UIOrderItem : GUIItem, IPointerClickHandler {

    #region UNITY_INSPECTOR
    [SerializeField] private GameObject activeFold;
    [SerializeField] private GameObject inactiveFold;
    [SerializeField] GameObject checkMark;
    [SerializeField] GUIList rewardList;
    [SerializeField] Animation anim;
    #endregion

    public void Set(QuestInfo quest, string title = "") {
        // A null quest, or one with time above zero, shows the inactive fold and skips the reward
        // list entirely.
        bool isActive = quest != null && quest.time <= 0;
        activeFold.SetActive(isActive);
        inactiveFold.SetActive(!isActive);
        if(isActive) {
            checkMark.SetActive(quest.ready);
            rewardList.Clear();
            int rewardIndex = 0;
            foreach(QuestReward reward in quest.rewards) {
                ItemPrefab item = (ItemPrefab) rewardList.getElement(rewardIndex++);
                item.Init(reward.itemID, reward.itemCount.ToString());
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        UIOrdersInterface.Instance.SelectOrder(index);
    }

    public void SetAnimation(bool active) {
        anim.Play(active ? "OrderListPlay" : "OrderListStop");
    }

}
