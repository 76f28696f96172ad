/*
 * A quest button that shows a quest's icon and indicators for new, progressed or done. Init
 * subscribes to quest progress events, removing first so a repeated Init leaves one subscription,
 * and OnDestroy unsubscribes. Clicking hides the new and progress marks and either opens the quest
 * window or, during the hide animation of a completed quest, resets the active quest list. While
 * enabled, a coroutine resets the list whenever the quest is complete, until an animation starts.
 */
using Mimenia.SDK;
using System.Collections.Generic;
using Ext;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

public class UiActiveQuestButton : GUIItem
{
    [SerializeField] private Image image;
    [SerializeField] private Button button;
    [SerializeField] private ResourceIndicator indicatorDone;
    [SerializeField] private ResourceIndicator indicatorUpdate;
    [SerializeField] private GameObject indicatorNew;
    [SerializeField] private GameObject shine;
    private QuestActionsOrder _questActionsOrder;
    public bool currentIsNew;
    public bool isPlayAnim;
    public Animation anim;
    public QuestActionsOrder QuestActionsOrder => _questActionsOrder;

    public void Init(QuestActionsOrder _questActionsOrder, bool isNew)
    {
        CBQuestManager.OnQuestUpdateProgress -= CBQuestManager_OnQuestUpdateProgress;
        CBQuestManager.OnQuestUpdateProgress += CBQuestManager_OnQuestUpdateProgress;

        // isPlayAnim marks a running hide animation; a click, OnDisable and both coroutines clear
        // it.
        isPlayAnim = false;

        image.sprite = _questActionsOrder.OwnerQuest.icon;
        this._questActionsOrder = _questActionsOrder;
        HideAllIndicators();
        currentIsNew = isNew;
        // Done takes precedence over new.
        if (IsComplete())
            ShowDone();
        else if (currentIsNew)
            ShowNew();

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            HideIndicators();
            // A click during the hide animation of a complete quest only resets the list and does
            // not open the quest.
            if (_questActionsOrder.IsComplete && isPlayAnim)
            {
                isPlayAnim = false;
                UIActiveQuest.ResetList();
                return;
            }

            QuestsInterface.Show(_questActionsOrder, true);
        });
    }

    private void HideAllIndicators()
    {
        indicatorNew.gameObject.SetActive(false);
        shine.gameObject.SetActive(false);

        indicatorDone.gameObject.SetActive(false);
        indicatorUpdate.gameObject.SetActive(false);
    }

    private void HideIndicators()
    {
        currentIsNew = false;

        indicatorUpdate.gameObject.SetActive(false);

        indicatorNew.SetActive(false);
        UIActiveQuest.instance.RemoveFromNew(_questActionsOrder.OwnerQuest);
    }

    private void ShowDone()
    {
        indicatorNew.gameObject.SetActive(false);
        UIActiveQuest.instance.RemoveFromNew(_questActionsOrder.OwnerQuest);

        indicatorUpdate.gameObject.SetActive(false);

        indicatorDone.gameObject.SetActive(true);
        indicatorDone.FinalPulseAnimation(0.5f);
        shine.gameObject.SetActive(true);
    }

    private void ShowUpdate()
    {
        indicatorNew.gameObject.SetActive(false);
        UIActiveQuest.instance.RemoveFromNew(_questActionsOrder.OwnerQuest);

        indicatorUpdate.gameObject.SetActive(true);
        indicatorDone.gameObject.SetActive(false);
        indicatorUpdate.FinalPulseAnimation(0.5f);
    }
    private void ShowNew()
    {
        indicatorNew.SetActive(true);
    }

    private bool IsComplete()
    {
        // Complete only when every objective of every action is complete; an order with no actions
        // counts as complete.
        foreach (QuestActions actions in _questActionsOrder.Acts)
        {
            List<QuestActions.Objective> objectives = actions.GetObjectives();
            foreach (QuestActions.Objective objective in objectives)
                if (!objective.IsComplete)
                    return false;
        }

        return true;
    }

    private void CBQuestManager_OnQuestUpdateProgress(QuestActions actions, QuestLogic logic)
    {
        // Only progress on this order's active action updates the indicators.
        if (_questActionsOrder.Active == actions)
        {
            if (IsComplete())
                ShowDone();
            else
                ShowUpdate();
        }
    }

    private void OnEnable()
    {
        StartCoroutine(Check());

    }

    private void OnDisable()
    {
        isPlayAnim = false;
    }
    private void OnDestroy()
    {
        CBQuestManager.OnQuestUpdateProgress -= CBQuestManager_OnQuestUpdateProgress;
    }

    public void HideAnim()
    {
        // Does nothing when inactive or when a hide animation is already running.
        if (!gameObject.activeInHierarchy || isPlayAnim || anim.isPlaying)
            return;

        isPlayAnim = true;
        anim.Play("HideAnimation");
        // Because it is started on the main interface, the end coroutine is not stopped if this
        // button is deactivated.
        UIMainInterface.MainInterface.StartCoroutine(HideAnimEnd());
    }

    public System.Collections.IEnumerator HideAnimEnd()
    {
        yield return new WaitForSeconds(0.5f);
        // After half a second, a puff plays at the nav position under the button's screen point,
        // and then the list is reset.
        ClickerObjectBase.PlayPuff(GameCamera.instance.ScreenPointToNavCoord(RectTransformUtility.WorldToScreenPoint(HUD.Camera, transform.position), GameCamera.CameraActive));
        isPlayAnim = false;
        UIActiveQuest.ResetList();
    }

    private System.Collections.IEnumerator Check()
    {
        // Polls each frame until an animation starts, resetting the list while the quest is
        // complete. It then waits 3 seconds and, if the animation flag is still set, clears it and
        // resets the list.
        while (!isPlayAnim && !anim.isPlaying)
        {
            if (_questActionsOrder != null && _questActionsOrder.IsComplete)
            {
                UIActiveQuest.ResetList();
            }

            yield return null;
        }

        yield return new WaitForSeconds(3f);

        if (isPlayAnim)
        {
            isPlayAnim = false;
            UIActiveQuest.ResetList();
        }
    }

}
