/*
 * Waits for the current animation on the first target that has an Animator, checking world targets
 * before UI targets, and then completes. Only that first Animator is waited on. With none found,
 * it completes at once.
 */
using System.Collections;
using UnityEngine;

public class TutorialActionWaitForAnim : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Visual/WaitForAnim";

    protected override void Begin()
    {
        foreach (var target in Owner.Targets)
        {
            var anim = target.GetViewComponentInChildren<Animator>();
            if (anim != null)
            {
                StartCoroutine(WaitForAnim(anim));
                return;
            }
        }
        foreach (var target in Owner.UITargets)
        {
            var anim = target.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                StartCoroutine(WaitForAnim(anim));
                return;
            }
        }

        Complete();
    }

    private IEnumerator WaitForAnim(Animator _anim)
    {
        // Waits one frame so the Animator reports the state that was just entered.
        yield return null;
        var state = _anim.GetCurrentAnimatorStateInfo(0);
        // Remaining time is length × (1 − normalizedTime): a 2 s clip at 0.25 waits 1.5 s.
        yield return new WaitForSeconds(state.length * (1f - state.normalizedTime));
        Complete();
    }
}
