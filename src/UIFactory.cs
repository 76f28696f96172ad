/*
 * Runs a production building's window in one of two modes, picked from whether the building is
 * ready. In collect mode, the targets are every one of the player's producers that shares the
 * opened building's collector image, and dropping a recipe closes the window. In begin-job mode,
 * it shows the recipe list and a task panel, and it subscribes to the building's job-queue events
 * so the panel and the full-drop warning stay current. A real drag then starts the job. Open sets
 * the window flags and _factory, OnOpen relies on that _factory, and OnClose undoes the zoom and
 * the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIFactory : UIProduceInterface
{
    public TaskPanel TaskPanel;
    public Text attentionText;

    /// <summary>
    /// The target as an EntityBusiness, or null when it is not one. Open and SetTargets set it,
    /// OnJobDropUpdate can fill it, and OnClose clears it.
    /// </summary>
    private EntityBusiness _factory;

    /// <summary>
    /// Screen position where the current drag began, measured against in ReciepeDragEnd.
    /// </summary>
    private Vector3 startPosition;

    /// <summary>
    /// The base drag runs only for a ready producer, but the position and the produced item are
    /// recorded in every mode, because ReciepeDragEnd needs both.
    /// </summary>
    protected override void ReciepeDragStart(int _reciepeId)
    {
        if ((target as EntityProducer).IsReady())
        {
            base.ReciepeDragStart(_reciepeId);
        }

        startPosition = Input.mousePosition;
        producing = ItemDatabase.instance[_reciepeId];
    }

    protected override void ReciepeDragEnd(int receipeId)
    {
        if (mode == Mode.Collect)
        {
            Close();
            return;
        }

        // A drag shorter than 10 pixels counts as a tap. For example, a release 6 pixels away
        // starts nothing.
        if (Vector2.Distance(startPosition, Input.mousePosition) < 10f)
        {
            return;
        }

        // A job starts only on an idle building whose drop is not full. Otherwise the drop is
        // ignored without any message.
        if (_factory != null && _factory.IsIdle() && !_factory.DropIsFull())
        {
            _factory.StartJob(producing);
            TaskPanel.Refresh();
        }
    }

    protected override void SetUIInfo(ref FeedUIResult _info)
    {
        if ((target as EntityProducer).IsReady())
        {
            _info.HarvestSprite = target.GetSettings<ComponentJobQueueSettings>().CollectorImage;
            mode = Mode.Collect;
        }
        else
        {
            mode = Mode.BeginJob;

            // With an empty recipe list, _info.Receipes is left as it was.
            var recipes = targetJob.Settings.RecipeList;
            if (recipes.Count > 0)
            {
                _info.Receipes = recipes;
            }
        }

        ShowPanel();
    }

    protected override void SetTargets(EntityBase _entity)
    {
        target = _entity;

        if ((target as EntityProducer).IsReady())
        {
            var collectorImage = _entity.GetSettings<ComponentJobQueueSettings>().CollectorImage;
            var list = _entity.Player.Entities.GetEntities(typeof(EntityProducer));
            // The loop walks backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                var settings = list[i].GetSettings<ComponentJobQueueSettings>();

                if (settings == null ||
                    settings.CollectorImage != collectorImage)
                {
                    list.RemoveAt(i);
                }
            }

            // Moves the opened entity to the front. For example, [A, B, C] opened on B becomes [B,
            // A, C].
            list.Remove(_entity);
            list.Insert(0, _entity);

            targets = list.ToArray();

            // Collect mode returns here, so it subscribes to no job-queue events.
            UpdateUI(false);
            return;
        }

        var jobData = target.GetData<ComponentJobQueueData>();
        jobData.OnDropUpdate += OnJobDropUpdate;
        jobData.OnProduceBegin += OnJobProduceBegin;
        // Finishing a job calls the same handler as starting one, so the task panel rebuilds on
        // both.
        jobData.OnProduceFinish += OnJobProduceBegin;
        _factory = target as EntityBusiness;
        TaskPanel.Init(jobData);
        attentionText.enabled = _factory.DropIsFull();
    }

    /// <summary>
    /// Keeps the full-drop warning in step with the building. If _factory is unset, it is taken
    /// from the event's own entity.
    /// </summary>
    void OnJobDropUpdate(ComponentJobQueueData componentJobQueueData)
    {
        if (_factory == null)
        {
            _factory = componentJobQueueData.Entity as EntityBusiness;
        }

        if (_factory == null)
        {
            return;
        }

        attentionText.enabled = _factory.DropIsFull();
    }

    void OnJobProduceBegin(ComponentJobQueueData componentJobQueueData, EntityJob entityJob)
    {
        // Events from other buildings are ignored, but while _factory is null every event is
        // accepted.
        if (_factory == null || componentJobQueueData.Entity == _factory)
        {
            TaskPanel.Init(componentJobQueueData);
        }
    }

    public override void OnOpen()
    {
        // Only begin-job mode zooms out. The previous zoom is kept in lastZoom so that OnClose can
        // restore it.
        if (!_factory.IsReady())
        {
            lastZoom = GameCamera.instance.zoom;
            GameCamera.instance.Zoom(GameCamera.ZoomLevel.global);
            TaskPanel.Open();
        }

        base.OnOpen();
    }

    public override bool Open(EntityBase _entity)
    {
        // Collect mode keeps the map zoomable behind a transparent back. Job mode hides the main
        // UI behind a vignette.
        if ((_entity as EntityProducer).IsReady())
        {
            Settings = WindowSettings.HideDarkBack | WindowSettings.UseTransparentBack | WindowSettings.AllowZoom;
        }
        else
        {
            Settings = WindowSettings.UseTransparentBack | WindowSettings.UseVignetteBack | WindowSettings.HideMainUI;
        }

        _factory = _entity as EntityBusiness;

        return base.Open(_entity);
    }

    protected override bool DragHandle(GameObject _mouseObject, int receipeId)
    {
        var view = _mouseObject.GetComponent<EntityView>();

        // In begin-job mode a drag never gets handled here, so only collect mode reaches the base
        // handler, and only over an EntityView.
        if (view == null) return false;

        if (mode == Mode.BeginJob)
        {
            return false;
        }

        return base.DragHandle(_mouseObject, receipeId);
    }

    public override void OnClose()
    {
        // A lastZoom of -1 means there is nothing to restore. Resetting it keeps a later close
        // from zooming again.
        if (lastZoom >= 0)
        {
            GameCamera.instance.Zoom(lastZoom);
            lastZoom = -1;
        }

        TaskPanel.Close();
        // Lets go of the handlers SetTargets added, so a closed window no longer takes the
        // building's events.
        if (_factory != null)
        {
            var jobData = _factory.GetData<ComponentJobQueueData>();
            jobData.OnDropUpdate -= OnJobDropUpdate;
            jobData.OnProduceBegin -= OnJobProduceBegin;
            jobData.OnProduceFinish -= OnJobProduceBegin;
        }
        // Cleared only after the unsubscribe above, which needs the building.
        _factory = null;

        base.OnClose();
    }
}
