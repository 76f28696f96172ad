/*
 * Completes when the FlyingShip singleton reports that the ship has returned. It subscribes in
 * Begin and unsubscribes in End on the same instance.
 */
using Mimenia.SDK.Tutorial;

public class TutorialConditionShipReturn : TutorialCondition
{
    public const string Name = "Conditions/ShipReturn";

    protected override void Begin()
    {
        FlyingShip.instance.OnShipReturn += OnShipReturn;
    }

    protected override void End()
    {
        FlyingShip.instance.OnShipReturn -= OnShipReturn;
    }

    void OnShipReturn()
    {
        Complete();
    }
}
