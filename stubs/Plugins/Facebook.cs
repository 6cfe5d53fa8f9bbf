// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): initialises at once and records app events.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public class LoggedEvent
        {
            public string logEvent;
            public float? valueToSum;
            public Dictionary<string, object> parameters;
        }

        // Test records.
        public static readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();
        public static int activations;

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            activations++;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            loggedEvents.Add(new LoggedEvent { logEvent = logEvent, valueToSum = valueToSum, parameters = parameters });
            Debug.Log("Facebook: event " + logEvent);
        }
    }
}
