/*
 * Base for tutorial steps that guide the player through a job on the target entities: tap an
 * entity, select the Item recipe, then wait until the subclass reports every remaining job as
 * done. OnBegin copies the targets, filters out entities with no job queue or with the job already
 * done, hooks the subclass event, and builds a fixed stage sequence. That sequence ends in a fail
 * branch which refilters and loops back. While the wait stage is current, per-frame updates and
 * recipe drag ends test CheckFailed and CheckConditions, and Fail jumps into the fail branch.
 * JobCollect waits for drops to be claimed; JobStart waits for production to begin and can grant
 * missing ingredients.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public abstract class TutorialPrefabJobAction : TutorialPrefab
{
    public ItemData Item;

    [Tooltip("Когда требуется нажать на объект.")]
    public StringLocale TextTap;

    [Tooltip("Когда требуется выполнить действие (сбор, покупка и т.д.)")]
    public StringLocale TextAction;

    [Tooltip("Когда игрок сделал что-то не то (не засадил все грядки, не поставил производство и т.д.)")]
    public StringLocale TextFail;

    [Header("Misc")]
    public bool UnblockOpenPart;
    public bool DoNotCloseWindow;

    [Tooltip("Если истина, то достаточно выполнить действие для любой из сущностей для засчитывания шага.")]
    public bool OneIsEnough = true;

    /// <summary>
    /// Job queues of the targets still to finish, rebuilt by FilterTargets and tested by
    /// CheckConditions.
    /// </summary>
    List<ComponentJobQueueData> jobs;

    /// <summary>
    /// The only stage during which failure is checked.
    /// </summary>
    TutorialStage waitStage;
    /// <summary>
    /// First stage of the fail branch, the clear-target stage.
    /// </summary>
    TutorialStage failStage;

    /// <summary>
    /// Untouched copy of the original targets. FilterTargets starts from it each time, and
    /// RestoreTargets puts it back in OnEnd.
    /// </summary>
    List<EntityBase> inTargets;

    /// <summary>
    /// Chooses where the fail branch loops back: to the tap arrow if true, to recipe selection if
    /// false.
    /// </summary>
    bool isEpicFail;

    /// <summary>
    /// True when the player has left the expected flow.
    /// </summary>
    protected abstract bool CheckFailed();
    /// <summary>
    /// True when a job needs no further action from the player.
    /// </summary>
    protected abstract bool CheckComplete(ComponentJobQueueData _job);

    /// <summary>
    /// Implementations must call _callThis whenever a relevant job event happens.
    /// </summary>
    protected abstract void Subscribe(Action _callThis);
    protected abstract void Unsubscribe();

    protected sealed override void OnBegin()
    {
        // Copied because FilterTargets rewrites Owner.Targets in place.
        inTargets = new List<EntityBase>(Owner.Targets);
		
        EnableUpdate();
        // Runs before Subscribe because JobStart reads the filtered Owner.Targets[0] there.
        FilterTargets();

        Subscribe(CheckConditionsNR);

        // With UnblockOpenPart, the camera is fully unlocked for the tap part. The later Disallow
        // stage locks it again before the action dialog.
        if(UnblockOpenPart)
        {
			this.AddStage<TutorialActionExecute>().Action = ()=>
            {
				GameCamera.Allow(this, GameCamera.Restrictions.Everything);
				};
        }
        AddDialog(TextTap, !UnblockOpenPart,
                  UITutorialInterface.TutorialPosition.TopLeft, UnblockOpenPart);

        this.AddStage<TutorialActionCameraMove>();

		// Arrow to the first entity; the fail branch returns here after an epic fail, restarting
		// from the tap.
		var repeatStage = this.AddStage<TutorialActionArrow>().Set(TutorialActionArrow.Mode.FirstEntity, Vector2.up);
		
        this.AddStage<TutorialStageClickEntity>().HighPriority = false;

		if(UnblockOpenPart)
		{
			this.AddStage<TutorialActionExecute>().Action = ()=>
            {
				GameCamera.Disallow(this);
				};
		}

        AddDialog(TextAction,
                  true, UITutorialInterface.TutorialPosition.TopRight);

        this.AddStage<TutorialActionSelectReceipe>().Data = Item;

		// The stage LastStage returns right after the recipe stage was added. The fail branch
		// returns here after a non-epic fail.
		var repeatStageLater = LastStage();

        this.AddStage<TutorialActionArrow>().ArrowMode = TutorialActionArrow.Mode.UI2Entity;

        // First of two pauses; only while it is current do OnReciepeDragEnd and StageUpdate act.
        waitStage = this.AddStage<TutorialActionPause>();

        this.AddStage<TutorialActionPause>();

        var clearStage = this.AddStage<TutorialActionClearTarget>();
        clearStage.ClearUIs = true;
        clearStage.ClearEntities = true;

        failStage = clearStage;

        this.AddStage<TutorialActionArrow>().ArrowMode = TutorialActionArrow.Mode.Hide;

        if(!DoNotCloseWindow)
        {
            this.AddStage<TutorialActionUIClose>();

            AddDialog(TextFail, true,
                      UITutorialInterface.TutorialPosition.TopLeft);
        }
        else
        {
            AddDialog(TextFail, false,
                      UITutorialInterface.TutorialPosition.TopRight, true);
        }

        // Last stage of the fail branch: it rebuilds the targets and jobs, then jumps back.
        this.AddStage<TutorialActionExecute>().Action = () =>
            {
                FilterTargets();
                StateChange(isEpicFail ? repeatStage : repeatStageLater);
            };

        // During the wait stage, camera input is limited to the original targets.
        GameCamera.Allow(waitStage, GameCamera.Restrictions.None, inTargets);

        UIEventManager.onReciepeDragEnd += OnReciepeDragEnd;
    }

    void OnReciepeDragEnd(int receipeId)
    {
        if(currentStage != waitStage || IsComplete)
        {
            return;
        }

        // The drag ended but some job is still not done. Fail is epic when CheckFailed is false,
        // which for both subclasses means a feed window is still open, so every window gets
        // closed.
        if(!CheckConditions())
        {
            Fail(!CheckFailed());
        }
    }

    void Fail(bool _isEpic)
    {
        // Counted before refiltering. With OneIsEnough and 3 targets, if one job has finished,
        // filtering leaves 2, so 3 > 2 and the step completes instead of failing.
        var count = Owner.Targets.Count;
        FilterTargets();

        if(OneIsEnough && count > Owner.Targets.Count)
        {
            Complete();
            return;
        }

        // Epic if the caller said so or if the player has left the flow now.
        isEpicFail = _isEpic || CheckFailed();

        if(_isEpic)
        {
            GUIManager.Instance.CloseAllWindows();
        }

        StateChange(failStage);
    }

    /// <summary>
    /// Runs every frame, enabled in OnBegin. While waiting, once CheckFailed is true (for both
    /// subclasses: no feed window open), the step fails as epic.
    /// </summary>
    protected sealed override void StageUpdate()
    {
        if(currentStage != waitStage || IsComplete)
        {
            return;
        }

		if(!CheckFailed())
		{
			return;
		}
		
        Fail(true);
    }

    protected sealed override void OnEnd()
    {
        UIEventManager.onReciepeDragEnd -= OnReciepeDragEnd;
        GameCamera.Disallow(waitStage);

        UITutorialInterface.Hide();
        FloatingGUI.Hide(Root);

        RestoreTargets();
        inTargets = null;
        Unsubscribe();
        jobs = null;
    }

    /// <summary>
    /// Resets Owner.Targets to the original list, then removes targets without a job queue or with
    /// the job done. The backward loop keeps RemoveAt(i) aligned with inTargets, because removing
    /// later entries never shifts lower indexes. jobs ends up in reverse order.
    /// </summary>
    void FilterTargets()
    {
        jobs = new List<ComponentJobQueueData>(inTargets.Count);

        Owner.Targets.Clear();
        Owner.Targets.AddRange(inTargets);

        for(var i = inTargets.Count-1; i >= 0; --i)
        {
            var job = inTargets[i].GetData<ComponentJobQueueData>();
            if(job == null || CheckComplete(job))
            {
                Owner.Targets.RemoveAt(i);
            }
            else
            {
                jobs.Add(job);
            }
        }
    }

    void RestoreTargets()
    {
        Owner.Targets.Clear();
        Owner.Targets.AddRange(inTargets);
    }

    /// <summary>
    /// Drops the result so the check fits the Action callback.
    /// </summary>
    void CheckConditionsNR()
    {
        CheckConditions();
    }

    /// <summary>
    /// True when every job in jobs is done, and then the step completes. An empty jobs list counts
    /// as done. All windows are closed first unless DoNotCloseWindow is set.
    /// </summary>
    bool CheckConditions()
    {
        var needCheck = false;
        for(var i = jobs.Count-1; i >= 0; --i)
        {
            if(!CheckComplete(jobs[i]))
            {
                needCheck = true;
                break;
            }
        }

        if(!needCheck)
        {
            if(!DoNotCloseWindow)
            {
                GUIManager.Instance.CloseAllWindows();
            }

            Complete();
        }

        return !needCheck;
    }
}

public class TutorialPrefabJobCollect : TutorialPrefabJobAction
{
    public const string Name = "Entities/JobCollectDrop";

    Action checkEvent;

    protected override void Subscribe(Action _callThis)
    {
        // Runs before OnBegin builds its stages, so the recipe stage added later receives null as
        // its Data.
        Item = null;

        checkEvent = _callThis;
        ComponentJobQueueData.OnGlobalDropsClaimed += Callback;
    }

    protected override void Unsubscribe()
    {
        ComponentJobQueueData.OnGlobalDropsClaimed -= Callback;
    }

    void Callback(ComponentJobQueueData _componentJobQueueData)
    {
        checkEvent();
    }

    /// <summary>
    /// A collect job is done once no drop is left.
    /// </summary>
    protected override bool CheckComplete(ComponentJobQueueData _job)
    {
        return !_job.GotDrop();
    }

    /// <summary>
    /// True whenever no UIFeedBase window is open.
    /// </summary>
    protected override bool CheckFailed()
    {
        if(GUIManager.IsWindowOpened<UIFeedBase>())
        {
            return false;
        }

        return true;
    }
}

public class TutorialPrefabJobStart : TutorialPrefabJobAction
{
    public const string Name = "Entities/JobStart";

    Action checkEvent;

    public bool AddLacking;

    protected override void Subscribe(Action _callThis)
    {
        // Uses the first filtered target's recipe for Item and grants any missing components,
        // tagged as tutorial items.
        if(AddLacking && Owner.Targets.Count > 0)
        {
            var receipe = Item.GetRecipe(Owner.Targets[0].EntityData);
            var lacking = Player.Current.Items.NotEnought(receipe.Components);

            if(lacking != null && lacking.Length > 0)
            {
                Player.Current.Items.AddItems(lacking, null, StatisticTag.TUTORIAL, ProcessMethod.Reject, DisplayType.Normal);
            }
        }

        checkEvent = _callThis;
        ComponentJobQueueData.OnGlobalProduceBegin += Callback;
    }

    protected override void Unsubscribe()
    {
        ComponentJobQueueData.OnGlobalProduceBegin -= Callback;
    }

    void Callback(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        checkEvent();
    }

    protected override bool CheckComplete(ComponentJobQueueData _job)
    {
        // For farms, a pending drop also counts as done.
        if(_job.Entity is EntityFarm)
        {
            return _job.GotJob() || _job.GotDrop();
        }

        return _job.GotJob();
    }

    protected override bool CheckFailed()
    {
        if(GUIManager.IsWindowOpened<UIFeedBase>())
        {
            return false;
        }

        return true;
    }
}
