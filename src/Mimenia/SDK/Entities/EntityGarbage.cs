/*
 * Non-draggable collectable whose animations are chosen by its remaining lives and which raises
 * OnRemoved when it is destroyed outside clearing.
 */
using System;
using Mimenia.SDK.GUI;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
public class EntityGarbage : EntityCollectable
{
  public static event Action<EntityGarbage> OnRemoved;

  protected override void Init()
  {
    base.Init();
    this.GetData<ComponentMapObjectData>().IsDraggable = false;
  }

  /// <summary>
  /// The animation name carries the lives count, e.g. 3 lives plays Idle_3, and a collect plays
  /// Harvest_ with the current count.
  /// </summary>
  protected override void OnViewEnable() => this.anims.SwitchToState("Idle_" + this.Lives);

  public override JsonObject Serialize()
  {
    // Non-default garbage uses the full base save. Default garbage saves nothing at full lives,
    // and otherwise saves only its id and lives.
    if (!this.IsDefault)
      return base.Serialize();
    if (this.Lives == this.LivesMax)
      return null;
    JsonObject jsonObject = new JsonObject();
    jsonObject.Add("eId", this.ID);
    jsonObject.Add("lv", this.Lives);
    return jsonObject;
  }

  protected override void CollectLivesChange()
  {
    this.anims.SwitchToState("Harvest_" + this.Lives);
    base.CollectLivesChange();
  }

  public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
  {
    if (!_isClearing)
      EntityGarbage.OnRemoved.Execute(this);
    base.Destroy(_isClearing, _removeViewObject);
  }
}
}
