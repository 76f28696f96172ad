using Mimenia.SDK.Tutorial;

/// <summary>
/// Empties the entity and/or UI target lists, then completes.
/// </summary>
public class TutorialActionClearTarget : TutorialAction
{
    public const string Name = "Targets/Clear";

    public bool ClearEntities = true;
    public bool ClearUIs = true;

    protected override void Begin()
    {
        if (ClearEntities) Owner.Targets.Clear();
        if (ClearUIs) Owner.UITargets.Clear();
        GameCamera.UpdateRestrictions();
        Complete();
    }
}
