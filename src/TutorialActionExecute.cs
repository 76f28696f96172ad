using System;
using Mimenia.SDK.Tutorial;

/// <summary>
/// Runs a piece of code set by a prefab stage, then completes. If the code moves its prefab to
/// another stage, this one has been stopped and its completion is ignored.
/// </summary>
public class TutorialActionExecute : TutorialAction
{
    public const string Name = "Misc/Execute";

    [NonSerialized]
    public Action Action;

    protected override void Begin()
    {
        if (Action != null) Action();
        Complete();
    }
}
