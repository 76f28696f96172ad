/*
 * Opens the training-animation window with the chosen animation and limits input to its OK button.
 * The step completes when the window reports that it has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Tutorial;

public class TutorialActionShowAnimation : TutorialAction {

    public const string Name = "Windows/ShowAnimation";
    public const string Description = "Открывает окно с анимацией.";
    
    [Tooltip("Тип анимации")]
    public TraningAnimationEnum typeAnim;
	
	#region Overrides of TutorialAction
    protected override void Begin() {
        // The restriction is registered under this action; End releases it with Disallow.
        GameCamera.Allow(this, GameCamera.Restrictions.None, null, UITraningAnim.instance.okButton.gameObject);
        UITraningAnim.instance.PlayAnim(typeAnim);
        UITraningAnim.instance.OnThisClosed += Complete;
    }

    // The lock on everything but the OK button ends with the step.
    protected override void End() {
        // Unsubscribing keeps a later close of the shared window from completing this step again.
        UITraningAnim.instance.OnThisClosed -= Complete;
        GameCamera.Disallow(this);
    }
	#endregion
}
