// Stand-in for the Tenjin attribution SDK: getInstance returns a client that records and prints its calls.
using System.Collections.Generic;
using UnityEngine;

public static class Tenjin
{
    // Test record: "getInstance <key>", "Connect" in call order.
    public static readonly List<string> calls = new List<string>();

    public static BaseTenjin getInstance(string apiKey)
    {
        calls.Add("getInstance " + apiKey);
        Debug.Log("Tenjin: instance for " + apiKey);
        return new BaseTenjin();
    }
}

public class BaseTenjin
{
    public void Connect()
    {
        Tenjin.calls.Add("Connect");
        Debug.Log("Tenjin: connect");
    }
}
