/*
 * Shows the prince's sword once a given quest is complete. The quest is checked on Awake against
 * the current player's quests, and the sword is switched on when the completion event reports the
 * same quest id. It is never switched off here.
 */
using UnityEngine;

public class Prince : MonoBehaviour
{
    [SerializeField] private GameObject sword;
    [SerializeField] private QuestData neededQuest;

    void Awake()
    {
        CBQuestManager.OnQuestComplete += OnQuestComplete;
        sword.SetActive(Mimenia.SDK.Player.Current.Quests.IsComplete(neededQuest));
    }

    private void OnDestroy()
    {
        CBQuestManager.OnQuestComplete -= OnQuestComplete;
    }

    void OnQuestComplete(QuestActionsOrder _order)
    {
        if (_order.OwnerQuest.id == neededQuest.id) sword.SetActive(true);
    }

}
