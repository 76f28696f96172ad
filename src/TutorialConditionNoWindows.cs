/*
 * Completes once GUIManager reports no open windows, queried with argument true. This is checked
 * at once in Begin; if windows are open, it is checked again after each window closes until it
 * holds. End unsubscribes.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialConditionNoWindows : TutorialCondition
{
    public const string Name = "Conditions/NoWindowsOpened";

    protected override void Begin()
    {
        if(!GUIManager.Instance.AnyWindowsOpened(true))
        {
            Complete();
        }
        else
        {
            GUIManager.OnWindowClosed += Try;
        }
    }

    protected override void End()
    {
        GUIManager.OnWindowClosed -= Try;
    }

    void Try(WindowBase _windowBase)
    {
        if(!GUIManager.Instance.AnyWindowsOpened(true))
        {
            Complete();
        }
    }
}
