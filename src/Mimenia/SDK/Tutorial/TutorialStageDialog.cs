/*
 * Shows a tutorial dialog window and decides when the step completes. It completes right away when
 * HideNextButton or DoNotWait is set, and otherwise when the player presses Next or closes the
 * window. If any window is open or queued, showing is put off until a window other than the
 * tutorial one closes. End releases the camera lock and every handler the step registered.
 * TutorialStageDialogClose only hides that window and completes.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using Mimenia.SDK.Actions;

namespace Mimenia.SDK.Tutorial
{
    [System.Serializable]
    public class TutorialStageDialog : TutorialAction
    {
        public const string Name = "Windows/Dialog";

        public const string Description = "Отображает диалоговое окно.";

        [Tooltip("Если задано, то кнопка Продолжить будет скрыта, туториал сразу перейдет к следующему шагу, и окно останется открытым")]
        public bool HideNextButton;

        [Tooltip("Позиция окна диалога на экране")]
        public UITutorialInterface.TutorialPosition Position;

        public StringLocale Text = new StringLocale(string.Empty);

        [Tooltip("Не ждать пока пользователь нажмёт на кнопку - сразу переходить к следующему этапу. Кнопка остается только чтобы закрыть окно.")]
        public bool DoNotWait;

        [Tooltip("Закрывает окно на клик в любое место, а не только кнопку далее")]
        public bool CloseOnAnyClick;

        [HideInInspector]
        public GameObject SpeakerObject;

        protected override string Autoname()
        {
            return _StringLocale.IsAssigned(Text) ? "Dialog: " + Text.Tag : base.Autoname();
        }

        /// <summary>
        /// Only a dialog that holds the step until the player clicks costs 1; the two modes that
        /// complete at once cost 0.
        /// </summary>
        public override int GetCost()
        {
            return HideNextButton || DoNotWait ? 0 : 1;
        }

        protected override void Begin()
        {
            if (GUIManager.Instance.AnyWindowsOpened(true) || GUIManager.Instance.AnyInQueue())
            {
                // Removing before adding keeps a single subscription if Begin runs again while the
                // step is still waiting.
                GUIManager.OnWindowClosed -= ShowDialog;
                GUIManager.OnWindowClosed += ShowDialog;
            }
            else
            {
                ShowDialog();
            }
        }

        private void ShowDialog(WindowBase window)
        {
            // Closing the tutorial window itself does not trigger a show, and a step that has
            // already completed does not show again.
            if (!(window is UITutorialInterface) && !IsComplete)
            {
                ShowDialog();
            }
        }

        private void ShowDialog()
        {
            // With no speaker assigned, the first character prefab is stored, so later shows reuse
            // it.
            SpeakerObject = SpeakerObject ?? CharacterPrefabs.Instance.Prefabs[0].Prefab;

            // Hide & next button
            if (!HideNextButton)
            {
                // With DoNotWait no callback is passed, so the button only closes the window and
                // the step completes on the next line.
                UITutorialInterface.Show(Text, DoNotWait ? (System.Action) null : OnNext, Position, DoNotWait, SpeakerObject, CloseOnAnyClick);
                if (DoNotWait)
                {
                    Complete();
                    return;
                }

                // Closing the window by any means also completes the step, not only the Next
                // button.
                GUIManager.Instance.GetWindow<UITutorialInterface>().OnThisClosed += OnNext;
                // The camera lock leaves only the Next button usable until End calls Disallow.
                GameCamera.Allow(this, GameCamera.Restrictions.None, null, UITutorialInterface.NextButton.gameObject);
                return;
            }

            // No callback and no close-on-click are passed, so the window stays open after the
            // step completes.
            UITutorialInterface.Show(Text, null, Position, false, SpeakerObject, false);
            Complete();
        }

        private void OnNext()
        {
            Complete();
        }

        protected override void End()
        {
            // Releases the camera lock and the close handlers even when the step ended without a
            // click.
            GameCamera.Disallow(this);
            GUIManager.Instance.GetWindow<UITutorialInterface>().OnThisClosed -= OnNext;
            GUIManager.OnWindowClosed -= ShowDialog;
        }
    }
}

public class TutorialStageDialogClose : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Windows/DialogClose";
    public const string Description = "Скрывает окно диалогов.";

    [System.NonSerialized]
    public bool Weak = false;

    protected override void Begin()
    {
        // Weak is non-serialized and false unless code sets it, and it is passed to Hide
        // unchanged.
        UITutorialInterface.Hide(Weak);
        Complete();
    }
}
