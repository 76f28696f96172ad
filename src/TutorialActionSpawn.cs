/*
 * Creates entities or plain GameObjects at Position and can make them the current targets. Spawned
 * GameObjects are tracked per root controller in SpawnPool and destroyed when that root stops.
 * Entities are left in place because they become part of the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionSpawn : TutorialAction{

    public const string Name = "Entities/Spawn";
    
    // создание сущности или игрового объекта
    public enum Option:int { Entity, GameObject }

    public Option SpawnType = Option.Entity;

    public bool SetTarget;
    [DatabaseEntryFilter]
    public EntityData Entity = null;
    public GameObject Object = null;
    [VectorPositioner]
    public Vector3 Position;
    [Tooltip("Количество сущностей, которые должны быть на карте.")]
    public byte Count = 1;
    public bool CheckExisting = true;

    protected override void Begin() {
        Vector3 worldPos = Position;
        // With SetTarget, both target lists are cleared first, so only what this step spawns or
        // reuses becomes a target.
        if (SetTarget) { Owner.Targets.Clear(); Owner.UITargets.Clear(); }
        switch (SpawnType) {
            case Option.Entity:
                List<EntityBase> exists = Player.Current.Entities.GetEntities(Entity);
                // With CheckExisting, only Count minus the existing number are created. Example:
                // Count 3 with one existing gives i = 2 and 1, so two new entities. If at least
                // Count already exist, none are created.
                for (int i = Count - 1; i >= (CheckExisting ? exists.Count : 0); i--) {
                    EntityBase eb = EntityBase.Create(Entity, worldPos);
                    if (SetTarget) { Owner.Targets.Add(eb); }
                    eb.ViewObjectCreate();
                }
                // Existing entities get their view objects at the same point and are added as
                // targets after the newly created ones.
                if (CheckExisting) foreach (EntityBase eb in exists) { eb.ViewObjectCreate(worldPos); if (SetTarget) Owner.Targets.Add(eb); }
                break;
            case Option.GameObject:
                // Remove-then-add keeps exactly one handler per root, even when several spawn
                // steps run.
                Root.OnStopEvent -= RootOnStop;
                Root.OnStopEvent += RootOnStop;
                List<GameObject> created = SpawnPool.GetOrNew(Root);
                for (int i = Count - 1; i >= 0; i--) {
                    GameObject go = UnityEngine.Object.Instantiate(Object);
                    go.transform.position = worldPos;
                    created.Add(go);
                    // Spawned GameObjects become UI targets, not entity targets.
                    if (SetTarget) Owner.UITargets.Add(go);
                }
                break;
        }
        if (SetTarget) GameCamera.UpdateRestrictions();
        Complete();
    }

    /// <summary>
    /// Static handler shared by every root; it destroys only objects that Unity has not already
    /// destroyed, then drops the root's list.
    /// </summary>
    private static void RootOnStop(ITutorialStageController _tutorialStageController) {
        _tutorialStageController.OnStopEvent -= RootOnStop;
        List<GameObject> created = SpawnPool.GetOrDefault(_tutorialStageController, null);
        if (created == null) return;
        foreach (GameObject go in created) if (go != null) UnityEngine.Object.Destroy(go);
        SpawnPool.Remove(_tutorialStageController);
    }

    // удалять созданные сущности по окончании туториала не нужно, так как они сохраняются как часть игры игроком
    // а вот созданные игровые объекты его надо убрать потом
    private static Dictionary<ITutorialStageController, List<GameObject>> SpawnPool = new Dictionary<ITutorialStageController, List<GameObject>>();
}
