// The host's part and no more: what the engine does when a player starts the first scene. It registers the
// prefabs the start path loads, creates the scene's GameEntry object and runs frames; typed lines on standard
// input are the input device: "click NAME" sends NGUI's click to the object of that name, "key NAME" presses a
// key, "quit" ends it.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    // The game's scripts, found by name as the engine finds a scene's scripts.
    private static readonly Assembly s_game = typeof(BitOperator).Assembly;

    public static int Main()
    {
        RegisterPrefab("ForceBuildIn/UI_Logo_Prefab", "CP_LogoCtrl");
        RegisterPrefab("ForceBuildIn/UI_Login_View", "UILoginViewNew");

        Type entry = s_game.GetType("GameEntry");
        if (entry != null)
        {
            new GameObject("GameEntry").AddComponent(entry);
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
            string line;
            while (lines.TryDequeue(out line))
            {
                if (!Command(line))
                {
                    return false;
                }
            }
            return true;
        });
        Console.WriteLine("quit after " + Time.frameCount + " frames");
        return 0;
    }

    private static void RegisterPrefab(string path, string component)
    {
        Type type = s_game.GetType(component);
        if (type != null)
        {
            Resources.Register(path, type);
        }
    }

    // One typed line; false ends the program.
    private static bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";
        string name = words.Length > 1 ? words[1].Trim() : "";
        KeyCode key;
        if (verb == "quit")
        {
            return false;
        }
        if (verb == "click")
        {
            GameObject target = GameObject.Find(name);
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
        else if (verb.Length > 0)
        {
            Console.WriteLine("commands: click NAME, key NAME, quit");
        }
        return true;
    }
}
