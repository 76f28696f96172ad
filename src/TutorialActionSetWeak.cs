/*
 * Copies the configured IsWeak value onto the owning tutorial and completes at once.
 */
using Mimenia.SDK.Tutorial;

public class TutorialActionSetWeak : TutorialAction {

    public const string Name = "Misc/SetWeak";
    public const string Description = "Слабые туториалы не препятствуют сохранению игры.";
    
    public bool IsWeak = true;
	
	#region Overrides of TutorialAction
    protected override void Begin() { Owner.IsWeak = IsWeak; Complete(); }
	#endregion
}
