/*
 * Places SpawnEntity next to the first PlaceEntity found on the map. An existing instance is moved
 * there; otherwise a new one is created. Either way, it can optionally become the only target.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionSpawnNearEntity : TutorialAction {

    public const string Name = "Entities/SpawnNear";
    public bool SetTarget;
    [DatabaseEntryFilter]
    [Tooltip("Сущность, которая создается")]
    public EntityData SpawnEntity = null;
    [DatabaseEntryFilter]
    [Tooltip("Сущность, относительно которой указывается положение")]
    public EntityData PlaceEntity = null;
    [VectorPositioner]
    [Tooltip("Сдвиг от позиции целевой сущности")]
    public Vector3 Offset;

    protected override void Begin() {
        EntityBase entity = Player.Current.Entities.GetEntity(PlaceEntity);
        // With no place entity, an error is logged and the step completes without spawning
        // anything.
        if (entity == null) {
            Debug.LogError("Entity not found");
            Complete();
            return;
        }

        Vector3 worldPos;
        // When the settings define an entrance, Offset is measured from the pre-entrance point.
        // Example: view position (4,0,4), pre-entrance (0,0,-2) and Offset (1,0,0) give (5,0,2).
        if (entity.GetSettings<ComponentMapObjectSettings>().SpecifyEntrance) {
            worldPos = entity.ViewObjectPosition + entity.GetSettings<ComponentMapObjectSettings>().PreEntrancePosition + Offset;

        } else {
            worldPos = entity.ViewObjectPosition + Offset;
        }

        if (SetTarget) { Owner.Targets.Clear(); Owner.UITargets.Clear(); }
        // Only one instance is used. An existing one has its view object created at worldPos
        // instead of a new entity being created.
        EntityBase target = Player.Current.Entities.GetEntity(SpawnEntity);
        if (target == null) {
            EntityBase eb = EntityBase.Create(SpawnEntity, worldPos);
            if (SetTarget) Owner.Targets.Add(eb);
            eb.ViewObjectCreate();
        } else {
            target.ViewObjectCreate(worldPos);
            if (SetTarget) Owner.Targets.Add(target);
        }
        if (SetTarget) GameCamera.UpdateRestrictions();
        Complete();
    }
}
