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
		base.Destroy(_isClearing, _removeViewObject);
	}
}
