// Stand-in for the Taptic (haptic feedback) plug-in: no device here, so it records and prints each call.
using System.Collections.Generic;
using UnityEngine;

namespace TapticPlugin
{
    public static class TapticManager
    {
        // Test record: "Impact Light", "Notification Success" in call order.
        public static readonly List<string> calls = new List<string>();

        public static void Impact(ImpactFeedback feedback)
        {
            calls.Add("Impact " + feedback);
            Debug.Log("Taptic: impact " + feedback);
        }

        public static void Notification(NotificationFeedback feedback)
        {
            calls.Add("Notification " + feedback);
            Debug.Log("Taptic: notification " + feedback);
        }
    }
}
