// Stand-in for the game's sign-in (login) server: the HTTP endpoint SYSLogin posts its JSON to.
// It answers from the posted fields (p_type, p_id, s_id, mac, server_id, device_id) and from two
// files in its folder, read on every request: banned.txt ("p_id end-time" a line: the ban reply)
// and maintenance.txt (server ids a line: "maintaining"). A device that already signed in with
// the most accounts allowed gets "too many accounts" for a new one. Otherwise the account gets a
// uid, a player id for that server, a fresh key (which GameServer checks) and a mac.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public sealed class LoginServer : IDisposable
{
    // SYSLogin.LoginResponseState
    private const int StateGood = 1;
    private const int StateNoParam = 2;
    private const int StateForbid = 9;
    private const int StateTooManyAccounts = 7;
    private const int StateMaintaining = 10;

    public const int DefaultPort = 7081;
    public const int DefaultAccountsPerDevice = 5;

    // The key of each uid's last sign-in, for GameServer's check of N_ENTER_GAME.
    private static readonly ConcurrentDictionary<int, string> s_keys = new ConcurrentDictionary<int, string>();

    private readonly object accountsLock = new object();
    private readonly Dictionary<string, int> uids = new Dictionary<string, int>();
    private readonly Dictionary<string, int> playerIds = new Dictionary<string, int>();
    private readonly Dictionary<string, HashSet<string>> deviceAccounts = new Dictionary<string, HashSet<string>>();
    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;
    private readonly int accountsPerDevice;

    public LoginServer(int port, string folder, int accountsPerDevice)
    {
        this.folder = folder;
        this.accountsPerDevice = accountsPerDevice;
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        Url = string.Format("http://127.0.0.1:{0}/login", port);
    }

    public string Url { get; private set; }

    public static string KeyOf(int uid)
    {
        string key;
        return s_keys.TryGetValue(uid, out key) ? key : null;
    }

    public void Start()
    {
        listener.Start();
        Wire.StartThread(serve);
        Console.WriteLine("[login] listening on " + Url);
    }

    public void Dispose()
    {
        listener.Close();
    }

    private void serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                JsonObject reply = answer(JsonNode.Parse(body) as JsonObject);
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("[login] bad request: " + e.Message);
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }
    }

    private JsonObject answer(JsonObject request)
    {
        string account = text(request, "p_id");
        string session = text(request, "s_id");
        string device = text(request, "device_id");
        string mac = text(request, "mac");
        int serverId = number(request, "server_id");
        JsonObject reply = new JsonObject();
        reply["forbid_flag"] = 0;
        if (account.Length == 0 || session.Length == 0)
        {
            return refuse(reply, account, StateNoParam);
        }
        string banEnd = lookUp("banned.txt", account);
        if (banEnd != null)
        {
            reply["forbid_flag"] = 1;
            reply["forbid_end_time"] = banEnd;
            return refuse(reply, account, StateForbid);
        }
        if (lookUp("maintenance.txt", serverId.ToString()) != null)
        {
            return refuse(reply, account, StateMaintaining);
        }
        int uid;
        int playerId;
        lock (accountsLock)
        {
            HashSet<string> accounts;
            if (!deviceAccounts.TryGetValue(device, out accounts))
            {
                accounts = new HashSet<string>();
                deviceAccounts[device] = accounts;
            }
            if (!accounts.Contains(account) && accounts.Count >= accountsPerDevice)
            {
                return refuse(reply, account, StateTooManyAccounts);
            }
            accounts.Add(account);
            string channelAccount = text(request, "p_type") + ":" + account;
            if (!uids.TryGetValue(channelAccount, out uid))
            {
                uid = 10001 + uids.Count;
                uids[channelAccount] = uid;
            }
            string player = uid + "@" + serverId;
            if (!playerIds.TryGetValue(player, out playerId))
            {
                playerId = 20001 + playerIds.Count;
                playerIds[player] = playerId;
            }
        }
        string key = Guid.NewGuid().ToString("N");
        s_keys[uid] = key;
        reply["state"] = StateGood;
        reply["key"] = key;
        reply["server_id"] = serverId;
        reply["logic_server_id"] = serverId;
        reply["p_id"] = account;
        reply["uid"] = uid;
        reply["pid"] = playerId;
        reply["mac"] = mac.Length > 0 ? mac : Guid.NewGuid().ToString("N").Substring(0, 12);
        Console.WriteLine(string.Format("[login] {0} signed in to server {1}: uid {2}, player {3}", account, serverId, uid, playerId));
        return reply;
    }

    private static JsonObject refuse(JsonObject reply, string account, int state)
    {
        reply["state"] = state;
        Console.WriteLine(string.Format("[login] {0} refused, state {1}", account, state));
        return reply;
    }

    // The rest of the first line of the file that starts with the word (null if none); "#" starts a comment.
    private string lookUp(string file, string word)
    {
        string path = Path.Combine(folder, file);
        if (!File.Exists(path))
        {
            return null;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            string entry = line.Split('#')[0].Trim();
            string[] parts = entry.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0 && parts[0] == word)
            {
                return parts.Length > 1 ? parts[1].Trim() : string.Empty;
            }
        }
        return null;
    }

    private static string text(JsonObject request, string name)
    {
        JsonNode node = request == null ? null : request[name];
        return node == null ? string.Empty : node.ToString();
    }

    private static int number(JsonObject request, string name)
    {
        int value;
        return int.TryParse(text(request, name), out value) ? value : 0;
    }
}
