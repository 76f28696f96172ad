/*
 * Fills one row of a quest window from an objective: its icon, description, a progress count, and
 * either a done mark or an info button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;

public class QuestLine : GUIItem
{
    [SerializeField] private Image itemImage;
    [SerializeField] private Text itemProgress;
    [SerializeField] private Text itemDescription;
    [SerializeField] private Button infoButton;
    [SerializeField] private Image okImage;

    internal void Init(QuestActions.Objective obj)
    {
        itemImage.sprite = obj.Icon;
        // A missing sprite gets a fully transparent tint, so the empty Image draws nothing instead
        // of a white box.
        itemImage.color = itemImage.sprite == null ? new Color(0f, 0f, 0f, 0f) : Color.white;
        itemDescription.text = obj.Text;

        // Rows are reused for other objectives, so the earlier listener is dropped before a new
        // one may be added.
        infoButton.onClick.RemoveAllListeners();
        if (obj.IsComplete)
        {
            // A complete objective shows its maximum on both sides, whatever Progress holds, and
            // hides the info button.
            itemProgress.text = obj.MaxProgress + "/" + obj.MaxProgress;
            okImage.enabled = true;
            infoButton.gameObject.SetActive(false);
        }
        else
        {
            itemProgress.text = obj.Progress + "/" + obj.MaxProgress;
            okImage.enabled = false;
            infoButton.gameObject.SetActive(true);
            infoButton.onClick.AddListener(() =>
            {
                // The info button closes every window before the objective shows itself.
                GUIManager.Instance.CloseAllWindows(false);
                obj.Show();
            });
        }
    }
}
