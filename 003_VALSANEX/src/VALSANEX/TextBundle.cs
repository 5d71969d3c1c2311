/*
 * Gives raw bytes for named entries from either a zip archive or a Unity asset bundle, picked once
 * at construction. In zip mode the file stream stays open for the object's lifetime, and the
 * archive gets the static Password only when that is non-empty. UnLoad releases whichever source
 * was opened.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace VALSANEX
{
    public class TextBundle
    {
        private static string Password;

        private string _name;
        private bool _isZip;
        private ZipFile _zipFile;
        private AssetBundle _assetBundle;

        public TextBundle(string name, string bundlePath, bool isZip)
        {
            _name = name;
            _isZip = isZip;
            if (isZip)
            {
                FileStream fs = File.OpenRead(bundlePath);
                _zipFile = new ZipFile(fs);
                if (!string.IsNullOrEmpty(Password))
                {
                    _zipFile.Password = Password;
                }
            }
            else
            {
                _assetBundle = AssetBundle.LoadFromFile(bundlePath);
            }
        }

        /// <summary>
        /// Zip mode extracts the entry into memory; bundle mode reads the bytes of a TextAsset.
        /// </summary>
        public byte[] LoadAsset(string assetPath)
        {
            if (_isZip)
            {
                return ZipHelper.ExtractFileToMemory(_zipFile, assetPath);
            }
            else
            {
                return _assetBundle.LoadAsset<TextAsset>(assetPath).bytes;
            }
        }
        
        /// <summary>
        /// Bundle mode uses Unload(false), keeping already loaded text assets alive.
        /// </summary>
        public void UnLoad()
        {
            if (_isZip)
            {
                if (_zipFile != null)
                {
                    _zipFile.Close();
                }
            }
            else
            {
                if(_assetBundle!=null)
                {
                    _assetBundle.Unload(false);
                }
            }
        }

    }
}
