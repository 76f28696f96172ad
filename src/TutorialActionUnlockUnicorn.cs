/// <summary>
/// Unlocks the unicorn's position through EntityUnicorn and completes in the same call.
/// </summary>
public class TutorialActionUnlockUnicorn : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Entities/UnlcokUnicorn";

    protected override void Begin()
    {
        EntityUnicorn.UnlockPosition();
        Complete();
    }
}
