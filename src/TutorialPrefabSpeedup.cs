/*
 * Guides the player through speeding up a job on one target: the last target in Owner.Targets that
 * has a job queue. A three-state machine drives it. Select points at the entity so the player can
 * open it, DoSpeedup points at the speed-up button, and OpenUp either points at a builder to open
 * it or completes. The button's show and hide callbacks, the job's produce-finish event and a
 * builder's destruction each set the state and rerun UpdateStage. OnEnd clears the static button
 * callbacks, hides the prompts and unsubscribes.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialPrefabSpeedup : TutorialPrefab
{
    public const string Name = "Entities/SpeedUp";

    enum StageType : int
    {
        Select,
        DoSpeedup,
        OpenUp
    }

    public StringLocale TextNoJobs;
    public StringLocale TextTap;
    public StringLocale TextSpeedup;

    [Header("Misc")]
    public bool UnblockOpenPart;

    public bool InstantComplete;

    public bool OpenTents = true;

    StageType stage;
    ComponentJobQueueData job;

	protected override void OnBegin()
    {
        job = null;

        // The backward scan stops at the highest-index target that has a job queue.
        for(var i = Owner.Targets.Count - 1; i >= 0; --i)
        {
            job = Owner.Targets[i].GetData<ComponentJobQueueData>();
            if(job != null)
            {
                break;
            }
        }

        if(job == null)
        {
            Debug.LogError("No targets or targets does not have Job component");
            Complete();
            return;
        }

        // If the speed-up button is already shown, the step starts at DoSpeedup. Otherwise it
        // starts at Select while a job is running, and at OpenUp when none is.
        if(UISpeedUpButton.Current == null)
        {
            stage = (job.GotJob() ? StageType.Select : StageType.OpenUp);
        }
        else
        {
            stage = StageType.DoSpeedup;
        }

        job.OnProduceFinish += OnFinish;

        // Only builders complete the step through destruction; see OnComplete.
        if(job.Entity is EntityBuilder)
        {
            job.Entity.OnThisEntityDestroy += OnComplete;
        }

        // Assigned rather than added, replacing any existing callback; OnEnd resets both to null.
        UISpeedUpButton.OnShow = () =>
        {
            stage = StageType.DoSpeedup;
            UpdateStage();
        };

        UISpeedUpButton.OnHide = () =>
        {
            stage = job.GotJob() ? StageType.Select : StageType.OpenUp;
            UpdateStage();
        };


        AddPause();
        UpdateStage();

        // Called after every hook is attached, so any finish event it causes is handled.
        if(InstantComplete)
        {
            job.DoCurrentJob();
        }
    }

    void UpdateStage()
    {
        // Guard for the case where no job was found.
        if(job == null)
        {
            Complete();
            return;
        }

        switch(stage)
        {
            case StageType.Select:
                {
                    if(UnblockOpenPart)
                    {
                        GameCamera.Allow(this, GameCamera.Restrictions.Everything);
                    }
                    else
                    {
                        // Only the job's entity accepts input, so the player must tap it.
                        GameCamera.Allow(this, GameCamera.Restrictions.None, new[] { job.Entity });
                    }

                    FloatingGUI.ArrowShow(Root, job.Entity.ViewObjectTransform, Vector3.up);

                    if(TextTap.IsAssigned())
                    {
                        UITutorialInterface.Show(TextTap, null, UITutorialInterface.TutorialPosition.TopLeft);
                    }

                    GameCamera.instance.Show(job.Entity.ViewObjectWorldPosition);
                    GameCamera.instance.Zoom(GameCamera.ZoomLevel.Z1);
                    break;
                }
            case StageType.DoSpeedup:
                {
                    // The shared UI target list is replaced so that only the speed-up button
                    // accepts input.
                    UITargets.Clear();
                    UITargets.Add(UISpeedUpButton.Current.gameObject);
                    GameCamera.Allow(this, GameCamera.Restrictions.None, null, UITargets);

                    FloatingGUI.ArrowShow(Root, UISpeedUpButton.Current.transform, Vector3.up);

                    if(TextSpeedup.IsAssigned())
                    {
                        UITutorialInterface.Show(TextSpeedup, null, UITutorialInterface.TutorialPosition.TopRight);
                    }
                    break;
                }
            case StageType.OpenUp:
                GameCamera.Allow(this, GameCamera.Restrictions.None, new[] { job.Entity });

                // After a job, only a builder with OpenTents set keeps the step going: windows are
                // closed and the arrow points back at it. Any other entity completes the step
                // here.
                if(job.Entity is EntityBuilder && OpenTents)
                {
                    if(TextNoJobs.IsAssigned())
                    {
						UITutorialInterface.Show(TextNoJobs, null, UITutorialInterface.TutorialPosition.TopLeft);
					}
					
                    GUIManager.Instance.CloseAllWindows();

                    FloatingGUI.ArrowShow(Root, job.Entity.ViewObjectTransform, Vector3.up);

                    GameCamera.instance.Show(job.Entity.ViewObjectWorldPosition);
                    GameCamera.instance.Zoom(GameCamera.ZoomLevel.Z1);
                }
                else
                {
                    Complete();
                }
                break;
        }
    }

    protected override void OnEnd()
    {
        UITutorialInterface.Hide();
        UISpeedUpButton.OnShow = null;
        UISpeedUpButton.OnHide = null;

        GameCamera.Disallow(this);
        FloatingGUI.Hide(Root);

        if(job != null)
        {
            job.OnProduceFinish -= OnFinish;
            job.Entity.OnThisEntityDestroy -= OnComplete;
        }
    }

    /// <summary>
    /// Any finished job moves the step to OpenUp, whatever the current state.
    /// </summary>
    void OnFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        stage = StageType.OpenUp;
        UpdateStage();
    }

    /// <summary>
    /// The step completes when the builder entity is destroyed other than by clearing.
    /// </summary>
    void OnComplete(bool _isClearing)
    {
        if(!_isClearing)
        {
            Complete();
        }
    }
}
