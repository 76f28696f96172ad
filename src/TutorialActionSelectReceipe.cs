/*
 * Makes the production-window object for the configured item the only UI target, then refreshes
 * camera restrictions and completes. The window must already be open so that UIFeedBase can find
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialActionSelectReceipe : TutorialAction {

    public const string Name = "Targets/UISelectReceipe";
    public const string Description = "Указывает рецепт интерфейса в качетсве цели. Окно производства уже должно быть открыто на этот момент";

    public ItemData Data;
    
    protected override void Begin() {
        Owner.UITargets.Clear();
        GameObject go = UIFeedBase.GetItemObject(Data);
        // When no object is found, the UI target list stays empty, but the step still completes.
        if (go == null) { Debug.LogWarning("No recepie for item found! Abort!"); } else { Owner.UITargets.Add(go); }

        GameCamera.UpdateRestrictions();
        Complete();
    }
}
