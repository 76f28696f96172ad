using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

// A pickup spawned by a ClickerArea; a tap collects its drop and returns it to the pool.
public class ClickerObject : ClickerObjectBase, IClickable
{
	private ClickerManager.PrefabGroup group;
	private ClickerManager.ClickerObjectInfo info;
	private ClickerArea area;
	private Bounds bounds;

	public ClickerManager.PrefabGroup Group
	{
		get { return group; }
	}

	public void Init(ClickerManager.PrefabGroup _group, ClickerManager.ClickerObjectInfo _info, ClickerArea _area, Bounds _bounds)
	{
		group = _group;
		info = _info;
		area = _area;
		bounds = _bounds;
		enabled = true;
		gameObject.SetActive(true);
		PlayPuff(transform.position);
	}

	public void OnTap()
	{
		if (!enabled || info == null || Player.Current == null || !Player.Current.IsCurrent())
			return;

		if (info.ItemId >= 0 && info.Count > 0 &&
		    !Player.Current.Items.AddItem(new Item(info.ItemId, info.Count), gameObject, StatisticTag.Bonus, ProcessMethod.Reject, DisplayType.Drop))
			return;

		PlayPuff(transform.position);
		ClickerArea from = area;
		Remove();
		// The area fills again on its own timer as far as the group allows; a used-up group comes back after its appear time.
		from.Activate();
		if (group.AvailableCount <= 0)
			ClickerManager.Instance.StartCoroutine(ClickerManager.Instance.ShowAppearTimer(group));
	}

	public void Remove()
	{
		enabled = false;
		if (area != null)
			area.Deactivate(this);
		area = null;
		SpawnPool pool;
		if (PoolManager.Pools.TryGetValue(ClickerManager.PoolName, out pool))
			pool.Despawn(transform);
		else
			Destroy(gameObject);
	}
}
