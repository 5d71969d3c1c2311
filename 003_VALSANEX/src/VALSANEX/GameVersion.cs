/*
 * Holds a three-part version as major, minor and build integers, a dotted string and a packed
 * integer code, and keeps all three in step through the setters. A version comes from a string, a
 * code, or a V text file read from Resources, or from persistentDataPath with a fallback to
 * Resources. The comparison operators look only at the major and minor parts, and Save writes the
 * dotted string back to a file.
 */
using UnityEngine;

namespace VALSANEX
{
    public class GameVersion
    {
        /// <summary>
        /// Resource name without an extension; LoadTextEx adds ".txt" when it looks for the file on
        /// disk.
        /// </summary>
        public const string V_FILE_PATH_NAME = "V";
        public GameVersion(string versionString)
        {
            SetVersionString(versionString);
        }

        public GameVersion(int versionCode)
        {
            SetVersionCode(versionCode);
        }

        /// <summary>
        /// In the non-built-in case, LoadTextEx falls back to LoadText, which returns an empty
        /// string rather than null. That empty text still ends up as 0.0.0 through
        /// SetVersionString.
        /// </summary>
        public GameVersion(bool buildIn = true)
        {
            // 如果是内置版本，则版本号从Resources下的V.txt里读取
            if (buildIn)
                SetVersionString(LoadText(V_FILE_PATH_NAME));
            // 否则，如果persistentdatapath目录下存在V.txt则从这个文件里读取，不存在则读取Resources下的V.txt
            else
            {
                // 先尝试提取指定目录下的V.txt
                string versionText = LoadTextEx(Application.persistentDataPath, V_FILE_PATH_NAME);
                // 成功读取到解析V.txt
                if (versionText != null)
                    SetVersionString(versionText);
                else
                    // 读取失败，则版本号设为0.0.0
                    SetVersionCode(0);

            }
        }

        public int MajorVersion { get; private set; }

        public int MinorVersion { get; private set; }

        public int BuildVersion { get; private set; }

        public string VersionString { get; private set; }

        public int VersionCode { get; private set; }

        /// <summary>
        /// The build part is ignored, so 1.2.3 and 1.2.9 are neither greater nor less than each
        /// other; a null operand throws.
        /// </summary>
        public static bool operator >(GameVersion a, GameVersion b)
        {
            return a.MajorVersion > b.MajorVersion || (a.MajorVersion == b.MajorVersion && a.MinorVersion > b.MinorVersion);
        }

        public static bool operator <(GameVersion a, GameVersion b)
        {
            return a.MajorVersion < b.MajorVersion || (a.MajorVersion == b.MajorVersion && a.MinorVersion < b.MinorVersion);
        }

        /// <summary>
        /// Looks for specificRootPath/textPath.txt first and falls back to the Resources asset of
        /// the same name when that file is missing.
        /// </summary>
        public static string LoadTextEx(string specificRootPath, string textPath)
        {
            string filePath = System.IO.Path.Combine(specificRootPath, textPath + ".txt");
            if (System.IO.File.Exists(filePath))
            {
                using (var fileReader = new System.IO.StreamReader(filePath))
                {
                    return fileReader.ReadToEnd();
                }
            }
            else
            {
                return LoadText(textPath);
            }
        }

        public static string LoadText(string resPath)
        {
            UnityEngine.Object o = Resources.Load(resPath);

            // Uses Unity's Object truth test; a missing resource is logged and gives an empty
            // string, not null.
            if (!o)
            {
                Debug.LogError("LoadText failed: " + resPath);
                return string.Empty;
            }

            return (o as UnityEngine.TextAsset).text;
        }

        public void SetVersionString(string versionString)
        {
            // Null or empty input becomes "0.0.0"; a non-numeric part makes Convert.ToInt32 throw
            // a FormatException.
            if (string.IsNullOrEmpty(versionString))
                versionString = "0.0.0";
            VersionString = versionString;
            string[] vs = VersionString.Split('.');
            MajorVersion = vs.Length > 0 ? System.Convert.ToInt32(vs[0]) : 0;
            MinorVersion = vs.Length > 1 ? System.Convert.ToInt32(vs[1]) : 0;
            BuildVersion = vs.Length > 2 ? System.Convert.ToInt32(vs[2]) : 0;
            // Packs the parts into one code, so "2.5.13" gives 2*100000 + 5*1000 + 13 = 205013. A
            // minor part above 99 or a build part above 999 spills into the neighbouring digits.
            VersionCode = MajorVersion * 100000 + MinorVersion * 1000 + BuildVersion;
        }

        public void SetVersionCode(int versionCode)
        {
            VersionCode = versionCode;
            // Reverses the packing: 205013 / 100000 = 2, (205013 % 100000) / 1000 = 5 and 205013 %
            // 1000 = 13, which gives "2.5.13".
            MajorVersion = versionCode / 100000;
            MinorVersion = (versionCode % 100000) / 1000;
            BuildVersion = versionCode % 1000;
            VersionString = string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion);
        }

        /// <summary>
        /// Keeps the major and minor parts and rebuilds the string and the code from the new build
        /// number.
        /// </summary>
        public void SetBuildVersion(int buildVersion)
        {
            BuildVersion = buildVersion;
            VersionString = string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion);
            VersionCode = MajorVersion * 100000 + MinorVersion * 1000 + BuildVersion;
        }

        public void Save(string filePathName)
        {
            // Creates the parent directory first so the writer can open a path in a new folder; an
            // existing file is overwritten.
            string dir = System.IO.Path.GetDirectoryName(filePathName);
            if (!System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);

            using (System.IO.StreamWriter fileWriter = new System.IO.StreamWriter(filePathName))
            {
                fileWriter.Write(VersionString);
            }
        }

        public override string ToString()
        {
            return VersionString;
        }
    }
}
