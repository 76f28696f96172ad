/*
 * Selects map entities into Owner.Targets by ID, by entity data or by category, optionally
 * reorders them, then prepares their view objects and colliders. When AutoUpdate is set, the
 * action is registered in a static map keyed by its root controller. Every entity create or
 * destroy event then re-runs the stored query for all registered actions. An entry is dropped when
 * its root controller stops. The static event subscriptions are made once for the type and are
 * never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionSetTarget : TutorialAction {

    public const string Name = "Targets/EntitySelect";
    public const string Description = "Выбирает сущность/сущности на карте по определённому условию. Найденные сущности используются в других функциях.";
    
    public enum SortType:byte { ByEntity, ByID, ByCategory }
    /// <summary>
    /// The values are explicit, so Reversed is 4 even though it is listed second.
    /// </summary>
    public enum OrderType:byte { NoChanged = 0, Reversed = 4, LeftToRight = 1, RightToLeft = 2, Random = 3 }

    public SortType Type;
    public OrderType Order;
    [Tooltip("Автоматически обновлять список целей при изменении их числа на карте")]
    public bool AutoUpdate;

    /// <summary>
    /// The map is keyed by root controller, so it holds at most one auto-updating action per root.
    /// </summary>
    private static readonly Dictionary<ITutorialStageController, TutorialActionSetTarget> Listeners = new Dictionary<ITutorialStageController, TutorialActionSetTarget>(32);

    /// <summary>
    /// Runs once, before the type is first used. The handlers fire for every entity on the map but
    /// only act on actions held in Listeners.
    /// </summary>
    static TutorialActionSetTarget() {
        EntityBase.OnEntityCreate += OnCreate;
        EntityBase.OnEntityDestroy += OnEntityDestroyed;
    }

    public ushort[] Data = new ushort[1];

    /// <summary>
    /// Only Data[0] appears in the name, even when several values are set. An empty array falls
    /// back to the base name.
    /// </summary>
    protected override string Autoname() {
        if (Data.Length == 0) return base.Autoname();
        switch (Type) {
            case SortType.ByID: return base.Autoname() + ": " + Data[0];
            case SortType.ByEntity: return base.Autoname() + ": " + EntityDatabase.instance[Data[0]];
            case SortType.ByCategory: return base.Autoname() + ": " + ((EntityCategory)Data[0]);
        }
        return base.Autoname();
    }

    protected override void Begin() {
        // The owner's list is cleared and refilled here, so targets chosen by earlier steps are
        // replaced.
        GetTargets(Owner.Targets, Type, Order, Data);
        foreach (EntityBase eb in Owner.Targets) {
            eb.ViewObjectCreate();
            // Colliders are requested only for entities that carry map object data.
            ComponentMapObjectData data = eb.GetData<ComponentMapObjectData>();
            if (data != null) data.mapObject.RequestColliders();
        }
        GameCamera.UpdateRestrictions();
        Complete();

        // With AutoUpdate off, any earlier listener for the same root is removed, so a plain
        // selection stops the auto updates of a previous one.
        if (AutoUpdate) {
            Root.OnStopEvent += OnStop;
            Listeners.Replace(Root, this);
        } else {
            Root.OnStopEvent -= OnStop;
            Listeners.Remove(Root);
        }
    }

    /// <summary>
    /// The event arguments are ignored; any change triggers a full re-query.
    /// </summary>
    private static void OnEntityDestroyed(EntityBase _entityBase, bool _isClearing) { UpdateTargets(); }

    private static void OnCreate(EntityBase _entityBase) { UpdateTargets(); }

    /// <summary>
    /// Static handler, so one subscription serves every root and removes that root's entry.
    /// </summary>
    private static void OnStop(ITutorialStageController _tutorialStageController) {
        Listeners.Remove(_tutorialStageController);
        _tutorialStageController.OnStopEvent -= OnStop;
    }

    /// <summary>
    /// Each listener's owner list is cleared and refilled with its stored type, order and data. The
    /// view-object and camera steps of Begin are not repeated.
    /// </summary>
    private static void UpdateTargets() {
        foreach (TutorialActionSetTarget action in Listeners.Values) GetTargets(action.Owner.Targets, action.Type, action.Order, action.Data);
    }

    /// <summary>
    /// Each data value is resolved on its own and its results are appended in data order. Lookups
    /// that find nothing are skipped. Repeated or overlapping values add the same entity more than
    /// once.
    /// </summary>
    public static void GetTargets(List<EntityBase> _list, SortType _type, params ushort[] _data) {
        _list.Clear();
        // можно искать сразу несколько сущностей
        // для этого значения одно за другим передаются в data
        foreach (ushort data in _data) {
            switch (_type) {
                case SortType.ByID: // искать по ИД
                    EntityBase eb = Player.Current.Entities.GetEntityByID(data);
                    if (eb != null) _list.Add(eb);
                    break;
                case SortType.ByEntity: // искать по данным сущности
                    List<EntityBase> ofEntity = Player.Current.Entities.GetEntities(EntityDatabase.instance[data]);
                    if (ofEntity != null) _list.AddRange(ofEntity);
                    break;
                case SortType.ByCategory:
                    List<EntityBase> ofCategory = Player.Current.Entities.GetEntities((EntityCategory)data);
                    if (ofCategory != null) _list.AddRange(ofCategory);
                    break;
            }
        }
    }

    /// <summary>
    /// Applies the order only after the whole list has been filled.
    /// </summary>
    public static void GetTargets(List<EntityBase> _list, SortType _type, OrderType _order, params ushort[] _data) {
        GetTargets(_list, _type, _data);
        SortTargets(_list, _order);
    }

    /// <summary>
    /// NoChanged returns before the switch, and any value not listed leaves the list untouched.
    /// </summary>
    public static void SortTargets(List<EntityBase> _list, OrderType _order) {
        if (_order == OrderType.NoChanged) return;
        switch (_order) {
            // Draws uniformly from the remaining copy, so every permutation is possible. Example:
            // for [A,B,C], a first pick of 1 yields B first, then a choice between A and C.
            case OrderType.Random:
                List<EntityBase> samples = new List<EntityBase>(_list);
                _list.Clear();
                while (samples.Count > 0) {
                    int pick = UnityEngine.Random.Range(0, samples.Count);
                    _list.Add(samples[pick]);
                    samples.RemoveAt(pick);
                }
                break;
            case OrderType.Reversed:
                List<EntityBase> original = new List<EntityBase>(_list);
                _list.Clear();
                for (int i = original.Count-1; i >= 0; i--) _list.Add(original[i]);
                break;
            case OrderType.LeftToRight:
                // List.Sort is not stable, so entities with equal projections may swap places.
                _list.Sort(SortL2R);
                break;
            case OrderType.RightToLeft:
                // Swapping the arguments reverses the comparison and gives right-to-left order.
                _list.Sort((EntityBase e1, EntityBase e2) => SortL2R(e2, e1));
                break;
        }
    }

    /// <summary>
    /// Projects both positions onto the camera's right vector and orders by the difference.
    /// Example: right (1,0,0) with x values 3 and 5 gives d = -2 and a result of -1, so the left
    /// entity comes first. The camera is read on every comparison.
    /// </summary>
    private static int SortL2R(EntityBase _e1, EntityBase _e2) {
        Vector3 V = GameCamera.instance.camera.transform.right;
        float d = Vector3.Dot(V, _e1.ViewObjectPosition) - Vector3.Dot(V, _e2.ViewObjectPosition);
        return Math.Sign(d);
    }
}
