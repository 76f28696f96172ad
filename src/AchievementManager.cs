/*
 * Counts achievement progress for the current player from quest completions and item gains, and
 * keeps each achievement's level and progress in the player's save. OnEnable subscribes to the
 * static quest event and to the player's item event. Start subscribes to the item event again in
 * case Player or Items were not ready at OnEnable. OnDisable drops both subscriptions, and events
 * for any player other than the current one are ignored.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;

// The player's achievements: counts their progress and keeps it with the player's save.
public class AchievementManager : PlayerStored
{
	public const string NameShort = "ach";
	public const string NameFull = "Achievements";

	// The current player's.
	public static AchievementManager Instance
	{
		get { return Player.Current != null ? Player.Current.Achievements : null; }
	}

	// The achievements window opens from this player level on.
	public int appearLevel = 5;
	/// <summary>
	/// Serialize and Deserialize walk this list, so the save only ever holds entries for the
	/// achievements listed here.
	/// </summary>
	public List<Achievement> Achivements = new List<Achievement>();

	private void OnEnable()
	{
		QuestManagerBasic.OnCompleteQuestType += OnQuestDone;
		if (Player != null && Player.Items != null)
			Player.Items.ItemsUpdatedEvent += OnItems;
	}

	private void Start()
	{
		if (Player != null && Player.Items != null)
		{
			// Removing first keeps the handler from being attached twice when OnEnable already
			// subscribed it.
			Player.Items.ItemsUpdatedEvent -= OnItems;
			Player.Items.ItemsUpdatedEvent += OnItems;
		}
	}

	private void OnDisable()
	{
		QuestManagerBasic.OnCompleteQuestType -= OnQuestDone;
		if (Player != null && Player.Items != null)
			Player.Items.ItemsUpdatedEvent -= OnItems;
	}

	private void OnItems(int _id, int _count, StatisticTag _tag)
	{
		// Only gains count; a zero or negative change, such as items being spent, adds nothing.
		if (_count <= 0 || Player == null || !Player.IsCurrent())
			return;
		foreach (Achievement a in Achivements)
			if (!a.CountsQuests && a.ItemId == _id)
				a.progress += _count;
	}

	private void OnQuestDone(QuestType _type)
	{
		if (Player == null || !Player.IsCurrent())
			return;
		foreach (Achievement a in Achivements)
			if (a.CountsQuests && a.QuestKind == _type)
				a.progress += 1;
	}

	public override JsonObject Serialize()
	{
		JsonObject data = new JsonObject();
		// Entries are keyed by achievement name, so two achievements with the same name share one
		// saved entry and the later one overwrites it.
		foreach (Achievement a in Achivements)
			data[a.name] = new JsonObject { { "l", a.level }, { "p", a.progress } };
		return data;
	}

	public override void Deserialize(JsonObject _data)
	{
		foreach (Achievement a in Achivements)
		{
			// Each achievement looks up its own entry by name; keys in _data that match no
			// achievement are ignored.
			JsonObject saved = JSONHelper.Get<JsonObject>(_data, a.name);
			a.level = JSONHelper.Get(saved, "l", 0);
			a.progress = JSONHelper.Get(saved, "p", 0f);
		}
	}
}
