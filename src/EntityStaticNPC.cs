/*
 * Citizen that never walks or greets. Init marks it non-temporary, Start stops movement and makes
 * sure a view exists, and the broken state stops movement again.
 */
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityStaticNPC : EntityCitizen
{
  public override void PlayHello(string _animName = "Hello")
  {
  }

  protected override void Init()
  {
    base.Init();
    this.IsTemporary = false;
  }

  public override void Start()
  {
    this.DisapplyOnStop();
    this.MoveStop();
    if (this.ViewObject == null)
      this.ViewObjectCreate();
  }

  protected override void OnAfterStateChanged(EntityState _newState)
  {
    if (_newState != EntityState.BROKEN)
      return;
    this.DisapplyOnStop();
    this.MoveStop();
  }

  /// <summary>
  /// Plays the pause animation, waits five seconds, then plays a random idle animation.
  /// </summary>
  protected override IEnumerator Joy()
  {
    this.townUnit.appearance.TriggerState(this.townUnit.appearance.OnPauseAnimation.Hash);
    yield return new WaitForSeconds(5f);
    this.townUnit.appearance.TriggerState(this.townUnit.appearance.IdleAnimationStates.GetRandom<StringHashed>(null).Hash);
  }

  protected override void StartMoving(EntityBase _target = null)
  {
  }
}
