/*
 * One step button of the social quest. FBType is its step number. Init sets the text from the
 * "FB_QUEST_<n>" key. While the step is still open it shows a button that calls back with FBType,
 * and once questStage reaches that step it shows the done flag and the description instead. For
 * example, at stage 1 the buttons for steps 2 and 3 are clickable and step 1 shows as done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;

public class UISuperFriendlyButton : MonoBehaviour
{
    public Text buttonText;
    public Image doneFlag;
    public Button button;
    public int FBType;

    [SerializeField] private Text descriptionText;

    public void Init(Action<int> onClick)
    {
        buttonText.text = Language.Get   ("FB_QUEST_"+FBType.ToString());
        descriptionText.text = Language.Get("FB_QUEST_" + FBType.ToString());
        // Clears old listeners because Init runs on every opening of the quest window, which would
        // otherwise stack callbacks.
        button.onClick.RemoveAllListeners();

        if (UISuperFriendly.QuestStage < FBType)
        {
            doneFlag.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            button.onClick.AddListener(() => onClick(FBType));
            descriptionText.enabled = false;
        }
        else
        {
            button.gameObject.SetActive(false);
            descriptionText.enabled = true;
            doneFlag.gameObject.SetActive(true);
        }
    }
}
