using Mimenia.SDK.Tutorial;

/// <summary>
/// Включает стрелочки для текущего обучения
/// </summary>
public class QuestActionsArrowsEnable : TutorialAction
{
    public const string Name = "Misc/ArrowsEnable";
    public bool IsVisible = true;
    protected override void Begin()
    {
        // The visibility applies to the arrows of the whole Root tutorial, not only to this
        // action.
        FloatingGUI.SetVisible(Root, IsVisible);
        Complete();
    }
}
