/// <summary>
/// Completes after Seconds; the autoname appends the delay, so a 1-second wait reads "… for 1
/// seconds".
/// </summary>
public class TutorialActionWait : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Misc/Wait";

    public float Seconds = 1f;

    protected override string Autoname()
    {
        return base.Autoname() + " for " + Seconds + " seconds";
    }

    protected override void Begin()
    {
        CompleteDelayed(Seconds);
    }
}
