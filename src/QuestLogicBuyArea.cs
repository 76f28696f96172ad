/*
 * Quest objective to unlock one map area, stored as an index into AreaManager through the Target
 * property. In Auto mode SelectArea picks the cheapest locked area below the player's level on a
 * fresh start, and a quest left with no area is abandoned. Completion comes from the global
 * area-unlocked event, or at start if the area is already unlocked. The bonus reward scales with
 * the area's price.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

public class QuestLogicBuyArea : QuestLogic
{
	public enum SelectionKind
	{
		[Tooltip("Выбор зоны покупки вручную")]
		Manual,
		[Tooltip("Выбирает самую дешевую ещё не купленную зону")]
		Auto
	}

	public const string Name = "Quests/BuyArea";

	public const string Description = "Купить определённую территорию";

	public SelectionKind Kind;

	public int AreaIndex = -1;

	public ItemFloat[] RewardPerCoin = new ItemFloat[0];

	private Area Target
	{
		get
		{
			return AreaManager.instance[AreaIndex];
		}
		set
		{
			// A null area is stored as index -1.
			AreaIndex = value != null ? value.Index : -1;
		}
	}

	public override Item[] GetBonusReward()
	{
		if (RewardPerCoin.Length == 0 || Target == null)
		{
			return null;
		}
		// RewardPerCoin is converted against the area's BasicPrice, so the reward grows with the
		// area's cost.
		return ItemHelper.Convert(RewardPerCoin, Target.BasicPrice);
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		SelectArea();
		Area.OnGlobalUnlocked += CheckUnlocked;
	}

	public override void InitObjectives(bool _forced = false)
	{
		// A forced call reselects even when an area is already set; SelectArea still does nothing
		// for Manual or loaded quests.
		if (Target == null || _forced)
		{
			SelectArea();
		}
	}

	private void SelectArea()
	{
		// Manual quests keep their configured index, and loaded Auto quests keep the index
		// restored by Deserialize.
		if (Kind != SelectionKind.Auto || IsLoaded)
		{
			return;
		}
		Area area = null;
		int lowestPrice = int.MaxValue;
		foreach (Area candidate in AreaManager.instance.Areas)
		{
			// The comparisons are strict: among equal prices the first area met is kept, and an
			// area at exactly the player's level is skipped. If none qualify, Target becomes null
			// and ShouldAbandon returns true.
			if (!candidate.Unlocked && candidate.Level < Player.Current.level && candidate.BasicPrice < lowestPrice)
			{
				lowestPrice = candidate.BasicPrice;
				area = candidate;
			}
		}
		Target = area;
	}

	public override bool ShouldAbandon()
	{
		return Target == null;
	}

	protected override void OnStart()
	{
		if (CheckComplete())
		{
			Complete();
		}
	}

	protected override void OnEnd()
	{
		Area.OnGlobalUnlocked -= CheckUnlocked;
	}

	private void CheckUnlocked(Area _area, bool _unlocked)
	{
		// Events for other players, other areas or a relock are ignored.
		if (Player.Active.IsCurrent() && _area.Index == AreaIndex && _unlocked)
		{
			onProgressUpdate.Execute();
			Complete();
		}
	}

	private bool CheckComplete()
	{
		return AreaManager.GetUnlocked(AreaIndex);
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestBuyArea") + ": " + (Target != null ? Target.name.CapitalLocalize() : "???"), Language.Get("QuestBuyArea_hint"), Icons.area.GetSprite(), CheckComplete());
	}

	public override void Show()
	{
		if (Target != null)
		{
			ShowObject(Target.gameObject);
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		// A Manual index comes from configuration, so only the Auto choice is saved.
		if (Kind == SelectionKind.Manual)
		{
			return jsonObject;
		}
		jsonObject["i"] = AreaIndex;
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		if (Kind == SelectionKind.Auto)
		{
			AreaIndex = JSONHelper.Get(_data, "i", -1);
		}
	}
}
