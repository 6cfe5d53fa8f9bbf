// Stand-in support (no real plug-in): the hidden frame runner that drives the plug-in stand-ins (tweens, "a frame later" answers).
using System;
using System.Collections;
using UnityEngine;

internal sealed class PluginRunner : MonoBehaviour
{
    static PluginRunner instance;

    // Created lazily and re-created if it was destroyed.
    static PluginRunner Get()
    {
        if (instance == null)
        {
            var go = new GameObject("PluginStandIns");
            UnityEngine.Object.DontDestroyOnLoad(go);
            instance = go.AddComponent<PluginRunner>();
        }
        return instance;
    }

    internal static void Ensure()
    {
        Get();
    }

    // Runs a routine on the runner (frame steps via `yield return null`).
    internal static void Run(IEnumerator routine)
    {
        Get().StartCoroutine(routine);
    }

    // Runs the action on the next frame.
    internal static void NextFrame(Action action)
    {
        Run(Delayed(action));
    }

    static IEnumerator Delayed(Action action)
    {
        yield return null;
        action();
    }

    void Update()
    {
        Go.Step(Time.deltaTime);
    }
}
