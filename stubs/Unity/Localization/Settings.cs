// Stand-in for the localization package's settings and databases (UnityEngine.Localization.Settings); see README.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    /// <summary>Accepted for the engine's signatures; there is one language, so nothing to fall back to.</summary>
    public enum FallbackBehavior
    {
        UseProjectSettings
    }

    public class LocalizationSettings
    {
        private static readonly Task<LocalizationSettings> s_Initialization = Task.FromResult(new LocalizationSettings());

        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static LocalizedAssetDatabase AssetDatabase { get; } = new LocalizedAssetDatabase();
        public static Locale SelectedLocale { get; set; } = new Locale("en");

        /// <summary>Tables load on first use, so initialization is complete from the start.</summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation =>
            new AsyncOperationHandle<LocalizationSettings>(s_Initialization);
    }

    public class LocalizedStringDatabase
    {
        private readonly Dictionary<string, StringTable> m_Tables = new Dictionary<string, StringTable>();

        /// <summary>The table in the locale (default: the selected one), read once and cached; null when missing.</summary>
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            string id = tableReference.TableCollectionName + "|" + locale.Code;
            lock (m_Tables)
            {
                if (!m_Tables.TryGetValue(id, out StringTable table))
                {
                    table = StringTable.Load(tableReference.TableCollectionName, locale);
                    m_Tables[id] = table;
                }
                return table;
            }
        }

        /// <summary>The entry's text, or null when the table or the entry is missing.</summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference,
            Locale locale = null, FallbackBehavior fallbackBehavior = FallbackBehavior.UseProjectSettings)
        {
            return GetTable(tableReference, locale)?.GetEntry(tableEntryReference.Key)?.GetLocalizedString();
        }
    }

    public class LocalizedAssetDatabase
    {
        /// <summary>Loads <c>Localization/&lt;table&gt;/&lt;key&gt;.txt</c> as a TextAsset; the task gives null when
        /// there is no such file or TObject is not TextAsset.</summary>
        public AsyncOperationHandle<TObject> GetLocalizedAssetAsync<TObject>(TableReference tableReference,
            TableEntryReference tableEntryReference) where TObject : Object
        {
            string path = Path.Combine(Application.dataPath, "Localization", tableReference.TableCollectionName ?? "",
                tableEntryReference.Key + ".txt");
            TObject asset = File.Exists(path) ? new TextAsset(File.ReadAllText(path)) as TObject : null;
            return new AsyncOperationHandle<TObject>(Task.FromResult(asset));
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>A finished or pending load; <see cref="Task"/> gives its result.</summary>
    public readonly struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(Task<TObject> task)
        {
            Task = task;
        }

        public Task<TObject> Task { get; }

        public bool IsDone => Task != null && Task.IsCompleted;
    }
}
