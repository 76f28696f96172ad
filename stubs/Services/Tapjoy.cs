// Stand-in for the Tapjoy SDK: the offer wall is not shown, the call is logged.
using System;
using UnityEngine;

public static class Tapjoy
{
    public static void ShowOffers() => Debug.Log("Tapjoy.ShowOffers: nothing shown");
}
