/*
 * Citizen fixed at one spot with a mirrored model that switches itself to the broken state half a
 * second after Start. Entering that state stops movement and takes its quest; its greeting, joy
 * and movement overrides do nothing.
 */
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityFrog : EntityCitizen
{
  public override void PlayHello(string _animName = "Hello")
  {
  }

  public override void Start()
  {
    this.DisapplyOnStop();
    this.MoveStop();
    if (this.ViewObject == null)
      this.ViewObjectCreate();
    // The delayed state change runs as a coroutine on the view object, which is why the view is
    // created first if it is missing.
    this.ViewObject.StartCoroutine(WaitAndChangeState(this, EntityState.BROKEN, 0.5f));
    this.ViewObjectTransform.position = new Vector3(23.5f, 0.0f, 14.5f);
    // A negative x scale flips the model horizontally.
    this.ViewObjectTransform.localScale = new Vector3(-1f, 1f, 1f);
  }

  protected override void OnAfterStateChanged(EntityState _newState)
  {
    if (_newState != EntityState.BROKEN)
      return;
    this.DisapplyOnStop();
    this.MoveStop();
    this.TakeQuest();
  }

  public override void PlayJoy()
  {
  }

  protected override IEnumerator Hello(string _animName)
  {
    yield return null;
  }

  protected override void StartMoving(EntityBase _target = null)
  {
  }
}
