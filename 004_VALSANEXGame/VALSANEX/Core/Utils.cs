using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace VALSANEX.Core
{
    public static class Utils
    {
        // Empties a folder: its files and sub-folders go, the folder stays.
        public static void DeleteAllInDirectory(string dir)
        {
            DirectoryInfo info = new DirectoryInfo(dir);
            foreach (FileInfo file in info.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo sub in info.GetDirectories())
            {
                sub.Delete(true);
            }
        }
    }

    // The checksum of the list files: the MD5 of the file's bytes in lower-case hex.
    public static class Checksum
    {
        public static string Calculate(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
            }
        }
    }

    // Logs how long the block it guards took.
    public class TimeWatcher : IDisposable
    {
        private readonly string _label;

        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public TimeWatcher(string label)
        {
            _label = label;
        }

        public void Dispose()
        {
            UnityEngine.Debug.Log(string.Format("{0}: {1} ms", _label, _watch.ElapsedMilliseconds));
        }
    }
}
