/*
 * When the orders window exists, optionally adds its send button to the UI targets without
 * clearing the ones already there. Otherwise it completes without changing anything.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialActionTargetUIOrders : TutorialAction {

    public const string Name = "CB/TargetUIOrders";
    
    public bool SendButton;

    protected override void Begin() {
        UIOrdersInterface orders = GUIManager.Instance.GetWindow<UIOrdersInterface>();
        if (orders == null) { Complete(); return; }

        if (SendButton) { Owner.UITargets.Add(orders.detailPanel.sendButton.gameObject); }
        GameCamera.UpdateRestrictions();
        Complete();
    }
}
