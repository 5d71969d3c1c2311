// Stand-in for the remote-debug server that RemoteCtrl registers with. TCP frames, big-endian: 2 bytes
// length of what follows, 2 bytes message type, then a JSON body. It prints what a client sends (Regist,
// log lines, anything else) and answers Regist with the client's log id and the current switches. Typed
// lines starting with "debug" go to every registered client as the messages RemoteCtrl handles:
//   debug log|lualog|debug|stack on|off   the switches (debug: LoadFromDebug uses the downloads)
//   debug upload FILE|.all                the client posts that file of its persistent folder (or all)
//   debug download [FILE ...]             the client fetches those files (none: all) of downloads/
//   debug clear | debug show              the client deletes / lists what it downloaded
// Its HTTP side: POST /upload takes a multipart upload into uploads/, GET /downloads/NAME serves downloads/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class DebugServer : IDisposable
{
    // RemoteCtrl's message types.
    private const int Regist = 0;
    private const int Log = 2;
    private const int DebugSwitch = 3;
    private const int LogSwitch = 4;
    private const int Upload = 5;
    private const int Download = 6;
    private const int ClearDownload = 7;
    private const int ShowDownloads = 8;
    private const int StackSwitch = 9;

    public const int DefaultPort = 5432;
    public const int DefaultHttpPort = 8080;

    private readonly TcpListener listener;
    private readonly HttpListener http = new HttpListener();
    private readonly string uploads;
    private readonly string downloads;
    private readonly TextWriter output;
    // Connected clients and their log ids (null until they register).
    private readonly Dictionary<TcpClient, string> clients = new Dictionary<TcpClient, string>();
    private readonly Dictionary<string, int> switches = new Dictionary<string, int>
    {
        { "unityLogSwitch", 0 }, { "luaLogSwitch", 0 }, { "debugSwitch", 0 }, { "stackSwitch", 0 },
    };
    private int registered;

    public DebugServer(int port, int httpPort, string folder, TextWriter output)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", httpPort));
        uploads = Path.Combine(Path.GetFullPath(folder), "uploads");
        downloads = Path.Combine(Path.GetFullPath(folder), "downloads");
        this.output = output;
    }

    public void Start()
    {
        Directory.CreateDirectory(uploads);
        Directory.CreateDirectory(downloads);
        listener.Start();
        http.Start();
        Wire.StartThread(accept);
        Wire.StartThread(serveHttp);
        output.WriteLine(string.Format("[debug] listening on {0} and {1}, serving {2}", listener.LocalEndpoint, string.Join(" ", http.Prefixes), downloads));
    }

    public void Dispose()
    {
        listener.Stop();
        http.Close();
        lock (clients)
        {
            foreach (TcpClient client in clients.Keys)
            {
                client.Close();
            }
            clients.Clear();
        }
    }

    public void Typed(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length < 2 || words[0] != "debug")
        {
            return;
        }
        Dictionary<string, object> body = new Dictionary<string, object>();
        int msgType;
        string key = words[1] == "log" ? "unityLogSwitch" : words[1] == "lualog" ? "luaLogSwitch" : words[1] == "debug" ? "debugSwitch" : words[1] == "stack" ? "stackSwitch" : null;
        if (key != null && words.Length == 3 && (words[2] == "on" || words[2] == "off"))
        {
            msgType = key == "debugSwitch" ? DebugSwitch : key == "stackSwitch" ? StackSwitch : LogSwitch;
            lock (clients)
            {
                switches[key] = words[2] == "on" ? 1 : 0;
                // A log switch message carries both log switches.
                foreach (string name in msgType == LogSwitch ? new string[] { "unityLogSwitch", "luaLogSwitch" } : new string[] { key })
                {
                    body[name] = switches[name];
                }
            }
        }
        else if (words[1] == "upload" && words.Length == 3)
        {
            msgType = Upload;
            body["file"] = words[2];
        }
        else if (words[1] == "download")
        {
            msgType = Download;
            body["files"] = downloadable(words);
        }
        else if ((words[1] == "clear" || words[1] == "show") && words.Length == 2)
        {
            msgType = words[1] == "clear" ? ClearDownload : ShowDownloads;
        }
        else
        {
            output.WriteLine("[debug] usage: debug log|lualog|debug|stack on|off, debug upload FILE|.all, debug download [FILE ...], debug clear, debug show");
            return;
        }
        byte[] frame = pack(msgType, JsonSerializer.Serialize(body));
        lock (clients)
        {
            int count = 0;
            foreach (KeyValuePair<TcpClient, string> client in clients)
            {
                if (client.Value != null)
                {
                    Wire.Send(client.Key, frame, output, "debug");
                    count++;
                }
            }
            output.WriteLine(string.Format("[debug] sent {0} {1} to {2} client(s)", msgType, JsonSerializer.Serialize(body), count));
        }
    }

    // The named files that downloads/ holds (the client stores each beside the others), or all of them.
    private List<string> downloadable(string[] words)
    {
        List<string> files = new List<string>();
        if (words.Length == 2)
        {
            foreach (string file in Directory.GetFiles(downloads))
            {
                files.Add(Path.GetFileName(file));
            }
        }
        for (int i = 2; i < words.Length; i++)
        {
            if (words[i] == Path.GetFileName(words[i]) && File.Exists(Path.Combine(downloads, words[i])))
            {
                files.Add(words[i]);
            }
            else
            {
                output.WriteLine("[debug] not in " + downloads + ": " + words[i]);
            }
        }
        return files;
    }

    private void accept()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (clients)
            {
                clients[client] = null;
            }
            Wire.StartThread(() => serve(client));
        }
    }

    private void serve(TcpClient client)
    {
        string logid = client.Client.RemoteEndPoint.ToString();
        output.WriteLine("[debug] client connected from " + logid);
        NetworkStream stream = client.GetStream();
        byte[] header = new byte[4];
        try
        {
            while (Wire.ReadFully(stream, header, 4))
            {
                int length = (header[0] << 8) | header[1];
                int msgType = (header[2] << 8) | header[3];
                if (length < 2)
                {
                    output.WriteLine("[debug] bad frame length " + length);
                    break;
                }
                byte[] body = new byte[length - 2];
                if (!Wire.ReadFully(stream, body, body.Length))
                {
                    break;
                }
                string json = Encoding.UTF8.GetString(body);
                if (msgType == Regist && text(json, "guid") != null)
                {
                    logid = register(client, text(json, "guid"), text(json, "device"));
                }
                else if (msgType == Log && text(json, "content") != null)
                {
                    output.WriteLine(string.Format("[debug] {0} | {1}", logid, text(json, "content")));
                }
                else
                {
                    output.WriteLine(string.Format("[debug] {0} sent {1}: {2}", logid, msgType, json));
                }
            }
        }
        catch (Exception e)
        {
            output.WriteLine("[debug] " + e.Message);
        }
        lock (clients)
        {
            clients.Remove(client);
        }
        client.Close();
        output.WriteLine("[debug] " + logid + " gone");
    }

    // A log id from the client's device id and its registration's number; the reply carries the switches.
    private string register(TcpClient client, string guid, string device)
    {
        Dictionary<string, object> reply = new Dictionary<string, object>();
        lock (clients)
        {
            reply["logid"] = guid + "-" + (++registered);
            foreach (KeyValuePair<string, int> s in switches)
            {
                reply[s.Key] = s.Value;
            }
            clients[client] = (string)reply["logid"];
            Wire.Send(client, pack(Regist, JsonSerializer.Serialize(reply)), output, "debug");
        }
        output.WriteLine(string.Format("[debug] {0} registered: device {1}", reply["logid"], device));
        return (string)reply["logid"];
    }

    private void serveHttp()
    {
        while (http.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = http.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => answerHttp(context));
        }
    }

    private void answerHttp(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
        int status = 200;
        byte[] reply;
        try
        {
            if (request.HttpMethod == "POST" && path == "/upload")
            {
                reply = Encoding.UTF8.GetBytes(saveUpload(request));
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/downloads/") && inside(downloads, Path.Combine(downloads, path.Substring(11))) && File.Exists(Path.Combine(downloads, path.Substring(11))))
            {
                reply = File.ReadAllBytes(Path.Combine(downloads, path.Substring(11)));
                output.WriteLine(string.Format("[debug] served {0} ({1} bytes)", path.Substring(11), reply.Length));
            }
            else
            {
                status = 404;
                reply = Encoding.UTF8.GetBytes("not found: " + path);
            }
        }
        catch (Exception e)
        {
            status = 400;
            reply = Encoding.UTF8.GetBytes(e.Message);
        }
        try
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            output.WriteLine("[debug] http reply failed: " + e.Message);
        }
    }

    // The multipart body's file part goes to uploads/ under its file name (the "fname" field's name
    // when that is taken).
    private string saveUpload(HttpListenerRequest request)
    {
        string type = request.ContentType ?? string.Empty;
        int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (at < 0)
        {
            throw new InvalidDataException("not multipart");
        }
        byte[] delimiter = Encoding.ASCII.GetBytes("--" + type.Substring(at + 9).Trim('"', ' '));
        MemoryStream all = new MemoryStream();
        request.InputStream.CopyTo(all);
        byte[] data = all.ToArray();
        string fname = null;
        string filename = null;
        byte[] content = null;
        int pos = indexOf(data, delimiter, 0);
        while (pos >= 0 && pos + delimiter.Length + 2 <= data.Length && data[pos + delimiter.Length] != '-')
        {
            int headersEnd = indexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), pos);
            if (headersEnd < 0)
            {
                break;
            }
            string headers = Encoding.UTF8.GetString(data, pos + delimiter.Length, headersEnd - pos - delimiter.Length);
            int start = headersEnd + 4;
            int end = indexOf(data, Encoding.ASCII.GetBytes("\r\n" + Encoding.ASCII.GetString(delimiter)), start);
            if (end < 0)
            {
                break;
            }
            string file = field(headers, "filename");
            if (file != null)
            {
                filename = file;
                content = new byte[end - start];
                Array.Copy(data, start, content, 0, content.Length);
            }
            else if (field(headers, "name") == "fname")
            {
                fname = Encoding.UTF8.GetString(data, start, end - start);
            }
            pos = end + 2;
        }
        if (content == null)
        {
            throw new InvalidDataException("no file in the upload");
        }
        string name = Path.GetFileName(filename);
        if (name.Length == 0 || (File.Exists(Path.Combine(uploads, name)) && !string.IsNullOrEmpty(fname)))
        {
            name = Path.GetFileName(fname);
        }
        File.WriteAllBytes(Path.Combine(uploads, name), content);
        string done = string.Format("saved {0} ({1} bytes)", name, content.Length);
        output.WriteLine("[debug] upload " + filename + ": " + done);
        return done;
    }

    // A string member of a JSON object, else null.
    private static string text(string json, string name)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement value;
                return doc.RootElement.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    // A header parameter's value: name="value".
    private static string field(string headers, string name)
    {
        int at = headers.IndexOf(" " + name + "=\"", StringComparison.OrdinalIgnoreCase);
        if (at < 0)
        {
            at = headers.IndexOf(";" + name + "=\"", StringComparison.OrdinalIgnoreCase);
        }
        if (at < 0)
        {
            return null;
        }
        int start = at + name.Length + 3;
        int end = headers.IndexOf('"', start);
        return end < 0 ? null : headers.Substring(start, end - start);
    }

    private static int indexOf(byte[] data, byte[] what, int from)
    {
        int at = from > data.Length ? -1 : data.AsSpan(from).IndexOf(what);
        return at < 0 ? -1 : from + at;
    }

    private static bool inside(string root, string path)
    {
        return Path.GetFullPath(path).StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
    }

    private static byte[] pack(int msgType, string json)
    {
        byte[] body = Encoding.UTF8.GetBytes(json);
        byte[] frame = new byte[4 + body.Length];
        frame[0] = (byte)((body.Length + 2) >> 8);
        frame[1] = (byte)(body.Length + 2);
        frame[2] = (byte)(msgType >> 8);
        frame[3] = (byte)msgType;
        body.CopyTo(frame, 4);
        return frame;
    }
}
