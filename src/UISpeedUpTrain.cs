/*
 * Window that offers to pay gems to speed up the arrival of an EntityExportParts. Open accepts
 * only that entity type. OnOpen starts a once-per-second coroutine that updates the progress
 * slider, the remaining time and the gem price, and fills the reward list. The window closes when
 * the arrival time reaches zero, when the owner is cleared, or after a successful payment through
 * CallVehicle.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Bonuses;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UISpeedUpTrain : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button couseNowButton;
    [SerializeField]
    private Text timeText;

    [SerializeField]
    private Text speedUpPriceText;

    [SerializeField]
    protected GUIList rewardItems;

    [SerializeField]
    private MainSlider slider;

    const string SoaringLocale = "train_back";

    EntityExportParts owner;

    IEnumerator UpdateTimer()
    {
        var waiter = new WaitForSeconds(1);
        // Total cooldown, used to turn the remaining seconds into progress. For example, with 600
        // s total and 150 s left the slider shows 1 - 150/600 = 0.75.
        var len = (float)owner.Cooldown;
        while (owner.SecondsTillArrival > 0)
        {

            int timer = owner.SecondsTillArrival;
            slider.value = 1.0f - timer / len;
            timeText.text = timer.SecToTime();
            // The price depends on NextArriveTime, so it is recomputed on every tick.
            var price = GamePricing.SpeedUpPrice(owner.NextArriveTime);
            speedUpPriceText.text = price.ToString();
            yield return waiter;

            // OnClose sets owner to null, so the loop stops if the window was closed during the
            // wait.
            if (owner == null)
            {
                break;
            }
        }
        Close();
    }

    public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
    {
        // Any other entity type makes Open return false without opening the window.
        owner = _entity as EntityExportParts;
        if (owner == null)
        {
            return false;
        }

        return base.Open(_entity);
    }

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(() => Close());
        couseNowButton.onClick.AddListener(() =>
        {
            // Charges gems at the current speed-up price. Payment calls CallVehicle as its success
            // callback.
            Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(owner.NextArriveTime)),
                StatisticTag.CourseCall, CallVehicle,
                null, owner.ViewGameObject);
        });
    }

    void CallVehicle()
    {
        owner.SpeedUp();
        Close();
    }

    public override void OnOpen()
    {
        if (owner == null)
        {
            return;
        }

        // Stops any timer left from an earlier opening so that only one runs.
        StopAllCoroutines();
        StartCoroutine(UpdateTimer());

        int i = 0;
        rewardItems.Clear();
        List<Item> rewards = owner.GetRewardList();

        // Coin rewards are skipped, and the cell index advances only for items that are shown, so
        // the list has no gaps.
        foreach (Item reward in rewards)
        {
            if (reward.id == Player.Current.Items.Coins.id)
            {
                continue;
            }
            ItemPrefab cell = (ItemPrefab)rewardItems.getElement(i++);
            cell.Init(reward.id, reward.Count.ToString());
        }
        base.OnOpen();
    }

    public override void OnClose()
    {
        base.OnClose();
        StopAllCoroutines();
        owner = null;
    }
}
