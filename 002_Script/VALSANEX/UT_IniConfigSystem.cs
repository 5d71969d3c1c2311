/*
 * Ini settings read from a text asset of the built-in resources: "[section]" lines open a
 * section, "key=value" lines set a value in it, lines starting with ';' or '#' are comments.
 * Load replaces what an earlier Load read; before any Load every lookup gives its default.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace VALSANEX
{
    public class UT_IniConfigSystem : Singleton<UT_IniConfigSystem>
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_sections = new Dictionary<string, Dictionary<string, string>>();

        public void Load(string file)
        {
            m_sections.Clear();
            TextAsset asset = Resources.Load<TextAsset>(file);
            if (asset == null)
            {
                Debug.LogError("UT_IniConfigSystem: cannot load " + file);
                return;
            }
            Dictionary<string, string> section = null;
            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!m_sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>();
                        m_sections[name] = section;
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (section != null && eq > 0)
                {
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        /// <summary>Gives the value as written, or null (and false) when the key is absent.</summary>
        public bool Get(string section, string key, out string value)
        {
            Dictionary<string, string> values;
            value = null;
            return section != null && key != null && m_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value);
        }

        public int GetIntValue(string section, string key, int defaultValue)
        {
            string text;
            int value;
            return Get(section, key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public float GetFloatValue(string section, string key, float defaultValue)
        {
            string text;
            float value;
            return Get(section, key, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
