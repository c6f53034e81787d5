// The start: does the engine's part for the cross-promotion scripts. It builds in code the scene they expect,
// runs the engine stand-in's player loop and turns typed lines into clicks, touches, keys and waits.
using System;
using System.Linq;
using UnityEngine;

public static class Example
{
    /// <summary>
    /// Each name is both the name and the tag of one button in a column at x 3; entry i sits at y
    /// 2.5 - 0.5i, so Face, the last one, lands at y -0.5.
    /// </summary>
    static readonly string[] Categories = { "All", "Adult", "3D", "Games", "Coloring", "Children", "Face" };
    /// <summary>
    /// Scene roots handed to every button that Button builds, so BuildScene assigns them before its
    /// first Button call.
    /// </summary>
    static GameObject crossPromo, askPlatform;

    public static void Main()
    {
        BuildScene();
        string line;
        // Stops at the end of input, or once a script has called Application.Quit, which the stub
        // records in calls.
        while (!Application.calls.Contains("Quit") && (line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void BuildScene()
    {
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        crossPromo = new GameObject("CrossPromo");
        askPlatform = new GameObject("AskPlatform");
        Add("_FEATUREDTEXT", crossPromo, -1, 2.2f).AddComponent<TextMesh>();
        Button("_DISMISS", "Dismiss", crossPromo, -1, 3.3f, 2);
        for (int i = 0; i < Categories.Length; i++)
            Button(Categories[i], Categories[i], crossPromo, 3, 2.5f - 0.5f * i, 1.2f);
        Button("ResetPP", "ResetPP", crossPromo, 3, -1, 1.2f);
        Button("Android", "Android", askPlatform, 1.2f, 1, 1.2f);
        Button("Amazon", "Amazon", askPlatform, 1.2f, 0, 1.2f);

        // Template for one app bar: because it is marked isPrefab, the stub treats this root and
        // its children as dead, so Find, raycasts and frames skip them until Instantiate copies
        // the template and clears the flag on the copy.
        GameObject bar = Add("AppBarPrefab", null, 0, 0);
        bar.isPrefab = true;
        Add("Image", bar, -0.8f, 0).AddComponent<Renderer>();
        Add("Title", bar, 0, 0.1f).AddComponent<TextMesh>();
        Add("Description", bar, 0, -0.1f).AddComponent<TextMesh>();
        Button("AppBar", "Untagged", bar, 0, 0, 2);
        // The list script gets the bar template and the platform prompt through these two fields.
        CrossPromoGetInfo list = Add("AppList", crossPromo, 0, 0).AddComponent<CrossPromoGetInfo>();
        list.BarPrefab = bar.transform;
        list.AskPlatform = askPlatform;

        Box("FireButton", "FireTouch", null, 1.2f, -1.5f, 1.2f);
        Add("Gun", null, 0, 0).AddComponent<Fire>();
        Box("Draggable", "Untagged", null, 1.2f, -2.5f, 1).AddComponent<MoveScript>();
        // Five frames let every script's Start and first Updates run before the first command.
        Frames();
    }

    static GameObject Add(string name, GameObject parent, float x, float y)
    {
        var obj = new GameObject(name);
        // The parent goes first because the stub stores position relative to the parent; setting
        // the position before the parent would shift the child by the parent's offset.
        obj.transform.parent = parent?.transform;
        obj.transform.position = new Vector3(x, y, -5);
        return obj;
    }

    static GameObject Box(string name, string tag, GameObject parent, float x, float y, float width)
    {
        GameObject box = Add(name, parent, x, y);
        box.tag = tag;
        box.AddComponent<Collider>().size = new Vector3(width, 0.4f, 0.2f);
        return box;
    }

    static void Button(string name, string tag, GameObject parent, float x, float y, float width)
    {
        var control = Box(name, tag, parent, x, y, width).AddComponent<CrossPromoTouchControl>();
        control.CrossPromoScene = crossPromo;
        control.AskPlatformScene = askPlatform;
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // Switches on the verb plus the word count, so click 400 300 becomes click 3; a wrong
            // count or an unknown verb falls to default and is reported as not a command.
            switch (words.Length > 0 ? words[0] + " " + words.Length : "")
            {
                case "click 3":
                    Mouse(Point(words, 1), Point(words, 1));
                    break;
                case "drag 5":
                    Mouse(Point(words, 1), Point(words, 3));
                    break;
                case "touch 3":
                    Input.touches = new[] { new Touch { position = Point(words, 1), phase = TouchPhase.Began } };
                    PlayerLoop.Frame();
                    Input.touches = new Touch[0];
                    break;
                case "key 2":
                    // An unknown key name makes Enum.Parse throw ArgumentException, which is
                    // caught below.
                    Input.keyDown = Enum.Parse<KeyCode>(words[1]);
                    PlayerLoop.Frame();
                    Input.keyDown = KeyCode.None;
                    break;
                case "wait 2":
                    // The end time is fixed once; at 0.02 s a frame, wait 1 runs about fifty
                    // frames, and wait skips the five settling frames below.
                    for (float end = Time.time + float.Parse(words[1]); Time.time < end;)
                        PlayerLoop.Frame();
                    return;
                case "show 1":
                    Show();
                    return;
                default:
                    throw new FormatException();
            }
            // Five more frames after each input give any coroutines and downloads it started time
            // to finish before the next command.
            Frames();
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException)
        {
            Console.WriteLine("not a command: " + line);
        }
    }

    static Vector3 Point(string[] words, int at) => new Vector3(float.Parse(words[at]), float.Parse(words[at + 1]), 0);

    /// <summary>
    /// Takes three frames: the press at down picks its target by raycast, then the pointer moves to
    /// up while held, then it is released, so click passes the same point twice.
    /// </summary>
    static void Mouse(Vector3 down, Vector3 up)
    {
        Input.mousePosition = down;
        Input.mouseButton = true;
        PlayerLoop.Frame();
        Input.mousePosition = up;
        PlayerLoop.Frame();
        Input.mouseButton = false;
        PlayerLoop.Frame();
    }

    static void Frames()
    {
        for (int i = 0; i < 5; i++)
            PlayerLoop.Frame();
    }

    static void Show()
    {
        foreach (GameObject obj in GameObject.objects.Where(o => o))
        {
            var text = obj.GetComponent(typeof(TextMesh)) as TextMesh;
            var renderer = obj.GetComponent(typeof(Renderer)) as Renderer;
            var texture = renderer?.material.mainTexture as Texture2D;
            if (text == null && renderer == null && obj.GetComponent(typeof(Collider)) == null)
                continue;
            Vector3 at = Camera.main.WorldToScreenPoint(obj.transform.position);
            // For example, the Face button at world (3,-0.5) prints as Face [Face] at 700 250.
            Console.WriteLine($"{obj.name} [{obj.tag}] at {at.x:0.#} {at.y:0.#}" + (text == null ? "" : $" \"{text.text}\"") + (renderer == null ? "" : $" icon {texture?.bytes.Length ?? 0} bytes"));
        }
        Console.WriteLine("Fire.TouchedGun " + Fire.TouchedGun);
    }
}
