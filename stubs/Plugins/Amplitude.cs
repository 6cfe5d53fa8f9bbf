// Stand-in for the Amplitude analytics SDK: records the events it is given.
using System.Collections.Generic;
using UnityEngine;

public class Amplitude
{
    public static Amplitude Instance { get; } = new Amplitude();

    // Test records: the key given to init, and each event with its properties (null when none).
    public string apiKey;
    public readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents =
        new List<KeyValuePair<string, IDictionary<string, object>>>();

    public void init(string apiKey)
    {
        this.apiKey = apiKey;
    }

    public void logEvent(string eventName)
    {
        logEvent(eventName, null);
    }

    public void logEvent(string eventName, IDictionary<string, object> eventProperties)
    {
        loggedEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, eventProperties));
        Debug.Log("Amplitude: event " + eventName);
    }
}
