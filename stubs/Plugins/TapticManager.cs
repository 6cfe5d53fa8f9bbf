// Stand-in for the Taptic (haptic feedback) plug-in: no device here, so it records each call.
using System.Collections.Generic;

namespace TapticPlugin
{
    public static class TapticManager
    {
        // Test record: "Impact Light", "Notification Success" in call order.
        public static readonly List<string> calls = new List<string>();

        public static void Impact(ImpactFeedback feedback)
        {
            calls.Add("Impact " + feedback);
        }

        public static void Notification(NotificationFeedback feedback)
        {
            calls.Add("Notification " + feedback);
        }
    }
}
