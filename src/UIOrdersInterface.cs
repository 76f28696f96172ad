/*
 * Window listing the board's active orders; it shows a detail panel or a regeneration timer for
 * the selected one. TryOpen gates opening on player level and ship state. OnOpen subscribes to
 * quest add/reject events and starts Load, which fills rows with spaced delays and then selects an
 * order. Refresh reloads and reselects the quest that triggered it, and OnClose undoes the
 * subscriptions and hides both panels.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIOrdersInterface : WindowBase {
    [SerializeField] Button closeButton;
    [SerializeField] GUIList orderList;
    [SerializeField] UIQuestProgressBar timerPanel;
    [SerializeField] public UIOrderDetailPanel detailPanel;

    static QuestManagerBoard questManager => Player.Current.BoardQuests;

    static List<QuestInfo> questList => questManager.ActiveQuests;

    public static event Action OnAllItemsLoad;

    /// <summary>
    /// Assigned in Awake, so rows and panels call the most recently awakened instance.
    /// </summary>
    public static UIOrdersInterface Instance;

    protected override void Awake() {
        Instance = this;
        base.Awake();
    }

    /// <summary>
    /// A level below appearLevel refuses and shows the required level. A set ReturnTime always
    /// opens. An available ship opens unless DropPendingReward returns true. Anything else shows
    /// the busy text.
    /// </summary>
    protected override bool TryOpen() {
        int level = questManager.appearLevel;
        if(level > Player.Current.level) {
            SoaringText.instance.Init(level);
            return false;
        }
        if(FlyingShip.instance.ReturnTime > 0) {
            return true;
        }
        if(FlyingShip.instance.available)
            return !questManager.DropPendingReward();
        SoaringText.instance.Init(Language.Get("flyingship_busy"));
        return false;
    }

    public override void OnOpen() {
        questManager.OnQuestNew += Refresh;
        questManager.OnQuestReject += Refresh;
        closeButton.onClick.AddListener(() => Close());
        StartCoroutine(Load());
        base.OnOpen();
    }

    int selected = -1;


    public override void OnClose() {
        questManager.OnQuestNew -= Refresh;
        questManager.OnQuestReject -= Refresh;
        closeButton.onClick.RemoveAllListeners();
        timerPanel.SetActive(false);
        detailPanel.SetActive(false);
        orderList.Clear();
        base.OnClose();
    }

    public void Refresh(QuestInfo questInfo) {
        selected = -1;
        // A quest already gone from the list gives -1 here, so Load falls back to selecting a
        // ready order.
        int index = questList.IndexOf(questInfo);
        StartCoroutine(Load(index));
    }

    void LoadAll() {
        isLoading = false;
        OnAllItemsLoad?.Execute();
    }

    IEnumerator Load(int currentIndex = -1) {
        isLoading = true;
        orderList.Clear();
        int i = 0;
        while(i < questList.Count) {
            UIOrderItem item = (UIOrderItem) orderList.getElement(i);
            item.Set(questList.Get(i));
            i++;
            // Waits are spread so all rows take about AnimationTime: with 4 quests and
            // AnimationTime 1, each wait is 0.25 s. An empty list never enters the loop, so there
            // is no division by zero.
            yield return new WaitForSeconds(AnimationTime / questList.Count);
        }
        LoadAll();
        // With no index given, the first ready quest is chosen; a negative result is resolved by
        // SelectOrder through CurrentOrder.
        SelectOrder(currentIndex == -1 ? questList.IndexOf(x=> x.ready) : currentIndex);
    }

    /// <summary>
    /// Returns the first quest that is both ready and off its timer, or 0 when none qualifies, so
    /// the first row is the fallback.
    /// </summary>
    int CurrentOrder() {
        int index = 0;

        foreach(QuestInfo quest in questList) {
            if(quest.ready && quest.time <= 0) {
                index = questList.IndexOf(quest);
                return index;
            }
        }
        return index;
    }

    void SetAnimation(int index) {
        for(int i = 0; i < orderList.count; i++) {
            ((UIOrderItem) orderList[i]).SetAnimation(i == index);
        }
    }


    public void SelectOrder(int index) {
        if(index < 0) {
            index = CurrentOrder();
        }

        if(index == selected && !questList.IsInRange(index)) {
            return;
        }

        var quest = questList.Get(index);

        if(quest == null)
            return;

        selected = index;
        bool noTimer = quest.time <= 0;
        if(noTimer) {
            ShowDetail(quest);
        }
        else {
            ShowTimer(quest, index);
        }

        SetAnimation(index);
    }

    void ShowDetail(QuestInfo currentQuest) {
        timerPanel.SetActive(false);
        detailPanel.SetActive(true);
        detailPanel.Init(currentQuest);
    }

    void ShowTimer(QuestInfo currentQuest, int index) {
        timerPanel.SetActive(true);
        detailPanel.SetActive(false);
        timerPanel.Init(currentQuest, index);
    }
}
