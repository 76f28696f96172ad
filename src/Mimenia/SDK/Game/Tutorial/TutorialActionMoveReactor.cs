namespace Mimenia.SDK.Game.Tutorial
{
    /// <summary>
    /// A unit that a tutorial moves around: told when the tutorial takes over its movement and when
    /// it gives it back.
    /// </summary>
    public interface TutorialActionMoveReactor
    {
        void TutorialMoveBegin();
        void TutorialMoveEnd();
    }
}
