/*
 * Drives a car entity that wanders between randomly picked entities, but only while a citizen sits
 * in it as Driver. Assigning a driver calls StartMoving, which picks a target, finds the road
 * point nearest to it on the A* grid and sends the TownUnit there. Targets whose move fails are
 * remembered and skipped. When the unit stops, OnStop turns the car, flips its facing and sets the
 * driver back down beside it. The car's facing is kept in IsReversed while no view exists, and it
 * is saved under "r".
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;


public class EntityCadillac : EntityCitizen
{
    /// <summary>
    /// Map data of the car itself, read in Init; OnStateChanged switches its object type between
    /// Unit and House.
    /// </summary>
    private ComponentMapObjectData map;
    /// <summary>
    /// Movement component of the current view; it is null whenever no view is shown, and
    /// StartMoving and OnStop then return early.
    /// </summary>
    private TownUnit unit;

    private EntityCitizen driver;

    /// <summary>
    /// Facing cached while the view is absent; it is copied into the unit when the view is enabled
    /// and read back when the view is disabled or the car is saved.
    /// </summary>
    private bool IsReversed;

    // Targets whose road point could not be reached, left out until a move succeeds or none is left.
    private readonly List<EntityBase> unreachable = new List<EntityBase>();

    public EntityCitizen Driver
    {
        get { return driver; }
        set
        {
            if (driver == value) return;
            driver = value;
            // A new driver starts a trip at once; removing the driver stops the car.
            if (value != null)
                StartMoving();
            else
                MoveStop();
        }
    }

    protected override bool CanTakeQuest()
    {
        return false;
    }

    protected override void StartMoving(EntityBase _target = null)
    {
        if (unit == null || Driver == null || CurrentEntityState != EntityState.MOVE)
            return;

        // With no explicit target, a random match is drawn. The current target is excluded, or the
        // previous one if there is no current target, so the same place is not picked twice in a
        // row; every target already found unreachable is excluded too.
        if (_target == null)
        {
            List<EntityBase> candidates = Player.Entities.GetEntities(TargetMatch);
            candidates.Remove(target != null ? target : targetPrevious);
            candidates.RemoveAll(unreachable.Contains);
            Target = candidates.GetRandom();
        }
        else
        {
            Target = _target;
        }

        ApplyOnStop();

        if (Target != null)
        {
            ComponentMapObjectData map = Target.GetData<ComponentMapObjectData>();
            ComponentMapObjectSettings settings = map.Settings;

            if (AstarPath.active == null || AstarPath.active.astarData == null)
                return;

            GridGraph grid = AstarPath.active.astarData.gridGraph;
            // The destination is the road point nearest to the grid node under the target, not the
            // target's own position.
            Vector3 point = TheRoad.GetNearestRoadPoint(grid.GetNearest(Target.ViewObjectPosition).node);

            bool moved;
            if (settings == null || !settings.SpecifyEntrance)
            {
                moved = unit.Move(point);
            }
            else
            {
                // Moves the road point 1.5 units toward the target's pre-entrance spot. For
                // example, with the road point at the origin and the entrance at (3,0,4), the
                // direction is (0.6,0,0.8) and the goal becomes (0.9,0,1.2).
                Vector3 direct = (Target.ViewObjectPosition + settings.PreEntrancePosition - point).normalized;
                point += direct*1.5f;
                moved = unit.Move(point);
            }

            if (!moved)
            {
                // A failed move picks a new random target among those not yet failed; this recurses
                // until a move succeeds or no target is left.
                unreachable.Add(Target);
                StartMoving();
            }
            else
                unreachable.Clear();
        }
        else
        {
            // With no target left, the failure list is reset and the car is handled as if it had
            // arrived.
            unreachable.Clear();
            OnStop(unit);
        }
    }

    public override void PlayHello(string _animName)
    {
        
    }

    protected override void OnStop(Unit _unit)
    {
        // Runs only once the unit has really stopped; calls made while it is still moving are
        // ignored.
        if (unit == null || unit.appearance == null || unit.IsMoving)
            return;

        if (Target != null)
        {
            unit.appearance.TurnToward(Target.ViewObjectPosition);
            // Reverted is toggled after the turn, and the driver's exit offset below depends on
            // the resulting value.
            unit.appearance.Reverted = !unit.appearance.Reverted;
        }

        Target = null;

        if (Driver != null)
        {
            // The driver is copied first because the Driver setter clears the field and calls
            // MoveStop. The citizen's view is then created one unit along x when Reverted is set,
            // and one unit along z otherwise.
            EntityCitizen driver = Driver;
            Driver = null;
            driver.ViewObjectCreate(ViewObjectPosition + (unit.appearance.Reverted ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1)));
        }
    }

    protected override void Init()
    {
        base.Init();

        map = GetData<ComponentMapObjectData>();
        map.IsDraggable = false;

        CurrentEntityState = EntityState.MOVE;
        IsTemporary = false;
    }

    protected override EntityState OnStateChanged(EntityState _newState)
    {
        MapObject.Type type = map.ObjectType;
        // Only the MOVE state makes the car a Unit on the map; any other state makes it a
        // House-type map object. The map is re-applied only when that type actually changes and a
        // view exists.
        map.ObjectType = _newState == EntityState.MOVE ? MapObject.Type.Unit : MapObject.Type.House;

        if (type != map.ObjectType && ViewObject != null)
        {
            map.mapObject.ApplyToMap();
        }

        if (unit != null)
        {
            // The unit component is enabled only in the MOVE state.
            unit.enabled = _newState == EntityState.MOVE;

            switch (_newState)
            {
                case EntityState.BROKEN:
                    // Entering BROKEN from another state triggers "broken_1"; applying BROKEN
                    // while already broken triggers "broken_2".
                    unit.appearance.TriggerState("broken_" + (_newState != CurrentEntityState ? "1" : "2")); break;
                case EntityState.UPGRADE:
                    unit.appearance.TriggerState("repair"); break;
                case EntityState.IDLE:
                    unit.appearance.TriggerState("ready"); break;
                case EntityState.MOVE:
                    break;
            }
        }

        return _newState;
    }

    protected override void OnViewEnable()
    {
        unit = ViewObject.GetComponent<TownUnit>();
        unit.appearance.Reverted = IsReversed;
        base.OnViewEnable();
    }

    protected override void OnViewDisable()
    {
        base.OnViewDisable();
        if (unit != null)
        {
            IsReversed = unit.appearance.Reverted;
        }
        unit = null;
    }


    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();

        if (unit != null)
        {
            // The live unit's facing is read first so the save matches the current view.
            IsReversed = unit.appearance.Reverted;
        }

        json["r"] = (IsReversed) ? 1 : 0;

        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        IsReversed = JSONHelper.Get(_data, "r", 0) != 0;

        if (CurrentEntityState == EntityState.NONE)
        {
            // A car loaded with no state starts out moving.
            CurrentEntityState = EntityState.MOVE;
        }

        // A moving car is placed at the spawner's entry point on load, except while a festival is
        // active.
        if (CurrentEntityState == EntityState.MOVE && CarSpawner.Instance != null && !Player.Quests.IsFestivalActive())
        {
            ViewObjectPosition = CarSpawner.Instance.InPoint;
        }
    }
}
