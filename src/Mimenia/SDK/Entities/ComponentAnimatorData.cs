/*
 * Drives the view's child Animator for an entity. The animator is cached when the view is enabled.
 * State changes become animation names through the settings' index lookup, and every setter does
 * nothing while there is no view.
 */
using System;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
[RequireComponent(typeof (Animator))]
public class ComponentAnimatorData : ComponentDataBase<ComponentAnimator, ComponentAnimatorSettings>
{
  private Animator animator;

  protected override void OnInit() => base.OnInit();

  public override void OnViewEnable(EntityView _viewObject)
  {
    base.OnViewEnable(_viewObject);
    // Inactive children are included, so an animator on a disabled object is still found.
    this.animator = _viewObject.GetComponentInChildren<Animator>(true);
  }

  public override void OnStateChanged(byte _stateIndex)
  {
    if (this.View == null)
      return;
    // A state index with no configured entry leaves the animation unchanged.
    AnimState? state = this.Settings[_stateIndex];
    if (!state.HasValue)
      return;
    this.SwitchToState(state.Value.Name);
  }

  public void SwitchToState(string _animName)
  {
    if (this.View == null)
      return;
    this.animator.Play(_animName);
  }

  public void SetTrigger(string _trigger)
  {
    if (this.View == null)
      return;
    this.animator.SetTrigger(_trigger);
  }

  public void SetFloat(string _name, float _value)
  {
    if (this.View == null)
      return;
    this.animator.SetFloat(_name, _value);
  }

  public void SetInteger(string _name, int _value)
  {
    if (this.View == null)
      return;
    this.animator.SetInteger(_name, _value);
  }

  public void SetBool(string _name, bool _value)
  {
    if (this.View == null)
      return;
    this.animator.SetBool(_name, _value);
  }
}
}
