namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// A step that does something (shows, spawns, targets) and usually completes at once.
    /// </summary>
    public abstract class TutorialAction : TutorialStage
    {
    }
}
