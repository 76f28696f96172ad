using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Points at the targets for the root: an arrow over the first entity, a hand moving from the
/// first UI target to the first entity, or nothing. It completes at once; the pointer stays until
/// it is hidden or the root stops.
/// </summary>
public class TutorialActionArrow : TutorialAction
{
    public const string Name = "Visual/Arrow";

    public enum Mode
    {
        FirstEntity,
        UI2Entity,
        Hide
    }

    public Mode ArrowMode;
    public Vector2 Side = Vector2.up;

    public TutorialActionArrow Set(Mode _mode, Vector2 _side)
    {
        ArrowMode = _mode;
        Side = _side;
        return this;
    }

    protected override void Begin()
    {
        FloatingGUI.Hide(Root);
        var entity = Owner.Targets.Count > 0 ? Owner.Targets[0] : null;
        Transform entityTransform = entity != null && entity.ViewObject != null ? entity.ViewObjectTransform : null;
        switch (ArrowMode)
        {
            case Mode.FirstEntity:
                if (entityTransform != null) FloatingGUI.ArrowShow(Root, entityTransform, Side);
                break;
            case Mode.UI2Entity:
                var ui = Owner.UITargets.Count > 0 ? Owner.UITargets[0] : null;
                if (ui != null && entityTransform != null)
                {
                    FloatingGUI.HandBegin(Root, ui.transform, Easing.easeInOutBack);
                    FloatingGUI.HandAppend(Root, entityTransform);
                }
                break;
        }
        Complete();
    }
}
