/*
 * Shows a standard icon bubble, or a custom bubble when one is set, over entity targets first and
 * then over UI targets. With FirstTargetOnly, only the first usable target gets a bubble. The step
 * always completes immediately.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionShowBubble : TutorialAction {

    public const string Name = "Visual/Bubble";

    [Tooltip("Иконка для показа стандартного иконного пузырька")]
    public Sprite Icon = null;

    [Header("Нестандартный пузырек. Icon игнорируются когда он указан")]
    public Bubble CustomBubble = null;
    [Tooltip("Время жизни пузырька")]
    public float Time = 5f;
    [Tooltip("Если не проставлена - иконки появяться над всеми указанными целями")]
    public bool FirstTargetOnly = true;
    #region Overrides of TutorialAction
    protected override void Begin() {
        foreach (EntityBase eb in Owner.Targets) {
            // Null entities and entities without a view object are skipped and do not count as the
            // first target.
            if (eb == null || eb.ViewObject == null) continue;
            ApplyBubble(eb.ViewObjectTransform);
            if (FirstTargetOnly) { Complete(); return; }
        }
        // In first-only mode, UI targets are reached only when no entity target received a bubble.
        foreach (GameObject uo in Owner.UITargets) {
            ApplyBubble(uo.transform);
            if (FirstTargetOnly) { Complete(); return; }
        }
        Complete();
    }

    private void ApplyBubble(Transform target) {
        // The standard bubble receives its lifetime through ShowIcon. The custom group is removed
        // by Unity's delayed Destroy after Time seconds.
        if (CustomBubble == null) { Bubbles.ShowIcon(Bubbles.GetBubbleNode(target), Icon, Time); }
        else {
            BubbleGroup bg = Bubbles.ShowCustom(Bubbles.GetBubbleNode(target), Bubbles.BPrefab(CustomBubble.gameObject));
            GameObject.Destroy(bg.gameObject, Time);
        }
    }
    #endregion
}
