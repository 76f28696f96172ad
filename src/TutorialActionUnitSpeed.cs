/*
 * Sets Speed on the TownUnit of every owner world target and UI target, then completes at once.
 * Apply skips null objects and objects without a TownUnit, so mixed target lists do not fail.
 */
using UnityEngine;

public class TutorialActionUnitSpeed : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Misc/UnitSetSpeed";

    public float Speed = 1f;

    protected override void Begin()
    {
        foreach (var target in Owner.Targets)
        {
            Apply(target.ViewGameObject);
        }

        foreach (var target in Owner.UITargets)
        {
            Apply(target);
        }

        Complete();
    }

    private void Apply(GameObject _object)
    {
        var unit = _object != null ? _object.GetComponent<TownUnit>() : null;
        if (unit == null)
            return;
        unit.Speed = Speed;
    }
}
