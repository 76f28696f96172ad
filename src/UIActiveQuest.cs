/*
 * Keeps the on-screen list of the current player's active quests and marks the new ones. Opening a
 * window hides the list, and closing the last one shows it again. Quest begin, pending, stage and
 * complete events rebuild it through Reset. _newtList collects quests to be marked as new;
 * RemoveFromNew and a reload of the current player drop entries. Handlers are added in Awake and
 * removed in OnDestroy in matching pairs.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;

public class UIActiveQuest : MonoBehaviour
{
	public static UIActiveQuest instance;
	[SerializeField] GUIList questGuiList;

	private List<QuestData> _newtList = new List<QuestData>();

	void Awake()
	{
		instance = this;
		Mimenia.SDK.Player.OnAfterLoaded += Player_OnAfterLoaded;
		Mimenia.SDK.Player.OnActiveChanged += PlayerOnOnActiveChanged;
		GUIManager.OnWindowOpened += GUIManager_OnWindowOpened;
		GUIManager.OnWindowClosed += GUIManager_OnWindowClosed;
		CBQuestManager.OnQuestPending += CBQuestManager_OnQuestPending;
		CBQuestManager.OnQuestBegin += CbQuestManagerOnOnQuestBegin;
		CBQuestManager.OnQuestComplete += CBQuestManager_OnQuestComplete;
		CBQuestManager.OnQuestStage += CBQuestManager_OnQuestStage;
	}

	void OnDestroy()
	{
		Mimenia.SDK.Player.OnAfterLoaded -= Player_OnAfterLoaded;
		Mimenia.SDK.Player.OnActiveChanged -= PlayerOnOnActiveChanged;
		GUIManager.OnWindowOpened -= GUIManager_OnWindowOpened;
		GUIManager.OnWindowClosed -= GUIManager_OnWindowClosed;
		CBQuestManager.OnQuestPending -= CBQuestManager_OnQuestPending;
		CBQuestManager.OnQuestBegin -= CbQuestManagerOnOnQuestBegin;
		CBQuestManager.OnQuestComplete -= CBQuestManager_OnQuestComplete;
		CBQuestManager.OnQuestStage -= CBQuestManager_OnQuestStage;
	}

	/// <summary>
	/// The list shows only when no window is open or queued, the closed window lacks the flag, and
	/// the active player is current; every button's animation is then switched off.
	/// </summary>
	void GUIManager_OnWindowClosed(WindowBase obj = null)
	{
		if(GUIManager.Instance.AnyWindowsOpened() || GUIManager.Instance.AnyInQueue())
		{
			return;
		}
		// The NoCloseallOnOpen flag marks windows that leave the list alone on both open and close.
		if(obj != null && ((int)obj.Settings & (int)WindowSettings.NoCloseallOnOpen) > 0) return;
		if(Mimenia.SDK.Player.Active.IsCurrent())
		{
			questGuiList.gameObject.SetActive(true);
			foreach (UiActiveQuestButton button in questGuiList.entries)
			{
				button.isPlayAnim = false;
			}
		}
	}

	void GUIManager_OnWindowOpened(WindowBase obj = null)
	{
		// Without a window (another player became active) the list is hidden as well.
		if (obj == null || ((int)obj.Settings & (int)WindowSettings.NoCloseallOnOpen) <= 0) questGuiList.gameObject.SetActive(false);
	}

	/// <summary>
	/// Switching to another player routes through the window-opened handler with no window, which
	/// hides the list.
	/// </summary>
	void PlayerOnOnActiveChanged(Mimenia.SDK.Player player)
	{
		if (player.IsCurrent())
		{
			GUIManager_OnWindowClosed();
		}
		else
		{
			GUIManager_OnWindowOpened();
		}
	}

    void Player_OnAfterLoaded(Mimenia.SDK.Player player, bool isFirstLoad)
    {
		// A load of the current player forgets every new mark and rebuilds; a load of another
		// player only hides the list.
		if(player.IsCurrent())
		{
			_newtList.Clear();
			this.Reset();
		}
		else
		{
			questGuiList.gameObject.SetActive(false);
		}
    }

    void CBQuestManager_OnQuestStage(QuestActionsOrder questActionsOrder, QuestActions actions)
	{
		Reset();
	}

	void CBQuestManager_OnQuestComplete(QuestActionsOrder questActionsOrder)
	{
		if (questActionsOrder != null)
		{
			// When a shown button already holds the completed order, the list is rebuilt through
			// ResetList; a null order, or one not on screen, goes to Reset directly.
			foreach (UiActiveQuestButton button in questGuiList.entries)
			{
				if (button != null && button.QuestActionsOrder != null && button.QuestActionsOrder.Equals(questActionsOrder))
				{
					ResetList();
					return;
				}
			}
		}
		Reset(questActionsOrder);
	}

	void CBQuestManager_OnQuestPending(QuestData obj)
	{
		_newtList.AddOnce(obj);
		Reset(obj.Order);
	}

	void CbQuestManagerOnOnQuestBegin(QuestActionsOrder questActionsOrder)
	{
		// Begin events in the first 5 seconds after a level loads add no new mark and cause no
		// rebuild.
		if (Time.timeSinceLevelLoad < 5f)
		{
			return;
		}
		_newtList.AddOnce(questActionsOrder.OwnerQuest);
		Reset();
	}

	/// <summary>
	/// Skips the whole rebuild while any button is playing its animation, so the list stays
	/// unchanged until a later event. Otherwise it gathers current orders from every quest list and
	/// fills pooled buttons in order.
	/// </summary>
	private void Reset(QuestActionsOrder current = null)
	{
		foreach (UiActiveQuestButton button in questGuiList.entries)
		{
			if (button.isPlayAnim)
			{
				return;
			}
		}

		questGuiList.Clear();
		var actives = new List<QuestActionsOrder>();
		foreach (var questList in Mimenia.SDK.Player.Current.Quests.AllQuests)
		{ actives.AddRange(questList.GetCurrents()); }
		var i = 0;
		foreach (var active in actives)
		{
			// не показываем квесты без видимых целей на основной информер
			if (active.Active == null || !active.Active.IsConditionalStage) continue;

			bool isNew = false;
			if (_newtList != null)
			{
				isNew = _newtList.Contains(active.OwnerQuest);
			}
			((UiActiveQuestButton)questGuiList.getElement(i++)).Init(active, isNew);
		}
	}

	/// <summary>
	/// Relies on Awake having set instance.
	/// </summary>
	public static void ResetList()
	{
		instance.Reset();
	}

	public void RemoveFromNew(QuestData order)
	{
		_newtList.Remove(order);
	}
}
