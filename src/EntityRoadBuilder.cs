/*
 * Short-lived entity used to place roads by dragging. CreateDraggable finds the database entry
 * with this behaviour whose name matches, spawns it snapped to the navigation grid under the
 * cursor, and starts a drag. Dropping it calls BuildRoad and cancelling destroys it. ApplyEntity
 * records the entity, its shop pack and map size, and installs the entity's drag placement rule.
 * BuildRoad hands the builder and its position to the highway or path instance by entity name and
 * then destroys the builder.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof (ComponentJobQueue), typeof (ComponentMapObject))]
public class EntityRoadBuilder : EntityBase
{
  public event Action OnPlaced;

  public int EntityID;

  public EntityData Entity
  {
    // Stored only as an id; BuildRoad treats a negative id as unassigned.
    get => EntityDatabase.instance[this.EntityID];
      set => this.EntityID = value.id;
  }

  public EntityBuildData Pack { get; private set; }

  public static EntityRoadBuilder CreateDraggable(EntityData _entity)
  {
    List<DatabaseEntry> byBehaviour = EntityDatabase.instance.GetByBehaviour<EntityRoadBuilder>();
    if (byBehaviour == null || byBehaviour.Count == 0)
    {
      Debug.LogError("Can't find object with EntityRoadBuilder behaviour in the database!");
      return null;
    }
    DatabaseEntry match = null;
    // When several entries share the name, the last one wins.
    foreach (DatabaseEntry entry in byBehaviour)
    {
      if (entry.name == _entity.name)
        match = entry;
    }
    EntityData entityPrefab = (EntityData) match;
    Vector3 cursorPoint = GameCamera.instance.ScreenPointToNavCoord();
    // Snaps using the footprint rounded up, e.g. a size of 1.5 x 2 becomes 2 x 2.
    Vector3 position = Map.SnapToNavGrid(cursorPoint, entityPrefab.GetSettings<ComponentMapObjectSettings>().Size.Ceil());
    EntityRoadBuilder entity = (EntityRoadBuilder) EntityBase.Create(entityPrefab, position);
    entity.ApplyEntity(_entity);
    EntityView dragObject = entity.ViewObjectCreate(_entity);
    dragObject.GetComponent<MapObject>().StartDrag(() => entity.BuildRoad(), () => entity.Destroy(false, true));
    Extensions.Execute(entity.OnPlaced);
    return entity;
  }

  public void ApplyEntity(EntityData _entity)
  {
    this.Entity = _entity;
    // The map size keeps the footprint's x and z and uses the tent height as y.
    this.Pack = _entity.GetPack(this.Player);
    ComponentMapObjectData data = this.GetData<ComponentMapObjectData>();
    ComponentMapObjectSettings settings = _entity.GetSettings<ComponentMapObjectSettings>();
    data.CustomMapSize = new Vector3(settings.Size.x, settings.TentHeight, settings.Size.z);
    this.ApplyLogic();
  }

  private void ApplyLogic()
  {
    ComponentMapObjectSettings settings = this.Entity.GetSettings<ComponentMapObjectSettings>();
    if (settings == null)
      return;
    Func<MapObject, EntityData, GraphNode, bool> logic = settings.GetDragLogic();
    if (logic == null)
      return;
    // Wraps the drag rule so each node check uses this builder's current entity instead of the
    // data passed in.
    this.GetData<ComponentMapObjectData>().IsNodeAvailable = (_object, _data, _node) => logic(_object, this.Entity, _node);
  }

  /// <summary>
  /// Charges the pack price times the tile count, e.g. price 5 over 12 tiles costs 60. If removal
  /// fails, the view is destroyed, payment is offered with the caller's callbacks and false is
  /// returned.
  /// </summary>
  public bool TakeMoney(int tileCount, Payment.EventHandler payAccepted, Payment.EventHandler payDenied)
  {
    if (!Player.Items.RemoveItem(this.Pack.itemType.id, this.Pack.price * tileCount, this.ViewGameObject, StatisticTag.SHOP_BUY))
    {
      this.ViewObjectDestroy();
      Payment.Pay(new Item(this.Pack.itemType, this.Pack.price * tileCount), StatisticTag.SHOP_BUY, payAccepted, payDenied, this.ViewGameObject);
      return false;
    }
    return true;
  }

  public void BuildRoad()
  {
    // A negative id means no entity was applied, so the builder is discarded.
    if (this.EntityID < 0)
    {
      UnityEngine.Debug.LogError("Can't start constuction. Entity is not assigned!");
      this.Destroy(false, true);
    }
    else
    {
      this.ViewObjectDestroy();
      // Only the names Highway and Path start a road; any other name just destroys the builder.
      switch (this.Entity.name)
      {
        case "Highway":
          TheRoad.Instance.RoadBuilder = this;
          TheRoad.Instance.AddPoint(this.ViewObjectPosition);
          break;
        case "Path":
          Mimenia.SDK.Road.Path.Instance.RoadBuilder = this;
          Mimenia.SDK.Road.Path.Instance.AddPoint(this.ViewObjectPosition);
          break;
      }
      this.Destroy(false, true);
    }
  }
}
