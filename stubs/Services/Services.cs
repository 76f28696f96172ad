// Stand-in for outside services (ads, analytics, push notifications, the device's licence check): nothing is shown
// or sent, calls are logged; the licence check always refuses.
using System;
using UnityEngine;

namespace Services
{
    public static class Ads
    {
        public static void ShowVideo(string placement, Action<bool> done)
        {
            Debug.Log("Ads.ShowVideo " + placement + ": nothing shown");
            done?.Invoke(false);
        }
    }

    public static class Analytics
    {
        public static void Event(string name, params object[] args) =>
            Debug.Log("Analytics.Event " + name + (args == null || args.Length == 0 ? "" : " " + string.Join(", ", args)));
    }

    public static class Push
    {
        public static void Schedule(string id, int delaySeconds, string text) =>
            Debug.Log("Push.Schedule " + id + " in " + delaySeconds + " s: " + text);
    }

    public static class DeviceLicence
    {
        public static bool IsLegal => false;
    }
}
