using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boat's cargo, opened from the boat desk: one crate per active boat quest (three rows of
/// three). Tapping an open crate pays its goods and loads it (QuestManagerBoat.complete pays the
/// crate's rewards, and a full load its bonus and sends the boat).
/// </summary>
public class UIBoatInterface : WindowBase
{
    public UIPortOrderItem[] crates = new UIPortOrderItem[9];
    public Text bonusText;
    public Button closeButton;

    private static QuestManagerBoat Boat
    {
        get { return Player.Current.GetComponent<QuestManagerBoat>(); }
    }

    /// <summary>
    /// A tap on the boat desk: below the boat's level its level is hinted, and the port's repair
    /// before the boat's; an unrepaired boat is repaired (the boat manager's own payment flow); a
    /// boat that is away is told; otherwise the cargo opens.
    /// </summary>
    public static void Show()
    {
        QuestManagerBoat boat = Boat;
        if (boat == null)
            return;
        EntityPort port = Player.Current.Entities.GetEntity<EntityPort>();
        if (Player.Current.level < boat.appearLevel)
            SoaringText.instance.Init(boat.appearLevel, 1f);
        else if (port != null && !port.IsRepaired)
            SoaringText.instance.Init(Language.Get("boat_port"));
        else if (!boat.IsRepaired)
            boat.TryRepair();
        else if (!boat.isReady)
            SoaringText.instance.Init(Language.Get("boat_away"));
        else
            Open<UIBoatInterface>();
    }

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(() => Close());
    }

    public override void OnOpen()
    {
        base.OnOpen();
        Refresh();
    }

    private void Refresh()
    {
        QuestManagerBoat boat = Boat;
        if (boat.hideQuests)
        {
            Close();
            return;
        }
        for (int i = 0; i < crates.Length; i++)
        {
            QuestInfo quest = i < boat.ActiveQuests.Count ? boat.ActiveQuests[i] : null;
            bool active = quest != null && quest.tasks.Count > 0;
            crates[i].index = i;
            crates[i].Set(active, active && quest.state == QuestState.Complete, false,
                active ? quest.tasks[0].Data.icon : null, active ? quest.tasks[0].itemCount : 1, Load);
        }
        int bonus = 0;
        foreach (QuestReward reward in boat.Bonus)
            bonus += reward.itemCount;
        bonusText.text = bonus.ToString();
    }

    private void Load(int _index, UIPortOrderItem _crate)
    {
        QuestManagerBoat boat = Boat;
        QuestInfo quest = _index < boat.ActiveQuests.Count ? boat.ActiveQuests[_index] : null;
        if (quest == null || quest.state == QuestState.Complete)
            return;
        Payment.Pay(quest.tasks.ToItems(), StatisticTag.QUEST, () =>
        {
            if (quest.state == QuestState.Complete)
                return;
            boat.complete(quest);
            if (IsOpened)
                Refresh();
        }, null, _crate.gameObject);
    }
}
