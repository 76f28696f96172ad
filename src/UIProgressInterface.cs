/*
 * General job progress window. Like the delivery window, it tracks the begin, update and finish
 * events of the entity's job queue. It also titles itself with the entity's localized name and
 * recomputes the speed-up price from the current job on every progress update. Speed-up asks the
 * job data to speed up, then calls OnObjectSelect on a follow-up entity.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;

public class UIProgressInterface : Mimenia.SDK.GUI.WindowBase
{
	[SerializeField] private Button speedUpButton;
	[SerializeField] private Text titleText;
	[SerializeField] private Text timeText;
	[SerializeField] private Text priceText;
	[SerializeField] private MainSlider slider;

	ComponentJobQueueData jobData;

	int max = 60;

	public void SetMax(int _max)
	{
		max = _max;
	}

	public void SetProgress(int _seconds)
	{
		timeText.text = Clocks.SecToTime(_seconds);
		slider.value = (max - _seconds) / (float)max;

		if (jobData != null)
			priceText.text = GamePricing.SpeedUpPrice(jobData.GetCurrentJob()) + "";
	}

	public void Subscribe(ComponentJobQueueData _jobData)
	{
		Unsubscribe();

		jobData = _jobData;
		if (jobData == null)
		{
			Debug.Log("Subscribe null jobData");
			Close();
			return;
		}

		jobData.OnProduceUpdate += JobUpdate;
		jobData.OnProduceBegin += JobBegin;
		jobData.OnProduceFinish += JobFinish;

		JobBegin (jobData, jobData.GetCurrentJob ());
	}

	public void Unsubscribe()
	{
		if (jobData == null)
			return;

		jobData.OnProduceUpdate -= JobUpdate;
		jobData.OnProduceBegin -= JobBegin;
		jobData.OnProduceFinish -= JobFinish;

		jobData = null;
	}

	void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		SetProgress(0);
		Close();
	}

	void JobBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		if (_entityJob == null)
			return;

		SetMax(_entityJob.Length);

		JobUpdate(_componentJobQueueData, _entityJob);
	}

	void JobUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		SetProgress(_entityJob.Timer);
	}

	private void SpeedUp()
	{
		// The bank opens only when CanSpeedUp returns false.
		if(!CanSpeedUp())
			UIBank.ShowGem(StatisticTag.RECIPE_SPEEDUP);
	}

	public bool CanSpeedUp()
	{
		// When there is nothing to speed up this returns true, so no bank is shown.
		if (jobData == null || jobData.Entity == null || !jobData.GotJob())
			return true;

		EntityBase entity = jobData.Entity;
		// Looked up before SpeedUp changes the job state.
		EntityBase next = _ComponentJobQueueDataHelper.GetNextByCategory(entity, true);
		
		if (!jobData.SpeedUp())
			return false;

		if (entity is EntityBuilder)
		{
			// A builder whose pack has finalize prices is selected again itself. Otherwise the
			// first other builder that still has a job is selected.
			if ((entity as EntityBuilder).Pack.FinalizePrice != null && (entity as EntityBuilder).Pack.FinalizePrice.Count > 0)
				entity.GetData<ComponentMapObjectData>().OnObjectSelect();
			else
			{
				next = Player.Current.Entities.GetEntities<EntityBuilder>().Find(x => x != entity && x.GetData<ComponentJobQueueData>() != null
				                                                                 && x.GetData<ComponentJobQueueData>().GotJob());
				                        
				if (next != null)
					next.GetData<ComponentMapObjectData>().OnObjectSelect();
			}
		}
		else if (next != null)
			next.GetData<ComponentMapObjectData>().OnObjectSelect();

		return true;
	}

	public override bool Open(EntityBase _entity)
	{
		if (_entity == null)
			return false;

		var jobData = _entity.GetData<ComponentJobQueueData>();
		if (jobData == null)
		{
			Debug.Log("Trying to init UIProgressInterface with null data");
			return false;
		}

		// The local jobData hides the field; Subscribe stores it.
		Subscribe(jobData);
		titleText.text = _entity.EntityData.name.CapitalLocalize();

		return base.Open(_entity);
	}

	public override void OnClose()
	{
		speedUpButton.onClick.RemoveAllListeners();

		Unsubscribe();
	}

	public override void OnOpen()
	{
		speedUpButton.onClick.AddListener(SpeedUp);
	}
}
