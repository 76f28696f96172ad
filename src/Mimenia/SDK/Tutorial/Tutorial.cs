using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// A tutorial the game plays to teach the player; while it plays, saving waits unless it is
    /// weak, and every finished play is counted by Tutorials.
    /// </summary>
    public class Tutorial : TutorialBase
    {
        protected override void OnStarted()
        {
            Player.CanSave -= BlockSave;
            Player.CanSave += BlockSave;
        }

        protected override void OnStopped(bool _completed)
        {
            Player.CanSave -= BlockSave;
            Tutorials.Ended(this, _completed);
        }

        private void BlockSave(ref bool _canSave)
        {
            if (!IsWeak) _canSave = false;
        }
    }
}
