/*
 * Shows quest status icons on a desk. Slot i reflects the i-th active quest of a quest-manager
 * component, looked up on the current player by the configured type. The desk refreshes when the
 * manager reports an update and whenever the player's items change. Both subscriptions are made in
 * OnEnable and removed in OnDisable on the same manager instance.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;

public class DeskController : MonoBehaviour
{
	[TypeSerialisedFilter(typeof(QuestManagerBasic))]
	public TypeSerialized ManagerType;

	public Sprite IconActive;
	public Sprite IconReady;
	public Sprite IconComplete;

	public SpriteRenderer[] Icons;

	private QuestManagerBasic QuestManager;

	private void Refresh()
	{
		for (int i = 0; i < Icons.Length; i++)
		{
			QuestInfo quest = QuestManager.ActiveQuests.Get(i);
			// A slot is blank unless quests are not hidden, the quest exists, it is active or
			// complete, and it has tasks. A complete quest beats ready, and ready beats active.
			if (!QuestManager.hideQuests && quest != null && (quest.state == QuestState.Active || quest.state == QuestState.Complete) && quest.tasks.Count > 0)
			{
				if (quest.state == QuestState.Complete) Icons[i].sprite = IconComplete;
				else Icons[i].sprite = quest.ready ? IconReady : IconActive;
			}
			else Icons[i].sprite = null;
		}
	}

	private void OnEnable()
	{
		// The manager is looked up again on each enable, so OnDisable always unsubscribes from the
		// instance that was subscribed.
		QuestManager = (QuestManagerBasic)Player.Current.GetComponent(ManagerType);
		QuestManager.OnUpdate += Refresh;
		QuestManager.Player.Items.ItemsUpdatedEvent += OnItems;
		Refresh();
	}

	private void OnDisable()
	{
		QuestManager.OnUpdate -= Refresh;
		QuestManager.Player.Items.ItemsUpdatedEvent -= OnItems;
	}

	private void OnItems(int _pId, int _pCount, Mimenia.SDK.Plugins.StatisticTag pStatisticTag)
	{
		Refresh();
	}
}
