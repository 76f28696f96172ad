/*
 * Timer window for the festival job queue that also shows the bonus percent, the added time and
 * the speed-up price. Init subscribes to the finish and update events and draws the current timer.
 * OnClose detaches those events and deactivates the object. Speed-up pays in gems, then replaces
 * the current job with one that lasts the added festival time plus the time that was left.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;

public class UIProgressFestival : Mimenia.SDK.GUI.WindowBase
{
	[SerializeField] private Button speedUpButton;
	[SerializeField] private Button closeButton;
	[SerializeField] private Text speedUpPriceText;
	[SerializeField] private Text bonusText;
	[SerializeField] private Text addedTimeText;
	[SerializeField] private Text timeText;

	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static UIProgressFestival Instance;

	ComponentJobQueueData jobData;

	public void Init(EntityBase entityBase)
	{
		Init(entityBase.GetData<ComponentJobQueueData>());
	}

	public void Init(ComponentJobQueueData _jobData)
	{
		if (_jobData == null)
		{
			Debug.Log("Trying to init UIProgressInterface with null data");
			return;
		}
		
		// A multiplier of 1.5 shows as "+ 50%".
		bonusText.text = "+ " + (CBQuestManager.currentFestivalMultiplier - 1) * 100 + "%";
		addedTimeText.text = "+ " + Clocks.SecToTime(Player.Current.Quests.addedFestivalTime);
		speedUpPriceText.text = Player.Current.Quests.FestivalSpeedUp.ToString();
		
		jobData = _jobData;
		jobData.OnProduceFinish += JobFinish;
		jobData.OnProduceUpdate += OnUpdate;

		OnUpdate(jobData, jobData.GetCurrentJob());
	}

	public void SetProgress(int _seconds)
	{
		timeText.text = Clocks.SecToTime(_seconds);
	}

	void OnUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		if (_entityJob != null)
			SetProgress(_entityJob.Timer);
	}

	void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		Close();
	}

	bool CanSpeedUp()
	{
		var festivalSpeedUp = Player.Current.Quests.FestivalSpeedUp;
		if (Player.Current.Items.RemoveItem(Player.Current.Items.Gems, festivalSpeedUp, Festival.Instance.ViewGameObject, StatisticTag.SPEED_UP_DELIVERY))
		{
			return true;
		}

		return false;
	}

	void SpeedUp()
	{
		if (CanSpeedUp())
		{
			// Read before DoCurrentJob ends the job. With 300 seconds left and 600 added, the new
			// job lasts 900.
			var jobDataTimer = jobData.GetCurrentJob().Timer;
			jobData.DoCurrentJob();
			jobData.AddJob(Player.Current.Quests.addedFestivalTime + jobDataTimer);
		}
		else
		{
			UIBank.ShowGem(StatisticTag.RECIPE);
		}
	}

	public override void OnClose()
	{
		jobData.OnProduceFinish -= JobFinish;
		jobData.OnProduceUpdate -= OnUpdate;
		gameObject.SetActive(false);
	}

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(delegate() { Close(); });
	}

	public override bool Open(EntityBase _entity)
	{
		// Init runs only if the window actually opened.
		if (Open())
		{
			Init(_entity);
			return true;
		}

		return false;
	}

	/// <summary>
	/// The speed-up listener is attached once here, not in OnOpen, so closing the window does not
	/// remove it.
	/// </summary>
	protected override void Awake()
	{
		Instance = this;
		speedUpButton.onClick.AddListener(SpeedUp);
	}
}
