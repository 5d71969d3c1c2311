// Stand-in for the Unity engine (UnityEngine): small core types (enums, LayerMask, TextAsset, ScriptableObject).
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Small engine enums, a LayerMask that looks names up in a fixed layer table, a TextAsset
    /// holding a name and raw bytes, and an empty ScriptableObject.
    /// </summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    // Unity's numbers: the game sends (int)platform to its servers.
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    // Unity's order: Lua receives the number.
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public struct LayerMask
    {
        // The project's layers: Unity's built-in ones and the game's own (its ELayer enum states them).
        private static readonly string[] s_layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "NewUI", "CityTerrainPick", "Terrain", null, "NPC", "Reflect", "Refract", "RemotePlayer",
            "Soldier", null, "UI_3D", "UI_Top", "Pub", null, "fief_building", "Hiden",
            "UI_Front", "CW_Touch"
        };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_layers, layerName);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this("", new byte[0])
        {
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        // UTF-8, without a leading byte-order mark.
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }
    }

    public class ScriptableObject : Object
    {
    }
}
