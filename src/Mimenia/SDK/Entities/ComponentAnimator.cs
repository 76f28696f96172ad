/*
 * Entity component that pairs animator settings with data, named ANIM and Animator, with no update
 * event.
 */
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
[ComponentUpdate(UpdateEvent.Noone)]
public class ComponentAnimator : ComponentBase<ComponentAnimatorSettings, ComponentAnimatorData>
{
  public override string NameShort() => "ANIM";

  public override string NameFull() => "Animator";
}
}
