/*
 * Mirrors the player's active board quests onto a fixed row of list slots. Enable hooks the
 * quest-added and item-updated events and redraws at once, and Disable unhooks them, also on
 * destroy. Each redraw shows one slot per active quest in order, hides the rest and ticks the
 * ready ones; quests beyond the slot count are not shown.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

public class PortBoard : MonoBehaviour
{
    public PortBoardList[] lists = new PortBoardList[9];
    private QuestManagerBoard _manager;

    private void OnDestroy()
    {
        Disable();
    }

    public void Disable()
    {
        // Nothing has been hooked before the first Enable.
        if (_manager == null)
        {
            return;
        }

        _manager.OnQuestNew -= ManagerOnOnQuestNew;
        _manager.Player.Items.ItemUpdatedEventEnd -= OnItemUpdate;
    }

    public void Enable(Player player)
    {
        // Unhooks first so re-enabling on every view enable doesn't subscribe twice.
        Disable();

        _manager = player.BoardQuests;
        _manager.OnQuestNew += ManagerOnOnQuestNew;

        player.Items.ItemUpdatedEventEnd += OnItemUpdate;
        Init();
    }

    /// <summary>
    /// Any item change can alter quest readiness, so the whole board is redrawn.
    /// </summary>
    private void OnItemUpdate(int pId, int pCount, GameObject _object, DisplayType _type, bool _isFirstTime)
    {
        Init();
    }

    private void Init()
    {
        List<QuestInfo> active = _manager.ActiveQuests;
        int activeCount = active.Count;

        for (int i = 0; i < lists.Length; i++)
        {
            lists[i].Active = i < activeCount;

            if (i < activeCount)
            {
                lists[i].Avaliable(active[i].ready);
            }
        }
    }

    private void ManagerOnOnQuestNew(QuestInfo questInfo)
    {
        Init();
    }
}
