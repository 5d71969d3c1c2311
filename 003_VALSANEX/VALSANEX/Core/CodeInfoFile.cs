using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VALSANEX.Core
{
    // One file of a list: its name under the uab folder, the version it is fetched with ("?v="), its size
    // and the MD5 (lower-case hex) of its bytes; "none" stands for a file that is not there.
    public class CodeItem
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public long Size { get; set; }

        public string Checksum { get; set; }

        internal virtual bool Read(string[] fields)
        {
            long size;
            if (fields.Length < 4 || fields[0].Length == 0 || !long.TryParse(fields[2], out size))
            {
                return false;
            }
            Name = fields[0];
            Version = fields[1];
            Size = size;
            Checksum = fields[3];
            return true;
        }

        internal virtual string Write()
        {
            return string.Join(",", Name, Version, Size.ToString(), Checksum);
        }
    }

    // An asset bundle: a CodeItem with the assets it holds (paths under Resources, with extension).
    public class UabItem : CodeItem
    {
        public List<string> Assets { get; private set; } = new List<string>();

        // What kind of bundle it is, from its assets: shaders, fonts, scenes, else plain assets.
        public AssetType Type
        {
            get
            {
                foreach (string asset in Assets)
                {
                    switch (Path.GetExtension(asset).ToLowerInvariant())
                    {
                        case ".shader":
                            return AssetType.Shader;
                        case ".ttf":
                        case ".otf":
                        case ".fontsettings":
                            return AssetType.Font;
                        case ".unity":
                            return AssetType.Scene;
                    }
                }
                return AssetType.None;
            }
        }

        internal override bool Read(string[] fields)
        {
            Assets.Clear();
            if (fields.Length > 4)
            {
                Assets.AddRange(fields[4].Split(';', StringSplitOptions.RemoveEmptyEntries));
            }
            return base.Read(fields);
        }

        internal override string Write()
        {
            return base.Write() + "," + string.Join(";", Assets);
        }
    }

    /*
     * A list file, the one format of the code list, the uab list and the content server's lists
     * (stubs/Servers/ContentServer.cs builds the same lines):
     *   first line: the list's version
     *   then one line per file: name,version,size,checksum   (uab lists add ",asset;asset;...")
     */
    public abstract class InfoFile<TItem> where TItem : CodeItem, new()
    {
        protected readonly List<TItem> _items = new List<TItem>();

        protected string _version = string.Empty;

        public bool Load(string path)
        {
            return File.Exists(path) && Load(File.ReadAllBytes(path));
        }

        public bool Load(byte[] data)
        {
            _items.Clear();
            _version = string.Empty;
            if (data == null)
            {
                return false;
            }
            string[] lines = Encoding.UTF8.GetString(data).Replace("\r", string.Empty).Split('\n');
            if (lines[0].Trim().Length == 0)
            {
                return false;
            }
            _version = lines[0].Trim();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                TItem item = new TItem();
                if (!item.Read(lines[i].Split(',')))
                {
                    _items.Clear();
                    return false;
                }
                _items.Add(item);
            }
            return true;
        }

        protected void Save(string path, string version)
        {
            StringBuilder text = new StringBuilder();
            text.Append(version ?? _version).Append('\n');
            foreach (TItem item in _items)
            {
                text.Append(item.Write()).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            string temp = path + ".tmp";
            File.WriteAllText(temp, text.ToString());
            File.Move(temp, path, true);
        }

        public void RemoveAndSave(TItem item, string path)
        {
            _items.RemoveAll(i => i.Name == item.Name);
            Save(path, null);
        }

        public void UpdateAndSave(TItem item, string path)
        {
            int at = _items.FindIndex(i => i.Name == item.Name);
            if (at >= 0)
            {
                _items[at] = item;
            }
            else
            {
                _items.Add(item);
            }
            Save(path, null);
        }

        // Local files the online list no longer has.
        public static List<TItem> DiffToRemove(InfoFile<TItem> local, InfoFile<TItem> online)
        {
            return local._items.FindAll(l => online.Find(l.Name) == null);
        }

        // Online files that are missing locally or whose checksum differs.
        public static List<TItem> DiffToDownload(InfoFile<TItem> local, InfoFile<TItem> online)
        {
            return online._items.FindAll(o =>
            {
                TItem l = local.Find(o.Name);
                return l == null || !string.Equals(l.Checksum, o.Checksum, StringComparison.OrdinalIgnoreCase);
            });
        }

        // The extracted (built-in) list laid over the local one: the extracted files replaced the local ones.
        protected static void MergeInto(InfoFile<TItem> result, InfoFile<TItem> extracted, InfoFile<TItem> local)
        {
            result._version = extracted._version;
            result._items.AddRange(local._items.FindAll(l => extracted.Find(l.Name) == null));
            result._items.AddRange(extracted._items);
        }

        protected TItem Find(string name)
        {
            return _items.Find(i => i.Name == name);
        }
    }

    public class CodeInfoFile : InfoFile<CodeItem>
    {
        public string Version
        {
            get { return _version; }
        }

        public List<CodeItem> CodeItems
        {
            get { return _items; }
        }

        // Writes the list, under the version given or its own.
        public void SaveAs(string path, string version)
        {
            Save(path, version);
        }

        public static CodeInfoFile Merge(CodeInfoFile extracted, CodeInfoFile local)
        {
            CodeInfoFile result = new CodeInfoFile();
            MergeInto(result, extracted, local);
            return result;
        }
    }

    public class UabInfoFile : InfoFile<UabItem>
    {
        public class UabHeader
        {
            public string Version { get; internal set; }
        }

        public UabHeader Header
        {
            get { return new UabHeader { Version = _version }; }
        }

        public List<UabItem> UabItems
        {
            get { return _items; }
        }

        public void SaveAs(string path)
        {
            Save(path, null);
        }

        public static UabInfoFile Merge(UabInfoFile extracted, UabInfoFile local)
        {
            UabInfoFile result = new UabInfoFile();
            MergeInto(result, extracted, local);
            return result;
        }

        // Whether the bundles of one kind (fonts, shaders) differ between the two lists.
        public static bool IsDifferent(UabInfoFile local, UabInfoFile online, AssetType type)
        {
            List<UabItem> changed = DiffToDownload(local, online);
            changed.AddRange(DiffToRemove(local, online));
            return changed.Exists(i => i.Type == type);
        }
    }
}
