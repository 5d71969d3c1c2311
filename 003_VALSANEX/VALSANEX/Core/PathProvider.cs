using System.IO;
using UnityEngine;

namespace VALSANEX.Core
{
    // Where the resource layer keeps things: the downloaded lists and files under the persistent folder, the
    // built-in ones under StreamingAssets (the lists at its top, the files in UabFilesDirName), and the names
    // the content server serves them under (AssetBundleUrl + name, files under UabFilesDirName/).
    public class PathProvider
    {
        public PathProvider()
        {
            UabListFileName = "uab.list";
            CodeListFileName = "code.list";
            ResVersionFileName = "res.version";
            UabFilesDirName = "uab";
            string root = Application.persistentDataPath;
            UabListPath = Path.Combine(root, UabListFileName);
            CodeListPath = Path.Combine(root, CodeListFileName);
            UabRootPath = Path.Combine(root, UabFilesDirName);
            ListFileExtractDir = Path.Combine(root, "extract");
        }

        public string UabListPath { get; private set; }

        public string CodeListPath { get; private set; }

        public string UabListFileName { get; private set; }

        public string CodeListFileName { get; private set; }

        public string UabRootPath { get; private set; }

        public string UabFilesDirName { get; private set; }

        public string ListFileExtractDir { get; private set; }

        public string ResVersionFileName { get; private set; }
    }

    // The device's side of copying a built-in asset out of the package (Android reads StreamingAssets from the apk).
    public interface INativeOs
    {
        void CopyStreamingAssetToTargetDir(string fileName, string targetDir);
    }
}
