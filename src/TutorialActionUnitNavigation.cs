/// <summary>
/// Sets MoveAroundWithNavigator to UseNavigator on every TownUnit found on the owner's world
/// targets and UI targets, then completes at once. World targets without a view object and any
/// object without a TownUnit are skipped.
/// </summary>
public class TutorialActionUnitNavigation : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Misc/UnitNavigationMode";

    public bool UseNavigator = true;

    protected override void Begin()
    {
        foreach (var target in Owner.Targets)
        {
            if (target.ViewObject == null)
                continue;

            var unit = target.ViewObject.GetComponent<TownUnit>();
            if (unit != null)
            {
                unit.MoveAroundWithNavigator = UseNavigator;
            }
        }

        foreach (var target in Owner.UITargets)
        {
            var unit = target.GetComponent<TownUnit>();
            if (unit != null)
            {
                unit.MoveAroundWithNavigator = UseNavigator;
            }
        }
        Complete();
    }
}
