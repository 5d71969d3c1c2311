using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using VALSANEX.Core;

namespace VALSANEX.Tests
{
    // The scripts a test gives the real ScriptMgr, read the way the game reads them: lua.uab under the
    // persistent uab folder, holding the build's scripts (data/lua) with the given ones (name, text, ...)
    // added, or in place of any of the same name.
    internal static class LuaUab
    {
        public static void Write(params string[] nameAndText)
        {
            string dir = new PathProvider().UabRootPath;
            Directory.CreateDirectory(dir);
            string builtIn = Path.Combine(Application.streamingAssetsPath, "uab", "lua.uab");
            using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, "lua.uab"), ZipArchiveMode.Create))
            {
                using (ZipArchive source = ZipFile.OpenRead(builtIn))
                {
                    foreach (ZipArchiveEntry e in source.Entries)
                    {
                        if (Array.IndexOf(nameAndText, Path.GetFileNameWithoutExtension(e.FullName)) >= 0)
                        {
                            continue;
                        }
                        using (Stream from = e.Open())
                        using (Stream to = zip.CreateEntry(e.FullName).Open())
                        {
                            from.CopyTo(to);
                        }
                    }
                }
                for (int i = 0; i < nameAndText.Length; i += 2)
                {
                    using (Stream to = zip.CreateEntry(nameAndText[i] + ".lua").Open())
                    {
                        byte[] b = Encoding.UTF8.GetBytes(nameAndText[i + 1]);
                        to.Write(b, 0, b.Length);
                    }
                }
            }
        }
    }
}
