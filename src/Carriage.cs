/*
 * Drives one carriage of a Train: its animation, its gold image and an icon showing progress on
 * the request at its Index. While an open request is shown, the carriage listens to the active
 * player's item updates to keep its have/need counter current. Clear drops that listener, and it
 * runs when the carriage moves, loads, shows no icon or is destroyed. A tap either tries to
 * complete the carriage's request or passes through to the train.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Carriage : MonoBehaviour, IEventSystemHandler, IClickable
{
	public int Index;
	public Animator MyAnimatror;
	public GameObject ImageGold;
	public Collider MyCollider;

	public Text Text;
	public SpriteRenderer Icon;

	static private int AnimLoad = Animator.StringToHash("stay_takes");
	static private int AnimLoadedMoney = Animator.StringToHash("stay_money");
	static private int AnimLoadedItem = Animator.StringToHash("stay_product");
	static private int AnimTakeItem = Animator.StringToHash("stay_give");

	static private int AnimIdle = Animator.StringToHash("stay");
	static private int AnimWaitFoLoad = Animator.StringToHash("stay_wait");
	static private int AnimWalk = Animator.StringToHash("go");
	static private int AnimRun = Animator.StringToHash("run");

	public Train Owner;

	public QuestInfo MyTask
	{
		// Null when the owner's requests have no entry at this Index.
		get { return Owner.Owner.Requests.Get(Index); }
	}

	public void Moving()
	{
		Clear();
		// The random start time keeps carriages from animating in lockstep.
		MyAnimatror.CrossFade(Owner.IsSpeedUp ? AnimRun : AnimWalk, 0.25f, 0, Random.value);
	}

	public void Load()
	{
		MyAnimatror.CrossFade(AnimLoad, 0.25f);
		Clear();
	}

	public void TakeReward()
	{
		MyAnimatror.CrossFade(AnimTakeItem, 0.25f);
	}

	public void Idle()
	{
		var gotReward = Owner.Owner.GotRewards;
		RefreshIcon(gotReward);
		// Gold overrides everything; otherwise a carriage with no request stands idle, a finished
		// task shows the product and an open one shows waiting.
		MyAnimatror.CrossFade(gotReward ? AnimLoadedMoney : MyTask == null ? AnimIdle : MyTask.IsComplete ? AnimLoadedItem : AnimWaitFoLoad, 0.1f, 0, Random.value);
		ImageGold.SetActive(gotReward);
	}

	void RefreshIcon(bool _gotReward)
	{
		// The icon shows only for an unfinished request while no reward is waiting.
		if (_gotReward || MyTask == null || MyTask.IsComplete) Clear();
		else GotTask();
	}

	void Clear()
	{
		Player.Active.Items.ItemsUpdatedEvent -= ItemUpdate;
		Icon.transform.parent.gameObject.SetActive(false);
	}

	void GotTask()
	{
		if (MyTask == null || MyTask.IsComplete)
		{
			Clear();
			return;
		}
		Item task = MyTask.tasks[0].Item;
		int count = (int) task.Count;
		int itemSumm = Player.Active.Items.ItemCount(task.id);
		Icon.transform.parent.gameObject.SetActive(true);
		Icon.sprite = task.Data.icon;
		// For example, holding 3 of the 5 items required shows "3/5" in the bad colour, while 5 or
		// more shows the good colour.
		Text.text = itemSumm + "/" + count;
		Text.color = itemSumm >= count ? ItemPrefab.GoodColor : ItemPrefab.BadColor;
		// Removing before adding leaves a single handler however often GotTask runs.
		Player.Active.Items.ItemsUpdatedEvent -= ItemUpdate;
		Player.Active.Items.ItemsUpdatedEvent += ItemUpdate;
	}

	private void ItemUpdate(int pid, int pcount, Mimenia.SDK.Plugins.StatisticTag pStatisticTag)
	{
		// Updates that arrive while a non-current player is active are ignored.
		if (!Player.Active.IsCurrent()) return;
		GotTask();
	}

	void OnDestroy()
	{
		Clear();
	}

	public void OnTap()
	{
		if (!Player.Active.IsCurrent() || !Owner.available) return;
		// A carriage with no open request behaves like a tap on the train itself.
		if (MyTask == null || MyTask.IsComplete)
		{
			Owner.OnTap();
		}
		else
		{
			Owner.Owner.TryCompleteRequest(Index);
		}
	}
}

public class RailwayStation : MonoBehaviour
{
}
