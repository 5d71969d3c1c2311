// Stand-in for the entrance/content server (HTTP) that the client's init talks to. It answers from its
// folder, read on every request, so a changed file is served at once:
//   POST /entrance                serverinfo.json, its ${name:default} marks filled from the settings (the
//                                 ports of this program's servers) and ${stamp} (the version of the lists)
//   GET  /announcement            announcement.txt
//   GET  /res/.../V               the V file: the package version the client must have
//   GET  /res/.../code.list       the list of code/ (lua.uab and other text bundles)
//   GET  /res/.../uab.list        the list of uab/ (asset bundles: zips whose entries are the assets)
//   GET  /res/.../res.version     the uab list's version
//   GET  /res/.../uab/NAME        the file NAME of code/ or uab/
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public sealed class ContentServer : IDisposable
{
    public const int DefaultPort = 18080;

    // The names the client's PathProvider gives them.
    private const string CodeListName = "code.list";
    private const string UabListName = "uab.list";
    private const string ResVersionName = "res.version";
    private const string FilesDirName = "uab";

    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;
    private readonly ServerSettings settings;

    public ContentServer(int port, string folder, ServerSettings settings)
    {
        this.folder = Path.GetFullPath(folder);
        this.settings = settings;
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        Url = string.Format("http://127.0.0.1:{0}/", port);
    }

    public string Url { get; private set; }

    public void Start()
    {
        listener.Start();
        Wire.StartThread(serve);
        Console.WriteLine("[content] listening on " + Url + ", serving " + folder);
    }

    public void Dispose()
    {
        listener.Close();
    }

    private void serve()
    {
        while (listener.IsListening)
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
            ThreadPool.QueueUserWorkItem(_ => answer(context));
        }
    }

    private void answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        byte[] reply = null;
        try
        {
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            reply = route(path, body);
        }
        catch (Exception e)
        {
            Console.WriteLine("[content] " + path + ": " + e.Message);
        }
        context.Response.StatusCode = reply != null ? 200 : 404;
        reply = reply ?? Encoding.UTF8.GetBytes("not found");
        Console.WriteLine(string.Format("[content] {0} {1} -> {2}, {3} bytes", request.HttpMethod, request.Url.PathAndQuery, context.Response.StatusCode, reply.Length));
        try
        {
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
            // The client went away.
        }
    }

    private byte[] route(string path, string body)
    {
        if (path == "/entrance")
        {
            Console.WriteLine("[content] entrance asked by " + body);
            return Encoding.UTF8.GetBytes(serverInfo());
        }
        if (path == "/announcement")
        {
            return read(Path.Combine(folder, "announcement.txt"));
        }
        if (!path.StartsWith("/res/"))
        {
            return null;
        }
        string name = path.Substring(path.LastIndexOf('/') + 1);
        if (path.EndsWith("/" + FilesDirName + "/" + name))
        {
            return name.Length == 0 || name.StartsWith(".") ? null : read(Path.Combine(folder, "code", name)) ?? read(Path.Combine(folder, "uab", name));
        }
        switch (name)
        {
            case "V":
                return read(Path.Combine(folder, "V"));
            case CodeListName:
                return Encoding.UTF8.GetBytes(list("code", false));
            case UabListName:
                return Encoding.UTF8.GetBytes(list("uab", true));
            case ResVersionName:
                return Encoding.UTF8.GetBytes(list("uab", true).Split('\n')[0]);
        }
        return null;
    }

    private string serverInfo()
    {
        string stamp = md5(Encoding.UTF8.GetBytes(list("code", false) + list("uab", true))).Substring(0, 8);
        string text = File.ReadAllText(Path.Combine(folder, "serverinfo.json"));
        return Regex.Replace(text, @"\$\{([\w-]+)(?::([^}]*))?\}", m => m.Groups[1].Value == "stamp" ? stamp : settings.Get(m.Groups[1].Value, m.Groups[2].Value));
    }

    // A list in the client's format (CodeInfoFile in 003_VALSANEX/VALSANEX/Core): the list's version (the start
    // of the MD5 of the lines), then "name,version,size,checksum" a file, the checksum the MD5 of the file in
    // lower-case hex and the version its start; a bundle adds ",asset;asset;..." (its zip entries).
    private string list(string dir, bool withAssets)
    {
        StringBuilder lines = new StringBuilder();
        string full = Path.Combine(folder, dir);
        string[] files = Directory.Exists(full) ? Directory.GetFiles(full) : new string[0];
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            string sum = md5(File.ReadAllBytes(file));
            lines.Append(string.Join(",", Path.GetFileName(file), sum.Substring(0, 8), new FileInfo(file).Length, sum));
            if (withAssets)
            {
                lines.Append(',').Append(string.Join(";", entries(file)));
            }
            lines.Append('\n');
        }
        return md5(Encoding.UTF8.GetBytes(lines.ToString())).Substring(0, 8) + "\n" + lines;
    }

    private static List<string> entries(string zip)
    {
        List<string> names = new List<string>();
        try
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.Name.Length > 0)
                    {
                        names.Add(entry.FullName);
                    }
                }
            }
        }
        catch (InvalidDataException)
        {
            // Not a zip: a bundle without assets.
        }
        return names;
    }

    private static byte[] read(string file)
    {
        return File.Exists(file) ? File.ReadAllBytes(file) : null;
    }

    private static string md5(byte[] data)
    {
        return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
    }
}
