/*
 * Base of the config-table readers: Load reads the table file FileName (from the game's bundles or
 * Resources), decodes it when the table is shipped encoded, and hands each record (one line,
 * fields split by ';') to ParseCsvFile. The table is kept in the GlobalRes field named KeyName +
 * "Config" (set even when the file is missing, so GlobalRes.Get does not try again each call); the
 * base ParseCsvFile adds the record there as a row.
 */
using System.Reflection;
using System.Text;
using Games;
using UnityEngine;

namespace GCGame.Table
{
    public abstract class CsvTableReader
    {
        public string KeyName;
        public string FileName;
        public bool IsNeedDecode;

        private IResConfigTable m_table;

        public bool Load()
        {
            FieldInfo field = typeof(GlobalRes).GetField(KeyName + "Config");
            if (field != null)
            {
                m_table = (IResConfigTable)System.Activator.CreateInstance(field.FieldType);
                field.SetValue(GlobalRes.Instance, m_table);
            }

            TextAsset asset = VALSANEX.ResourceMgr.SyncLoadResourceBase<TextAsset>(FileName, false, false);
            if (asset == null)
            {
                return false;
            }
            byte[] bytes = (byte[])asset.bytes.Clone();
            if (IsNeedDecode)
            {
                Encryption.Hrgdecrypt(bytes, bytes.Length);
            }

            foreach (string line in ConvertBytes2String(bytes).Split('\n'))
            {
                string record = line.Trim();
                if (record.Length == 0 || record.StartsWith("#"))
                {
                    continue;
                }
                ParseCsvFile(Encoding.UTF8.GetBytes(record));
            }
            SaveToLocal(bytes);
            return true;
        }

        /// <summary>One record: the base keeps it as a row of the table.</summary>
        public virtual void ParseCsvFile(byte[] bytes)
        {
            if (m_table != null)
            {
                m_table.AddRecord(ConvertBytes2String(bytes).Split(';'));
            }
        }

        /// <summary>Lets a reader keep the whole table text; the base keeps nothing more.</summary>
        public virtual bool SaveToLocal(byte[] bytes)
        {
            return false;
        }

        public string ConvertBytes2String(byte[] bytes)
        {
            string text = Encoding.UTF8.GetString(bytes);
            return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
        }
    }
}
