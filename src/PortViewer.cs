/*
 * Toggles two groups of scene objects from a boat quest manager's repaired flag, refreshing after
 * each player load and whenever the repaired event fires.
 */
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using UnityEngine;

public class PortViewer : MonoBehaviour
{
    public GameObject[] EnableOnRepair;
    public GameObject[] DisableOnRepair;

    private void Awake()
    {
        QuestManagerBoat.OnRepaired += UpdateStatus;
        Player.OnAfterLoaded += OnLoaded;
    }

    private void OnDestroy()
    {
        QuestManagerBoat.OnRepaired -= UpdateStatus;
        Player.OnAfterLoaded -= OnLoaded;
    }

    // Every load (a new game's too) shows the loaded boat's state.
    private void OnLoaded(Player _player, bool _isFirstLoad)
    {
        UpdateStatus(_player.GetComponent<QuestManagerBoat>());
    }

    /// <summary>
    /// EnableOnRepair objects are shown only when repaired and DisableOnRepair ones only when not;
    /// an object listed in both ends up following the second loop.
    /// </summary>
    private void UpdateStatus(QuestManagerBoat _mng)
    {
        bool repaired = _mng.IsRepaired;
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
