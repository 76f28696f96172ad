using Mimenia.SDK.Tutorial;

/// <summary>
/// Moves the camera to the first target entity that has a view, then completes.
/// </summary>
public class TutorialActionCameraMove : TutorialAction
{
    public const string Name = "Visual/CameraMove";

    protected override void Begin()
    {
        foreach (var target in Owner.Targets)
        {
            if (target == null || target.ViewObject == null) continue;
            GameCamera.instance.Show(target.ViewObjectWorldPosition);
            break;
        }
        Complete();
    }
}
