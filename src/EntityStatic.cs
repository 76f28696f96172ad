/*
 * Map entity that cannot be dragged and saves nothing while its squared distance from its default
 * position stays under 0.05, about 0.22 units.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityStatic : EntityBase
{
  protected ComponentMapObjectData Map;

  protected override void Init()
  {
    base.Init();
    this.Map = this.GetData<ComponentMapObjectData>();
    if (this.Map == null)
      return;
    this.Map.IsDraggable = false;
  }

  public override JsonObject Serialize()
  {
    Vector3? defaultPosition = EntitiesController.GetDefaultPosition(this.ID);
    return defaultPosition.HasValue && (defaultPosition.Value - this.ViewObjectPosition).sqrMagnitude < 0.05f ? null : base.Serialize();
  }
}
