// Stand-in for the servers the client talks to (one console program, every server on 127.0.0.1).
// Settings: "--name value" arguments, else VALSANEX_NAME environment variables (content-port is read from
// VALSANEX_CONTENT_PORT), else the defaults. "quit" or Ctrl+C stops it; other typed lines go to the
// handlers in `typed`.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

public sealed class ServerSettings
{
    private readonly Dictionary<string, string> given = new Dictionary<string, string>();
    private readonly ConcurrentDictionary<string, string> chosen = new ConcurrentDictionary<string, string>();

    public ServerSettings(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i].StartsWith("--"))
            {
                given[args[i].Substring(2)] = args[++i];
            }
        }
    }

    // The setting, else what a started server chose for it, else the fallback.
    public string Get(string name, string fallback)
    {
        string value;
        if (given.TryGetValue(name, out value))
        {
            return value;
        }
        value = Environment.GetEnvironmentVariable("VALSANEX_" + name.ToUpperInvariant().Replace('-', '_'));
        if (!string.IsNullOrEmpty(value))
        {
            return value;
        }
        return chosen.TryGetValue(name, out value) ? value : fallback;
    }

    // A server's port (the setting, else its default), remembered for the server info that names it.
    public int Port(string name, int fallback)
    {
        int port = int.Parse(Get(name, fallback.ToString()));
        chosen[name] = port.ToString();
        return port;
    }

    // A server's folder: the setting, else the folder of that name beside the program (the build copies it).
    public string Folder(string name, string fallback)
    {
        return Get(name, Path.Combine(AppContext.BaseDirectory, fallback));
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        ServerSettings settings = new ServerSettings(args);
        List<IDisposable> servers = new List<IDisposable>();
        List<Action<string>> typed = new List<Action<string>>();

        // One line a server: built from the settings, started in this order, stopped in reverse.
        Run(servers, new ContentServer(settings.Port("content-port", ContentServer.DefaultPort), settings.Folder("content-dir", "content"), settings), s => s.Start());
        Run(servers, new LoginServer(settings.Port("login-port", LoginServer.DefaultPort), settings.Folder("login-dir", "login"), int.Parse(settings.Get("accounts-per-device", LoginServer.DefaultAccountsPerDevice.ToString()))), s => s.Start());
        Run(servers, new GameServer(settings.Port("game-port", GameServer.DefaultPort)), s => { s.Start(); typed.Add(s.Typed); });
        Run(servers, new BattleServer(settings.Port("battle-port", BattleServer.DefaultPort)), s => s.Start());
        Run(servers, new DebugServer(settings.Port("debug-port", DebugServer.DefaultPort), settings.Port("debug-http-port", DebugServer.DefaultHttpPort), settings.Folder("debug-dir", "debug"), Console.Out), s => { s.Start(); typed.Add(s.Typed); });

        ManualResetEventSlim quit = new ManualResetEventSlim();
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            quit.Set();
        };
        Thread input = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    quit.Set();
                    return;
                }
                foreach (Action<string> handler in typed)
                {
                    handler(line);
                }
            }
        });
        input.IsBackground = true;
        input.Start();
        quit.Wait();

        for (int i = servers.Count - 1; i >= 0; i--)
        {
            servers[i].Dispose();
        }
        return 0;
    }

    private static void Run<T>(List<IDisposable> servers, T server, Action<T> start) where T : IDisposable
    {
        start(server);
        servers.Add(server);
    }
}
