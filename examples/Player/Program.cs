// The host's part and no more: what the engine does when a player starts the first scene (its prefabs are
// placeholder files in data/Resources). It gives each scene what every scene holds, creates the scene's
// GameEntry object (with --ui, a UI scene's LuaController_UI) and runs frames; typed lines on standard input
// are the input device: "click NAME [N]" sends NGUI's click to the (Nth) object of that name, "key NAME"
// presses a key, "mouse X Y", "press", "release" and "touch X Y [X Y]" move the pointer and hold the button
// or fingers, "quit" ends it. The screen is printed as text: what appears, changes or goes each frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // The game's scripts, found by name as the engine finds a scene's scripts.
    private static readonly Assembly s_game = typeof(BitOperator).Assembly;

    public static int Main(string[] args)
    {
        // Every scene holds a UI root and a DestroyObjectCollecter: the first scene now, each loaded one as it comes.
        SetUpScene();
        SceneManager.sceneLoaded += (scene, mode) => SetUpScene();

        // With --ui, a UI scene's LuaController_UI (Lua's bootstrap_ui, no Game) instead of GameEntry.
        Type entry = s_game.GetType(Array.IndexOf(args, "--ui") >= 0 ? "LuaController_UI" : "GameEntry");
        if (entry != null)
        {
            // The first scene, 00Login, holds the GameEntry object; loading it again brings a new one.
            new GameObject(entry.Name).AddComponent(entry);
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "00Login")
                {
                    new GameObject(entry.Name).AddComponent(entry);
                }
            };
        }
        else
        {
            Debug.LogWarning("GameEntry is not in the build yet: running frames without it");
        }

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            lines.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Engine.Run(() =>
        {
            Show();
            // One typed line a frame, so that lines piped in at once still come frame after frame (a drag).
            string line;
            return !lines.TryDequeue(out line) || Command(line);
        });
        Console.WriteLine("quit after " + Time.frameCount + " frames");
        return 0;
    }

    // The engine's part of a scene: the UI root with NGUI's camera (Game.UiCamera), and the collector that
    // destroys what cs.DestroyObject hands it when the scene goes.
    public static void SetUpScene()
    {
        // NGUI's UI camera: orthographic, its view 2 units high (the UIRoot's scale fits it), clip planes around z=0.
        GameObject camera = new GameObject("Camera");
        Camera view = camera.AddComponent<Camera>();
        view.orthographic = true;
        view.orthographicSize = 1f;
        view.nearClipPlane = -10f;
        view.farClipPlane = 10f;
        camera.AddComponent<UICamera>();
        camera.transform.parent = new GameObject("UI Root").AddComponent<UIRoot>().transform;
        new GameObject("DestroyObjectCollecter").AddComponent<DestroyObjectCollecter>();
    }

    // The screen, as text: what appears, changes or goes since the last frame: active objects (those
    // inside an object that appears or goes with them are not listed), labels' texts, objects that take a click.
    private static Dictionary<UnityEngine.Object, string> s_shown = new Dictionary<UnityEngine.Object, string>();

    private static void Show()
    {
        Dictionary<UnityEngine.Object, string> now = new Dictionary<UnityEngine.Object, string>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            now[t.gameObject] = "[object] " + (t.parent == null ? t.name : t.root.name + "/" + t.name);
        }
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (!string.IsNullOrEmpty(label.text))
            {
                now[label] = "[label] " + label.name + ": " + label.text.Replace("\n", " / ");
            }
        }
        foreach (UIEventListener listener in UnityEngine.Object.FindObjectsOfType<UIEventListener>())
        {
            if (listener.onClick != null)
            {
                now[listener] = "[click] " + listener.name;
            }
        }
        foreach (KeyValuePair<UnityEngine.Object, string> shown in now)
        {
            string before;
            GameObject go = shown.Key as GameObject;
            bool withRoot = go != null && go.transform.parent != null && !s_shown.ContainsKey(go.transform.root.gameObject);
            if ((!s_shown.TryGetValue(shown.Key, out before) || before != shown.Value) && !withRoot)
            {
                Console.WriteLine("+ " + shown.Value);
            }
        }
        foreach (KeyValuePair<UnityEngine.Object, string> shown in s_shown)
        {
            GameObject go = shown.Key as GameObject;
            bool withRoot = go != null && go.transform.parent != null && !now.ContainsKey(go.transform.root.gameObject);
            if (!now.ContainsKey(shown.Key) && !withRoot && !(shown.Key is Component && !now.ContainsKey(((Component)shown.Key).gameObject)))
            {
                Console.WriteLine("- " + shown.Value);
            }
        }
        s_shown = now;
    }

    // One typed line; false ends the program.
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        string name = words.Length > 1 ? words[1].Trim() : "";
        KeyCode key;
        Vector2[] points;
        if (verb == "quit")
        {
            return false;
        }
        if (verb == "click")
        {
            // "click NAME N": the Nth active object of that name (the first without N).
            int n;
            int space = name.LastIndexOf(' ');
            if (space < 0 || !int.TryParse(name.Substring(space + 1), out n))
            {
                n = 1;
                space = name.Length;
            }
            GameObject target = null;
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.name == name.Substring(0, space) && --n == 0)
                {
                    target = t.gameObject;
                    break;
                }
            }
            if (target == null)
            {
                Console.WriteLine("no active object named " + name);
            }
            else
            {
                target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (verb == "key" && Enum.TryParse(name, true, out key))
        {
            Input.QueueKey(key);
        }
        else if (verb == "mouse" && Points(name, out points) && points.Length == 1)
        {
            Input.mousePosition = points[0];
        }
        else if (verb == "press")
        {
            Input.QueueMouseButton(0, true);
        }
        else if (verb == "touch" && Points(name, out points) && points.Length >= 1 && points.Length <= 2)
        {
            Input.HoldTouches(points);
        }
        else if (verb == "release")
        {
            Input.QueueMouseButton(0, false);
            Input.HoldTouches();
        }
        else if (verb.Length > 0)
        {
            Console.WriteLine("commands: click NAME [N], key NAME, mouse X Y, press, release, touch X Y [X Y], quit");
        }
        return true;
    }

    // Screen points from "X Y [X Y ...]" (pixels from the bottom left).
    private static bool Points(string text, out Vector2[] points)
    {
        string[] numbers = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        points = new Vector2[numbers.Length / 2];
        float x;
        float y;
        for (int i = 0; i < points.Length; i++)
        {
            if (!float.TryParse(numbers[2 * i], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(numbers[2 * i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                return false;
            }
            points[i] = new Vector2(x, y);
        }
        return numbers.Length % 2 == 0;
    }
}
