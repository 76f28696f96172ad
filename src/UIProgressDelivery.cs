/*
 * Progress window for a delivery job queue. Open subscribes to the entity's job data, whose begin,
 * update and finish events drive the timer text and the slider, and the window closes itself when
 * the job finishes. The speed-up button tries to pay the delivery speed-up price in gems; on
 * success it finishes the current job, otherwise it shows the gem bank.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;

public class UIProgressDelivery : Mimenia.SDK.GUI.WindowBase
{
	[SerializeField] private Button speedUpButton;
	[SerializeField] private Text timeText;
	[SerializeField] private Text priceText;
	[SerializeField] private ExpSlider slider;

	ComponentJobQueueData jobData;

	/// <summary>
	/// Job length in seconds; the default of 60 applies until a job begins.
	/// </summary>
	int max = 60;

	public void SetMax(int _max)
	{
		max = _max;
	}

	public void SetProgress(int _seconds)
	{
		timeText.text = Clocks.SecToTime(_seconds);
		// Fraction done: with max 60 and 15 seconds left, (60 - 15) / 60 = 0.75.
		slider.value = (max - _seconds) / (float)max;
	}

	public void Subscribe(ComponentJobQueueData _jobData)
	{
		// Detaching first stops the handlers being added twice when this is called again.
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

		JobBegin(jobData, jobData.GetCurrentJob());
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
		if (CanSpeedUp())
		{
			jobData.DoCurrentJob();
			DeliveryStation.Instance.SpeedUp();
		}
		else
		{
			UIBank.ShowGem(StatisticTag.RECIPE_SPEEDUP);
		}
	}

	private bool CanSpeedUp()
	{
		var deliverySpeedUpPrice = Player.Current.Quests.DeliverySpeedUpPrice;
		// Taking the gems is itself the check: success returns true and failure returns false.
		if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, deliverySpeedUpPrice, DeliveryStation.Instance.car.gameObject, StatisticTag.SPEED_UP_DELIVERY))
		{
			return true;
		}

		return false;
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

		// Subscribing before base.Open fills the text and the slider for the current job.
		Subscribe(jobData);

		priceText.text = Player.Current.Quests.DeliverySpeedUpPrice.ToString();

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
