using Mimenia.SDK.Entities;
using UnityEngine;

// The festival stall on the map. A sale runs as a job of its queue, so the stall is busy until
// the job is done.
[RequireComponent(typeof(ComponentJobQueue), typeof(ComponentMapObject))]
public class Festival : EntityBase
{
	public static Festival Instance;

	private ComponentJobQueueData jobs;

	public GameObject MapObject
	{
		get
		{
			ComponentMapObjectData map = GetData<ComponentMapObjectData>();
			return map != null && map.mapObject != null ? map.mapObject.gameObject : ViewGameObject;
		}
	}

	protected override void Init()
	{
		base.Init();
		Instance = this;
		jobs = GetData<ComponentJobQueueData>();
		// The goods sold are paid for in coins when the sale's wait is over.
		if (jobs != null)
			jobs.OnProduceFinish += (_data, _job) => PayReward();
		// A sale whose wait ended while the game was closed is paid once the save is loaded.
		Mimenia.SDK.Player.OnAfterLoaded += OnLoaded;
	}

	private void OnLoaded(Mimenia.SDK.Player _player, bool _loaded)
	{
		if (_player == Player && !GotJob())
			PayReward();
	}

	private void PayReward()
	{
		if (FestivalManager.Instance != null && FestivalManager.Instance.GotReward())
			FestivalManager.Instance.GetReward();
	}

	public bool GotJob()
	{
		return jobs != null && jobs.GotJob();
	}

	// A job of the given seconds.
	public void StartJob(int _seconds)
	{
		if (jobs != null)
			jobs.AddJob(_seconds);
	}

	public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
	{
		if (Instance == this)
			Instance = null;
		Mimenia.SDK.Player.OnAfterLoaded -= OnLoaded;
		base.Destroy(_isClearing, _removeViewObject);
	}
}
