using System;

namespace Mimenia.SDK.Tutorial
{
    /// <summary>
    /// The runner at the top of a stage tree; stages use it as the key of what they leave behind
    /// (arrows, spawned objects, stored targets) and clean up when it stops.
    /// </summary>
    public interface ITutorialStageController
    {
        event Action<ITutorialStageController> OnStopEvent;
    }
}
