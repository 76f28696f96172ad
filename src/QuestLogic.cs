using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// A quest objective, one stage of its QuestActions. Every objective of the actions follows its
/// progress from the quest's start (OnQuestBegin); the stage itself runs when the actions reach
/// it (OnStart .. OnEnd) and passes at once if the objective was met before.
/// </summary>
public abstract class QuestLogic : TutorialAction
{
	public static event Action<QuestLogic> OnGlobalProgressUpdate;

	protected Action onProgressUpdate;

	private QuestActions owner;
	private bool done;
	private bool ended = true;

	protected QuestLogic()
	{
		onProgressUpdate = RaiseProgressUpdate;
	}

	public QuestActions OwnerActions
	{
		get
		{
			if (owner != null)
				return owner;
			QuestActions root = Root as QuestActions;
			return root != null ? root : GetComponentInParent<QuestActions>();
		}
	}

	// The objective's numbers came from a save rather than from OnGenerate.
	public bool IsLoaded { get; internal set; }

	// Met, whether or not the actions reached this stage yet.
	public bool IsDone
	{
		get { return done || IsComplete; }
	}

	private void RaiseProgressUpdate()
	{
		if (OnGlobalProgressUpdate != null)
			OnGlobalProgressUpdate(this);
	}

	// Marks the objective met; the stage passes now if it runs, or as soon as it is reached.
	protected new void Complete()
	{
		if (done)
			return;
		done = true;
		base.Complete();
		if (onProgressUpdate != null)
			onProgressUpdate();
	}

	// ---- driven by QuestActions ----

	internal void QuestBegin(QuestActions _owner)
	{
		owner = _owner;
		ended = false;
		if (!IsLoaded)
			OnGenerate();
		OnQuestBegin();
	}

	// A stage the actions never reached still lets go of what OnQuestBegin took.
	internal void OwnerEnd()
	{
		if (!ended)
		{
			ended = true;
			OnEnd();
		}
		OnOwnerEnd();
	}

	internal void QuestEnd()
	{
		OnQuestEnd();
	}

	internal void Load(bool _done, JsonObject _data)
	{
		done = _done;
		if (_data == null)
			return;
		IsLoaded = true;
		Deserialize(_data);
	}

	protected sealed override void Begin()
	{
		if (done)
		{
			base.Complete();
			return;
		}
		OnStart();
	}

	protected sealed override void End()
	{
		ended = true;
		OnEnd();
	}

	// ---- hooks ----

	protected virtual void OnGenerate()
	{
	}

	protected virtual void OnQuestBegin()
	{
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnEnd()
	{
	}

	protected virtual void OnOwnerEnd()
	{
	}

	protected virtual void OnQuestEnd()
	{
	}

	// Called on the quest's prefab before it starts, to choose its targets.
	public virtual void InitObjectives(bool _forced = false)
	{
	}

	// True when the objective cannot be met in this town, so the quest is skipped.
	public virtual bool ShouldAbandon()
	{
		return false;
	}

	public virtual QuestActions.Objective GetObjectivesInfo()
	{
		return null;
	}

	// Points the player at where the objective is done.
	public virtual void Show()
	{
	}

	public virtual Item[] GetBonusReward()
	{
		return null;
	}

	public virtual JsonObject Serialize()
	{
		return new JsonObject();
	}

	public virtual void Deserialize(JsonObject _data)
	{
	}

	// ---- helpers ----

	// Where the item comes from: its producer, else its own description.
	protected string GetItemHint(ItemData _item)
	{
		if (_item == null)
			return string.Empty;
		EntityData producer = EntityDatabase.instance != null ? EntityDatabase.instance.GetProducer(_item.id) : null;
		return producer != null ? Language.Get("hint_produced_in", Language.Get(producer.name)) : Language.Get(_item.name + "_info");
	}

	protected void ShowObject(GameObject _object)
	{
		if (_object != null && GameCamera.instance != null)
			GameCamera.instance.ShowObject(_object.transform, null, true);
	}

	protected void ShowObject(EntityBase _entity)
	{
		ShowObject(_entity, true);
	}

	// _zoomIn brings the camera close enough to pick the entity out.
	protected void ShowObject(EntityBase _entity, bool _zoomIn)
	{
		if (_entity == null || GameCamera.instance == null)
			return;
		Transform view = _entity.ViewObjectTransform;
		if (view != null)
			GameCamera.instance.ShowObject(view, null, _zoomIn);
		else
			GameCamera.instance.Show(_entity.ViewObjectWorldPosition);
	}

	// Shows the one nearest to the camera.
	protected void ShowObject(List<EntityBase> _entities, bool _zoomIn)
	{
		if (_entities == null || _entities.Count == 0 || GameCamera.instance == null)
			return;
		ShowObject(GameCamera.instance.FindNearest(_entities), _zoomIn);
	}
}
