/*
 * Shows the app rating prompt. LoadData opens the window and binds the vote and report buttons.
 * Voting runs the caller's callback, opens the app's store link and closes the window. The window
 * also closes itself whenever a tutorial opens, and Show skips it while a cutscene is active.
 */
using Mimenia.SDK;
using Mimenia.SDK.Config;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIVoteInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button reportButton;
    [SerializeField]
    private Button voteButton;
    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() => Close());
        // The subscription is removed in OnClose, so a closed window does not react to tutorials.
        UITutorialInterface.onTutorialOpen += OnTutorialOpen;
    }

    private void OnTutorialOpen(WindowBase obj)
    {
        Close();
    }

    public override void OnClose()
    {
        UITutorialInterface.onTutorialOpen -= OnTutorialOpen;

        // Every button listener is cleared, so each LoadData starts from a clean set of handlers.
        closeButton.onClick.RemoveAllListeners();
        voteButton.onClick.RemoveAllListeners();
        reportButton.onClick.RemoveAllListeners();
    }

    public void LoadData(Action Vote)
    {
        // Open runs before the listeners are added, because OnOpen wires only the close button and
        // LoadData binds the vote and report buttons.
        Open();
        voteButton.onClick.AddListener(() =>
        {
            Vote();
            NativeTools.OpenURL(BundleManager.AppLink());
            Close();
        });
       
         reportButton.onClick.AddListener(() => UISettingsInterface.MakeReport(null));
    }

    public static void Show(Action Vote)
    {
        if (!QuestActions.IsCutsceneActive())
        {
            GUIManager.Instance.GetWindow<UIVoteInterface>().LoadData(Vote);
        }
    }
}
