/*
 * Shows a free-gems reward window. The grant is queued when the window is shown and paid out when
 * it closes, whichever button closes it. OnOpen wires both buttons to Close, and OnClose runs the
 * queued grant and then clears the listeners and the queue.
 */
using System;
using Mimenia.SDK.GUI;
using UnityEngine.UI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;
using Mimenia.SDK;

public class UITapJoy : WindowBase
{
    public Text count;
    public Text title;
    public Button GetRewardButton;
    public Button CloseButton;
    private Action addGems;
    private void AddGems(int balance)
    {
        // Adds balance units of the bank currency as a bonus.
        Player.Current.Items.AddItem(ItemDatabase.instance.bankCurrencyId, balance, this.gameObject, StatisticTag.BONUS, ProcessMethod.One, DisplayType.Normal);
    }

    public void Show(int countGems)
    {
        count.text = countGems.ToString();
        // Each Show appends another grant, and all appended grants run at the next close.
        addGems += () => AddGems(countGems);
        this.Open();
    }
    public override void OnOpen()
    {
        title.text = "Free Gems";
        GetRewardButton.onClick.AddListener(() => this.Close());
        CloseButton.onClick.AddListener(() => this.Close());
        base.OnOpen();
    }
    public override void OnClose()
    {
        addGems.Execute();

        CloseButton.onClick.RemoveAllListeners();
        GetRewardButton.onClick.RemoveAllListeners();
        // Clearing the queue after running it keeps the next Show from paying out again.
        addGems = null;

        base.OnClose();
    }
}
