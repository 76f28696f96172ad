using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Waits until the player taps one of the target entities. With HighPriority only the targets
/// take input meanwhile; otherwise the camera keeps the limits it already has.
/// </summary>
public class TutorialStageClickEntity : TutorialStage
{
    public const string Name = "Conditions/ClickEntity";

    public bool HighPriority = true;

    public override int GetCost()
    {
        return 1;
    }

    protected override void Begin()
    {
        if (Owner.Targets.Count == 0)
        {
            Debug.LogError("No targets selected. Nothing to click");
            Complete();
            return;
        }
        if (HighPriority) GameCamera.Allow(this, GameCamera.Restrictions.None, Owner.Targets);
        GameCamera.OnClick += OnClick;
    }

    protected override void End()
    {
        GameCamera.OnClick -= OnClick;
        GameCamera.Disallow(this);
    }

    private void OnClick(Transform _clicked)
    {
        var view = _clicked != null ? _clicked.GetComponentInParent<EntityView>() : null;
        if (view != null && Owner.Targets.Contains(view.Entity)) Complete();
    }
}
