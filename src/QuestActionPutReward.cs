/*
 * Tutorial action that puts a quest's reward out for collection and completes once the player has
 * taken it. Begin hooks the claim event, the progress event and, for experience rewards, the
 * count-slider animation event. Each path ends in CompleteTimout, which completes after a delay,
 * and End removes every handler.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Выкладывает награду за квест в меню где игрок вручную должен её забрать.
/// После действия игрока квест продолжается с этого момента.
/// </summary>
public class QuestActionPutReward : TutorialAction
{
    [Tooltip("Если FALSE, то окно квеста автоматически откроется при выполенни всех условий и заставит игрока забрать награду.")]
    public QuestActions.AutoCollectMode CollectMode;

    public const string Name = "Quests/PUT_REWARD";
    public const string Description = "Выкладывает награду за квест в меню где игрок вручную должен её забрать. После действия игрока квест продолжается с этого момента.";

    private QuestActions quest;
    bool gotExp = false;

    protected override void Begin()
    {
        // Only works under a QuestActions root with Orders; otherwise it completes immediately.
        quest = Root as QuestActions;
        if (quest == null || quest.Orders == null)
        {
            Debug.LogWarning("Can be used in quests only!");
            Complete();
            return;
        }

        // With an experience reward, completion waits for the experience count animation.
        gotExp = quest.GetReward().Find(t => t.id == ItemDatabase.instance.expId) != null;

        Player.Current.Quests.PutReward(quest.Orders);

        CBQuestManager.OnQuestClaimed += Waiting;

        if (gotExp)
        {
            UIItemCountSlider.OnAnimationEnd += CheckAnim;
        }

        // Unless auto-collect is off, it tries to finish now; if that fails, it checks again on
        // every progress update of this quest.
        if (CollectMode != QuestActions.AutoCollectMode.Off)
        {
            if (!TryComplete())
                CBQuestManager.OnQuestUpdateProgress += CheckProgress;
        }
    }

    private void CheckProgress(QuestActions _questActions, QuestLogic _questLogic)
    {
        if (_questActions == quest)
        {
            TryComplete();
        }
    }

    /// <summary>
    /// Succeeds only when every objective is complete and the whole reward fits in the inventory.
    /// AutoOpen shows the quest window and continues when that window closes.
    /// </summary>
    private bool TryComplete()
    {
        foreach (var objective in quest.GetObjectives())
        {
            if (!objective.IsComplete)
                return false;
        }

        if (!Player.Current.Items.CanAddItems(quest.GetReward(), ProcessMethod.Reject))
        {
            return false;
        }

        if (CollectMode == QuestActions.AutoCollectMode.AutoOpen)
        {
            GUIManager.Instance.GetWindow<QuestsInterface>().OnThisClosed += OnQuestClosed;
            QuestsInterface.Show(quest.Orders, true);
        }
        else
            OnQuestClosed();

        return true;
    }

    private void OnQuestClosed()
    {
        GUIManager.Instance.GetWindow<QuestsInterface>().OnThisClosed -= OnQuestClosed;
        // If the quest is not complete yet, GetReward is tried, and the delayed completion starts
        // here only when that fails.
        if (quest.Orders.IsComplete || !Player.Current.Quests.GetReward(quest.Orders))
        StartCoroutine(CompleteTimout());
    }

    /// <summary>
    /// Removes every handler, including ones that may never have been added.
    /// </summary>
    protected override void End()
    {
        StopAllCoroutines();
        GUIManager.OnWindowClosed -= GuiManagerOnOnWindowClosed;
        UIItemCountSlider.OnAnimationEnd -= CheckAnim;
        CBQuestManager.OnQuestClaimed -= Waiting;
        CBQuestManager.OnQuestUpdateProgress -= CheckProgress;
    }

    private void Waiting(QuestData _quest, List<Item> _items)
    {
        if (quest.OwnerQuest == _quest)
        {
            StartCoroutine(CompleteTimout());
        }
    }

    /// <summary>
    /// Experience path: waits 5 seconds and completes unless already done. Otherwise it waits 0.1
    /// seconds and completes if no window is open; if one is, it waits for the next window to close
    /// and runs again.
    /// </summary>
    private IEnumerator CompleteTimout()
    {
        if (gotExp)
        {
            yield return new WaitForSeconds(5f);
            gotExp = false;
            if (IsComplete)
                yield break;
            Complete();
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
            if (!GUIManager.Instance.AnyWindowsOpened(true))
            {
                Complete();
            }
            else
            {
                GUIManager.OnWindowClosed += GuiManagerOnOnWindowClosed;
            }
        }
    }

    private void CheckAnim(Item _item)
    {
        // While experience is expected, animations of other items are ignored, and nothing happens
        // while the reward is still pending.
        if(gotExp && _item.id != ItemDatabase.instance.expId)
            return;

        if (Player.Current.Quests.GetRewardsPending().Contains(quest.Orders))
            return;

        UIItemCountSlider.OnAnimationEnd -= CheckAnim;
        gotExp = false;
        // Restarts with gotExp cleared, so the 5 second wait is replaced by the short window
        // check.
        StopAllCoroutines();
        StartCoroutine(CompleteTimout());
    }

    private void GuiManagerOnOnWindowClosed(WindowBase _windowBase)
    {
        GUIManager.OnWindowClosed -= GuiManagerOnOnWindowClosed;
        StartCoroutine(CompleteTimout());
    }
}
