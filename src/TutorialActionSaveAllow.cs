/*
 * Switches game saving on or off by attaching a handler to Player.CanSave that forces the flag to
 * false.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialActionSaveAllow : TutorialAction {

    public const string Name = "Misc/SaveAllow";

    public bool IsAllowed;

    protected override void Begin() {
        // Removing first keeps the handler from stacking when this step runs several times.
        Player.CanSave -= BlockSave;
        if (!IsAllowed) Player.CanSave += BlockSave;
        Complete();
    }

    private static void BlockSave(ref bool _canSave) {
        _canSave = false;
    }

}
