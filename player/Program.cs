using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads scene 0, runs frames at about 30 a second and carries out typed commands,
/// one per line: wait SECONDS, click PATH [X Y], press PATH, release PATH, key KEY, type PATH TEXT,
/// print PATH, focus false|true, quit. While the app is away (focus false) no frames run.
/// </summary>
public static class Player
{
    public const float FrameTime = 1f / 30f;

    /// <summary>True between focus false and focus true: the device runs no frames for a backgrounded app.</summary>
    static bool away;

    public static void Main()
    {
        BlockingCollection<string> input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                input.Add(line);
            input.Add("quit");
        }) { IsBackground = true }.Start();

        Start();
        while (true)
        {
            if (away)
                Thread.Sleep((int)(FrameTime * 1000));
            else
                Frame();
            if (!input.TryTake(out string command))
                continue;
            Console.WriteLine("> " + command);
            if (command.Trim() == "quit")
            {
                Quit();
                return;
            }
            Run(command, seconds =>
            {
                if (away)
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                for (int i = 0; !away && i < seconds / FrameTime; i++)
                    Frame();
            });
        }
    }

    static void Frame()
    {
        EngineLoop.Step(FrameTime);
        Thread.Sleep((int)(FrameTime * 1000));
    }

    /// <summary>Registers the scenes and loads the splash, as the device does at launch.</summary>
    public static void Start()
    {
        away = false;
        GameScenes.Register();
        SceneManager.LoadScene(0);
        EngineLoop.SendApplicationFocus(true);
        EngineLoop.SendApplicationPause(false);
    }

    public static void Quit()
    {
        EngineLoop.SendApplicationFocus(false);
        EngineLoop.SendApplicationPause(true);
        EngineLoop.SendApplicationQuit();
    }

    /// <summary>
    /// Carries out one typed command; wait runs frames through the given action. A wrong command
    /// (no such object, not a gun, a bad number or key) prints why and changes nothing.
    /// </summary>
    public static void Run(string command, Action<float> wait)
    {
        try
        {
            RunCommand(command, wait);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
        {
            Console.WriteLine(e.Message);
        }
    }

    static void RunCommand(string command, Action<float> wait)
    {
        string[] parts = command.Trim().Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                wait(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(arg);
                break;
            case "press":
                Touchable(arg).press();
                break;
            case "release":
                Touchable(arg).release();
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                break;
            case "type":
                string[] field = arg.Split(' ', 2);
                InputField input = Find(field[0]).GetComponent<InputField>() ?? throw new ArgumentException(field[0] + " is not an input field");
                input.text = field.Length > 1 ? field[1] : "";
                break;
            case "print":
                Print(Find(arg).transform, "");
                break;
            case "focus":
                bool focus = bool.Parse(arg);
                away = !focus;
                EngineLoop.SendApplicationFocus(focus);
                EngineLoop.SendApplicationPause(!focus);
                break;
            case "":
                break;
            default:
                Console.WriteLine("Unknown command: " + parts[0]);
                break;
        }
    }

    /// <summary>Finds an object by its path from a root, e.g. Canvas/Lines/Line_Gun.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        foreach (GameObject root in EngineLoop.RootObjects().Where(g => g.name == parts[0]))
        {
            Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            if (found != null)
                return found.gameObject;
        }
        throw new ArgumentException("No object at " + path);
    }

    static (Action press, Action release) Touchable(string path)
    {
        if (GameScenes.Touchables.TryGetValue(Find(path), out var touch))
            return touch;
        throw new ArgumentException(path + " is not a gun");
    }

    /// <summary>Clicks a button, or a pointer-click handler at an optional screen point "PATH X Y".</summary>
    public static void Click(string arg)
    {
        string[] parts = arg.Split(' ');
        GameObject go = Find(parts[0]);
        if (parts.Length == 3)
            Input.mousePosition = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0);
        if (!go.activeInHierarchy)
        {
            Console.WriteLine(parts[0] + " is not active");
            return;
        }
        Button button = go.GetComponent<Button>();
        if (button != null)
        {
            if (button.interactable)
                button.onClick.Invoke();
            else
                Console.WriteLine(parts[0] + " is not interactable");
        }
        foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(null) { position = Input.mousePosition });
    }

    static void Print(Transform t, string indent)
    {
        GameObject go = t.gameObject;
        string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>()?.text;
        Button button = go.GetComponent<Button>();
        ParticleSystem particles = go.GetComponent<ParticleSystem>();
        Animator animator = go.GetComponent<Animator>();
        Image image = go.GetComponent<Image>();
        Console.WriteLine(indent + go.name + (go.activeInHierarchy ? "" : " (inactive)") + (button != null && !button.interactable ? " (not interactable)" : "")
            + (particles != null && particles.playCount > 0 ? " (played " + particles.playCount + ")" : "")
            + (animator != null && animator.played.Count > 0 ? " (animated " + string.Join(", ", animator.played) + ")" : "")
            + (image != null ? " (#" + ColorUtility.ToHtmlStringRGB(image.color) + (image.sprite != null ? ", sprite " + image.sprite.name : "") + ")" : "")
            + (text != null ? ": " + text : ""));
        foreach (Transform child in t)
            Print(child, indent + "  ");
    }
}
