/*
 * Shows a regenerating order's remaining time, fill fraction and gem speed-up price, refreshed
 * once a second. Init stores the quest and the board regeneration time, draws at once, then
 * restarts the update coroutine, which stops once the remaining time reaches zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Items;

public class UIQuestProgressBar : MonoBehaviour {
    [SerializeField] private Text timeText;
    [SerializeField] private Text priceText;
    [SerializeField] private MainSlider slider;
    [SerializeField] private Button speedUpButton;

    QuestInfo questInfo;
    float max;
    long delta;

    int myIndex = -1;

    public void Init(QuestInfo questInfo, int index) {
        this.questInfo = questInfo;
        max = Mimenia.SDK.Player.Current.BoardQuests.GetTastRegenTime;
        myIndex = index;
        SetProgress(questInfo.time);
        speedUpButton.onClick.RemoveAllListeners();
        speedUpButton.onClick.AddListener(SpeedUp);
        StopCoroutine(UpdateProgress());
        StartCoroutine(UpdateProgress());
    }

    void SpeedUp() {
        Payment.Pay(new Item(Mimenia.SDK.Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(QuestType.complete_arbitrary_order_quest, questInfo.time)), Mimenia.SDK.Plugins.StatisticTag.CurrencySpend_PaymentyForSpeedUp, () => {
            // `myIndex` tells the board manager which slot to speed up.
            Mimenia.SDK.Player.Current.BoardQuests.SpeedUpQuest(questInfo, myIndex);
        }, targetObject: FlyingShip.instance.gameObject);
    }

    void SetProgress(long _seconds) {
        delta = _seconds - Clocks.time;
        timeText.text = Clocks.SecToTime(delta);
        // The fill grows as time runs out: with max 600 and 150 s left, the value is 450/600 =
        // 0.75.
        slider.value = (max - delta) / max;
        if(questInfo != null) {
            priceText.text = GamePricing.SpeedUpPrice(QuestType.complete_arbitrary_order_quest, questInfo.time).ToString();
        }
    }

    IEnumerator UpdateProgress() {
        // Because Init calls SetProgress first, a quest already due never enters the loop.
        while(delta > 0) {
            yield return new WaitForSeconds(1f);
            SetProgress(questInfo.time);
        }
    }

    public void SetActive(bool v) {
        gameObject.SetActive(v);
    }
}
