/*
 * Completes the step on the first click that GameCamera reports, whatever transform was clicked.
 * It subscribes to GameCamera.OnClick in Begin and unsubscribes in End.
 */
using Mimenia.SDK.Tutorial;
using Transform = UnityEngine.Transform;

public class TutorialConditionAnyclick : TutorialCondition
{
    public const string Name = "Conditions/AnyClick";
    public const string Description = "Срабатывает при любом клике";

    public TutorialConditionAnyclick()
    {
    }

    protected override void Begin()
    {
        GameCamera.OnClick += OnClick;
    }

    void OnClick(Transform obj)
    {
        Complete();
    }

    protected override void End()
    {
        GameCamera.OnClick -= OnClick;
    }
}
