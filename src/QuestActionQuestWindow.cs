/*
 * A tutorial step that opens the quest window, but only under a QuestActions root, and it shows
 * that root's orders. While the window is open the step lifts the camera's UI restriction. It
 * completes when the window closes, and End gives the camera back and unsubscribes the close
 * handler.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Открывает запрошеное окно
/// </summary>
public class QuestActionQuestWindow : TutorialAction
{
    public const string Name = "Windows/ShowQuestWindow";

    private QuestsInterface UI;

    protected override void Begin()
    {
        QuestActions questActions = Root as QuestActions;
        // Under any other root the step logs a warning and completes at once, so it never blocks
        // the tutorial.
        if (questActions == null)
        {
            Debug.LogWarning("Cannot open quest window from normal tutorial.");
            Complete();
            return;
        }
        UI = GUIManager.Instance.GetWindow<QuestsInterface>();
        GameCamera.Allow(this, GameCamera.Restrictions.UI);
        UI.OnThisClosed += OnUIClose;
        QuestsInterface.Show(questActions.Orders, false);
    }

    protected override void End()
    {
        GameCamera.Disallow(this);
        if (UI != null)
        {
            UI.OnThisClosed -= OnUIClose;
        }
    }

    void OnUIClose()
    {
        Complete();
    }
}
