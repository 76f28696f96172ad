/*
 * Replaces the UI targets with the configured GameObjects, refreshes camera restrictions and
 * completes immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialActionSetUITarget : TutorialAction {

    public const string Name = "Targets/UISelect";
    public const string Description = "Указывает элемент интерфейса в качетсве цели.";
    
    public GameObject[] Data = new GameObject[1];

    protected override void Begin() {
        Owner.UITargets.Clear();
        // Entries are added as they are, so an unassigned slot in Data goes into the list as null.
        Owner.UITargets.AddRange(Data);
        GameCamera.UpdateRestrictions();
        Complete();
    }
}
