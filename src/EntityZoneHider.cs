/*
 * Hidden map entity made unclickable at priority 5 on Init. Suicide destroys it when told its
 * owner area is unlocked, after unsubscribing.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

[HideEntities]
public class EntityZoneHider : EntityBase
{
  private Area Owner;

  protected override void Init()
  {
    this.GetData<ComponentMapObjectData>().IsClickableSet(this, false, 5);
    if (!ComponentMapObject.GetBounds(this).HasValue)
      return;
  }

  private void Suicide(bool _unlocked)
  {
    if (!_unlocked)
      return;
    this.Owner.OnUnlocked -= this.Suicide;
    this.Destroy(false, true);
  }
}
