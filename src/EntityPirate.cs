/*
 * A citizen whose placement and movement follow the port's repair state. While a port exists but
 * is unrepaired, the view sits at a fixed spot and movement requests are ignored. Otherwise it
 * starts from a second fixed point, and it moves only once a port exists and is repaired. It only
 * takes premade quests from its generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Pathfinding;
using TouchScript.Pointers;
using UnityEngine;

public class EntityPirate : EntityCitizen
{
    private readonly Vector3 startPosition = new Vector3(23f, 0f, 25f);
    private readonly Vector3 disabledPosition = new Vector3(28f, 2f, 28.5f);

    protected override void OnViewEnable()
    {
        var port = Player.Entities.GetEntity<EntityPort>();
        if (port != null && !port.IsRepaired)
        {
            // A port that exists but is unrepaired parks the view here; with no port at all,
            // startPosition is used.
            ViewObjectPosition = disabledPosition;
        }
        else
        {
            ViewObjectPosition = startPosition;
        }

        base.OnViewEnable();
    }

    protected override void StartMoving(EntityBase _target = null)
    {
        var port = Player.Entities.GetEntity<EntityPort>();
        // With no port or an unrepaired one, the call is dropped and the pirate stays put.
        if (port != null && port.IsRepaired)
        {
            base.StartMoving(_target);
        }
    }

    protected override bool CanTakeQuest()
    {
        return Quest == null && MainGenerator != null && Player.CitizenQuests.GotPremade(MainGenerator);
    }

    protected override bool TargetMatch(EntityBase _entityBase)
    {
        // An entity off the map (a citizen inside a building) has no footprint there.
        MapObject mapObject = _entityBase.GetData<ComponentMapObjectData>().mapObject;
        // The target's bounding box must cover at least one grid node whose area is unlocked by
        // default.
        if (mapObject != null && AstarPath.active.astarData.gridGraph.GetNodesInArea(mapObject.BoundingBox) is List<GraphNode> nodes){
            if (nodes.Contains(x => AreaManager.instance[x.area] != null && AreaManager.instance[x.area].UnlockedByDefault))
            {
                // The name test ignores case, so "Old_Storage" matches as well as "storage".
                if (_entityBase.name.ToLower().Contains("storage") || possibleCategories.Contains(_entityBase.EntityData.Category))
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected override void OnStop(Unit _unit)
    {
        // Stop events while the unit is still moving are ignored; only a full stop clears the
        // target and plays a random idle greeting.
        if (_unit.IsMoving) return;

        Target = null;
        PlayHello(_unit.appearance.IdleAnimationStates.GetRandom());
    }

}
