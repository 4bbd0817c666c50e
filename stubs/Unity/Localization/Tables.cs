// Stand-in for the localization package's table types (UnityEngine.Localization.Tables), read from CSV files; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Localization.Tables
{
    /// <summary>Names a table collection (a file <c>Localization/&lt;name&gt;.csv</c>).</summary>
    [Serializable]
    public struct TableReference
    {
        [SerializeField] private string m_TableCollectionName;

        public string TableCollectionName => m_TableCollectionName;

        public static implicit operator TableReference(string tableCollectionName) =>
            new TableReference { m_TableCollectionName = tableCollectionName };
    }

    /// <summary>Names an entry of a table by its key.</summary>
    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] private string m_Key;

        public string Key => m_Key;

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { m_Key = key };
    }

    public class StringTableEntry
    {
        internal StringTableEntry(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// Returns the stored cell text unchanged; the localization package's entry can also apply
        /// smart formatting, which this stub never does.
        /// </summary>
        public string GetLocalizedString() => Value;
    }

    /// <summary>The entries of one table for one locale: the CSV column whose header ends with "(code)".</summary>
    public class StringTable
    {
        private readonly Dictionary<string, StringTableEntry> m_Entries = new Dictionary<string, StringTableEntry>();

        /// <summary>The entry for the key, or null when the table has none (or an empty cell).</summary>
        public StringTableEntry GetEntry(string key) =>
            key != null && m_Entries.TryGetValue(key, out StringTableEntry entry) ? entry : null;

        /// <summary>Reads the table file; null when the file or the locale's column is missing.</summary>
        internal static StringTable Load(string tableCollectionName, Locale locale)
        {
            string path = Path.Combine(Application.dataPath, "Localization", tableCollectionName + ".csv");
            if (string.IsNullOrEmpty(tableCollectionName) || !File.Exists(path))
            {
                return null;
            }
            List<List<string>> rows = ParseCsv(File.ReadAllText(path));
            int column = rows.Count > 0 ? rows[0].FindIndex(h => h.Trim().EndsWith("(" + locale.Code + ")")) : -1;
            // Column 0 holds the keys, so a header there never counts as a locale. For example,
            // with the headers "Key,English(en)" and the code "en", column is 1.
            if (column < 1)
            {
                return null;
            }
            StringTable table = new StringTable();
            for (int i = 1; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                if (row.Count > column && row[0].Length > 0 && row[column].Length > 0)
                {
                    table.m_Entries[row[0]] = new StringTableEntry(row[column]);
                }
            }
            return table;
        }

        /// <summary>RFC 4180: quoted fields may hold commas, line breaks and doubled quotes.</summary>
        internal static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
