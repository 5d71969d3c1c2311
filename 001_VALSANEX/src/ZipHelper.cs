/*
 * Packs and unpacks archives with SharpZipLib. Zip and ZipFolder write a directory tree into a zip
 * file. The two ExtractFileToMemory overloads read one named entry into a byte array. Unzip writes
 * each entry of a zip below a target folder while reporting percent progress. GZip and UnGZip
 * build and extract tar.gz archives, with _AddDirectoryFilesToTar walking the tree for GZip. All
 * methods are static and share only BUFFER_SIZE as the size of their copy buffers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace VALSANEX
{
    /// <summary>
    /// Zip压缩类
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// Size in bytes of the copy buffers used when writing entries in ZipFolder and reading
        /// them in Unzip.
        /// </summary>
        private static readonly int BUFFER_SIZE = 4096;

        /// <summary>
        /// Creates the folder of targetZip if needed, then zips every file under sourceDir that
        /// matches searchPatterns, recursively; zipLevel is passed to SetLevel, where SharpZipLib
        /// takes 0 (store) to 9 (best).
        /// </summary>
        public static void Zip(string sourceDir, string targetZip, string searchPatterns = "*", int zipLevel = 3)
        {
            string path = Path.GetDirectoryName(targetZip);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(targetZip)))
            {
                zipStream.SetLevel(zipLevel);
                // Number of leading characters to cut so entry names are relative to sourceDir:
                // "C:/data" (7 chars) gives 8, turning "C:/data/a/b.txt" into "a/b.txt"; a
                // trailing slash is already counted, so "C:/data/" also gives 8.
                int folderOffset = sourceDir.Length + (sourceDir.EndsWith("\\") || sourceDir.EndsWith("/") ? 0 : 1);
                ZipFolder(sourceDir, zipStream, folderOffset, searchPatterns);
                // Makes closing the zip stream also close the FileStream from File.Create.
                zipStream.IsStreamOwner = true;
                zipStream.Finish();
                zipStream.Close();
            }
        }

        /// <summary>
        /// Writes the files of sourceDir first, then recurses into its subfolders. folderOffset
        /// stays the root's offset at every depth, so nested entries keep their relative folder
        /// path. The pattern filters files at each level but never folders, so every subfolder is
        /// visited.
        /// </summary>
        public static void ZipFolder(string sourceDir, ZipOutputStream zipStream, int folderOffset, string searchPatterns = "*")
        {
            string[] files = Directory.GetFiles(sourceDir, searchPatterns);
            // Sorting files and folders, together with the fixed entry time below, keeps entry
            // order and timestamps the same across runs on unchanged input.
            System.Array.Sort(files);
            foreach (string filePath in files)
            {
                FileInfo fi = new FileInfo(filePath);

                // CleanName turns the relative path into zip form, for example backslashes become
                // forward slashes.
                ZipEntry entry = new ZipEntry(ZipEntry.CleanName(filePath.Substring(folderOffset)));
                entry.DateTime = System.DateTime.MaxValue;
                // The size is set before PutNextEntry so the entry header carries it ahead of the
                // data.
                entry.Size = fi.Length;
                zipStream.PutNextEntry(entry);

                byte[] bytes = new byte[BUFFER_SIZE];
                using (FileStream fs = File.OpenRead(filePath))
                {
                    StreamUtils.Copy(fs, zipStream, bytes);
                }
                zipStream.CloseEntry();
            }

            string[] folders = Directory.GetDirectories(sourceDir);
            System.Array.Sort(folders);
            foreach (string folder in folders)
            {
                ZipFolder(folder, zipStream, folderOffset, searchPatterns);
            }
        }

        /// <summary>
        /// Reads one entry from an already open ZipFile, matching the name case-insensitively.
        /// Returns null and logs when the entry is missing, is a directory, or an exception is
        /// thrown. The ZipFile is not closed here, so the caller keeps ownership of it.
        /// </summary>
        public static byte[] ExtractFileToMemory(ZipFile zf, string fileName)
        {
            try
            {
                int ind = zf.FindEntry(fileName, true);
                if (ind == -1)
                {
                    Log.LogError(fileName + " not find in zip file");
                    return null;
                }
                ZipEntry ze = zf[ind];
                if (!ze.IsFile)
                {
                    Log.LogError(fileName + " is not a valid file in zip file");
                    return null;
                }
                // The buffer is sized from the entry's uncompressed size and ReadFully fills it
                // completely; a failure while reading ends in the catch as a logged null.
                byte[] data = new byte[ze.Size];
                using (Stream stream = zf.GetInputStream(ze))
                {
                    StreamUtils.ReadFully(stream, data);
                    return data;
                }
            }
            catch (System.Exception ex)
            {
                Log.LogError(fileName + " Caught Exception in ExtractZipFileToMemory " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Opens the zip at zipPack itself and closes it in finally. Unlike the other overload, it
        /// returns null without logging for a missing or directory entry and lets exceptions reach
        /// the caller. A null or empty password means no password is set.
        /// </summary>
        public static byte[] ExtractFileToMemory(string zipPack, string fileName, string password = "")
        {
            ZipFile zf = null;
            try
            {
                zf = new ZipFile(File.OpenRead(zipPack));
                if (!string.IsNullOrEmpty(password))
                {
                    zf.Password = password;
                }
                int ind = zf.FindEntry(fileName, true);
                if (ind == -1)
                {
                    return null;
                }
                ZipEntry ze = zf[ind];
                if (!ze.IsFile)
                {
                    return null;
                }
                byte[] data = new byte[ze.Size];
                StreamUtils.ReadFully(zf.GetInputStream(ze), data);
                return data;
            }
            finally
            {
                if (zf != null)
                {
                    // Set before Close so the FileStream from File.OpenRead is closed together
                    // with the archive.
                    zf.IsStreamOwner = true;
                    zf.Close();
                }
            }
        }

        /// <summary>
        /// 解压file文件到指定路径
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetPath"></param>
        public static void Unzip(string sourceFile, string targetPath, System.Action<int> callback = null)
        {
            // A missing archive throws before any folder is created.
            if (!File.Exists(sourceFile))
            {
                throw new FileNotFoundException("file not found: " + sourceFile);
            }

            // Entries are counted in a separate ZipFile pass first, so progress can be given as a
            // percentage while the ZipInputStream pass below reads the archive sequentially.
            int totalSize = 0;
            int nowSIze = 0;
            using (ZipFile zipFiles = new ZipFile(sourceFile))
            {
                totalSize = (int)zipFiles.Count;
            }

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            // The full target path gets a trailing separator so the prefix test below cannot
            // accept a sibling folder such as "out2" for the target "out".
            string fullTargetPath = Path.GetFullPath(targetPath);
            if (!fullTargetPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !fullTargetPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                fullTargetPath += Path.DirectorySeparatorChar;
            }

            FileStream streamToZip = new FileStream(sourceFile, FileMode.Open);
            using (ZipInputStream zipinputstream = new ZipInputStream(streamToZip))
            {
                ZipEntry entry = null;
                byte[] data = new byte[BUFFER_SIZE];
                while ((entry = zipinputstream.GetNextEntry()) != null)
                {
                    string savePath = targetPath + "/" + entry.Name;
                    string fullSavePath = Path.GetFullPath(savePath);
                    // Rejects any entry whose resolved path leaves the target folder; for example
                    // "../x.txt" resolves beside "out" and throws InvalidDataException, and files
                    // written before it stay on disk. Appending a separator lets an entry that
                    // resolves to the target folder itself pass.
                    if (!(fullSavePath + Path.DirectorySeparatorChar).StartsWith(fullTargetPath, StringComparison.Ordinal))
                    {
                        throw new InvalidDataException("zip entry is outside the target path: " + entry.Name);
                    }
                    string dirPath = Path.GetDirectoryName(savePath);
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    // Directory entries end with a slash and so have an empty file name; for them
                    // only the folder above is created.
                    if (Path.GetFileName(savePath) != string.Empty)
                    {
                        using (FileStream streamWriter = File.Create(savePath))
                        {
                            int size = zipinputstream.Read(data, 0, data.Length);
                            while (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                                size = zipinputstream.Read(data, 0, data.Length);
                            }
                        }
                    }
                    ++nowSIze;
                    if (callback != null)
                    {
                        // Integer percent of entries processed, not of bytes: the 3rd of 8 entries
                        // reports 100*3/8 = 37, and the 8th reports 100.
                        callback(100 * nowSIze / totalSize);
                    }
                }
            }
            streamToZip.Close();
        }

        /// <summary>
        /// targetFile 为targz类型
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="targetFile"></param>
        public static void GZip(string sourceDir, string targetFile)
        {
            // Writes sourceDir and everything below it into a gzip-compressed tar at targetFile,
            // with entry names made relative to sourceDir through RootPath.
            Stream outStream = File.Create(targetFile);
            Stream gzoStream = new GZipOutputStream(outStream);
            TarArchive tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);

            // Note that the RootPath is currently case sensitive and must be forward slashes e.g. "c:/temp"
            // and must not end with a slash, otherwise cuts off first char of filename
            tarArchive.RootPath = sourceDir.Replace('\\', '/');
            // For example "c:/temp/" becomes "c:/temp".
            if (tarArchive.RootPath.EndsWith("/"))
            {
                tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);
            }

            try
            {
                _AddDirectoryFilesToTar(tarArchive, sourceDir, true);
            }
            finally
            {
                // The tar, gzip and file streams are closed even when adding files throws.
                tarArchive.Close();
                outStream.Close();
                gzoStream.Close();
            }
        }

        /// <summary>
        /// destFolder 为目录
        /// </summary>
        /// <param name="gzArchiveName"></param>
        /// <param name="destFolder"></param>
        public static void UnGZip(string gzArchiveName, string destFolder)
        {
            // Extracts every entry of the tar.gz into destFolder; all three streams are closed
            // even if extraction throws.
            Stream inStream = File.OpenRead(gzArchiveName);
            Stream gzipStream = new GZipInputStream(inStream);

            TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream);
            try
            {
                tarArchive.ExtractContents(destFolder);
            }
            finally
            {
                tarArchive.Close();

                gzipStream.Close();
                inStream.Close();
            }
        }

        /// <summary>
        /// Each call writes the directory's own entry, then its files, then, when recurse is true,
        /// repeats this for every subfolder. The result is a depth-first listing in which each
        /// directory comes before its contents.
        /// </summary>
        private static void _AddDirectoryFilesToTar(TarArchive tarArchive, string sourceDirectory, bool recurse)
        {
            // Optionally, write an entry for the directory itself.
            // Specify false for recursion here if we will add the directory's files individually.
            TarEntry tarEntry = TarEntry.CreateEntryFromFile(sourceDirectory);
            tarArchive.WriteEntry(tarEntry, false);

            // Write each file to the tar.
            string[] filenames = Directory.GetFiles(sourceDirectory);
            foreach (string filename in filenames)
            {
                tarEntry = TarEntry.CreateEntryFromFile(filename);
                // A file has no children, so the recursion flag has no effect here.
                tarArchive.WriteEntry(tarEntry, true);
            }

            if (recurse)
            {
                string[] directories = Directory.GetDirectories(sourceDirectory);
                foreach (string directory in directories)
                {
                    _AddDirectoryFilesToTar(tarArchive, directory, recurse);
                }
            }
        }
    }
}
