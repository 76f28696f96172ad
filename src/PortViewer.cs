using Mimenia.SDK.Quests;
using UnityEngine;

public class PortViewer : MonoBehaviour
{
    public GameObject[] EnableOnRepair;
    public GameObject[] DisableOnRepair;

    private void Awake()
    {
        // Scenery changes only when OnRepaired fires; nothing here sets it at startup.
        QuestManagerBoat.OnRepaired += UpdateStatus;
    }

    private void UpdateStatus(QuestManagerBoat _mng)
    {
        bool repaired = _mng.IsRepaired;
        // The two lists always get opposite states.
        foreach (GameObject go in EnableOnRepair)
        {
            go.SetActive(repaired);
        }
        foreach (GameObject go in DisableOnRepair)
        {
            go.SetActive(!repaired);
        }
    }
}
