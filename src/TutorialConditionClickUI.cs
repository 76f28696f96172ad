/*
 * Completes when one specific Button is clicked. Begin allows input only on that button's object
 * and listens to its onClick. End removes the listener, then revokes the allowance registered
 * under this.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine.UI;

public class TutorialConditionClickUI : TutorialCondition
{
    public const string Name = "Conditions/UIClicked";
    public const string Description = "Срабатывает при нажатии на определенный объект";

    public Button UIElement;

    public TutorialConditionClickUI()
    {
    }

    protected override void Begin()
    {
        // The allowance is keyed by this, so Disallow(this) in End removes exactly this entry.
        GameCamera.Allow(this, GameCamera.Restrictions.None, null, new[] { UIElement.gameObject });
        UIElement.onClick.AddListener(UIClicked);
    }

    protected override void End()
    {
        UIElement.onClick.RemoveListener(UIClicked);
        GameCamera.Disallow(this);
    }

    void UIClicked()
    {
        Complete();
    }
}
