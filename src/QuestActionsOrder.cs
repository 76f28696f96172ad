using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// A running quest: a copy of its quest's Order prefab that plays the QuestActions found on it
/// one after another. OnStartEvent reports each stage as it starts, OnStopEvent the end of the
/// last one. IsComplete is set once the reward has been claimed.
/// </summary>
public class QuestActionsOrder : MonoBehaviour
{
	public event Action<QuestActions> OnStartEvent;
	public event Action OnStopEvent;

	[SerializeField]
	private QuestData ownerQuest;

	private QuestActions[] acts;
	private int index = -1;
	private JsonObject savedStage;
	private bool stopping;

	public QuestData OwnerQuest
	{
		get { return ownerQuest; }
		set { ownerQuest = value; }
	}

	public bool IsComplete { get; set; }

	public IEnumerable<QuestActions> Acts
	{
		get { return AllActs; }
	}

	// The stage playing now; after the last one ended, that last one.
	public QuestActions Active
	{
		get { return index >= 0 && index < AllActs.Length ? AllActs[index] : null; }
	}

	private QuestActions[] AllActs
	{
		get
		{
			if (acts == null)
				acts = GetComponentsInChildren<QuestActions>(true);
			return acts;
		}
	}

	public void Begin()
	{
		StartAct(Mathf.Max(0, index));
	}

	private void StartAct(int _index)
	{
		if (_index >= AllActs.Length)
		{
			Finish();
			return;
		}
		index = _index;
		QuestActions act = AllActs[index];
		act.Deserialize(savedStage);
		savedStage = null;
		act.OnStopEvent += OnActStopped;
		if (OnStartEvent != null)
			OnStartEvent(act);
		act.Begin();
	}

	private void OnActStopped(ITutorialStageController _act)
	{
		_act.OnStopEvent -= OnActStopped;
		if (stopping)
			return;
		if (index + 1 < AllActs.Length)
			StartAct(index + 1);
		else
			Finish();
	}

	private void Finish()
	{
		foreach (QuestActions act in AllActs)
			foreach (QuestLogic logic in act.AllObjectives)
				logic.QuestEnd();
		if (OnStopEvent != null)
			OnStopEvent();
	}

	// Ends the quest without finishing it, as when the quest lists stop or reload.
	public void Destroy()
	{
		stopping = true;
		QuestActions act = Active;
		if (act != null)
			act.Stop();
		UnityEngine.Object.Destroy(gameObject);
	}

	public JsonObject Serialize()
	{
		JsonObject data = new JsonObject { { "a", Mathf.Max(0, index) } };
		if (Active != null)
			data["d"] = Active.Serialize();
		return data;
	}

	// Before Begin only; null starts the quest fresh.
	public void Deserialize(JsonObject _data)
	{
		if (_data == null)
			return;
		index = Mathf.Clamp(JSONHelper.Get(_data, "a", 0), 0, Mathf.Max(0, AllActs.Length - 1));
		savedStage = JSONHelper.Get<JsonObject>(_data, "d");
	}
}
