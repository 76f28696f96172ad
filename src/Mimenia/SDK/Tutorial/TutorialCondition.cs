namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// A step that waits until something happens in the game.
    /// </summary>
    public abstract class TutorialCondition : TutorialStage
    {
    }
}
