/*
 * A loaded config table: its rows by id (the first field of each record). Records whose first
 * field is not a number (a header line) are skipped.
 */
using System.Collections.Generic;

namespace GCGame.Table
{
    public interface IResConfigTable
    {
        void AddRecord(string[] values);
    }

    /// <summary>A row of a config table: its id and its fields as read.</summary>
    public class CsvConfigRow
    {
        public int Id;
        public string[] Values;
    }

    public class CResConfigData<T> : IResConfigTable where T : CsvConfigRow, new()
    {
        private readonly Dictionary<int, T> m_rows = new Dictionary<int, T>();

        public int Count
        {
            get { return m_rows.Count; }
        }

        public T Get(int id)
        {
            T row;
            return m_rows.TryGetValue(id, out row) ? row : null;
        }

        public void AddRecord(string[] values)
        {
            int id;
            if (values.Length == 0 || !int.TryParse(values[0].Trim(), out id))
            {
                return;
            }
            T row = new T();
            row.Id = id;
            row.Values = values;
            m_rows[id] = row;
        }
    }
}
