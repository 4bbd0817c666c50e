// Stand-in for the localization package's Locale, LocalizedString and LocalizeStringEvent (UnityEngine.Localization); see README.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    /// <summary>A language; its <see cref="Code"/> picks the table column headed "Name(code)".</summary>
    public class Locale
    {
        public Locale(string code)
        {
            Code = code;
        }

        public string Code { get; }
    }

    /// <summary>A table entry looked up on demand, formatted with <see cref="Arguments"/> like string.Format.</summary>
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] private TableReference m_TableReference;
        [SerializeField] private TableEntryReference m_TableEntryReference;
        [NonSerialized] private IList<object> m_Arguments;

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            m_TableReference = tableReference;
            m_TableEntryReference = entryReference;
        }

        public TableReference TableReference
        {
            get => m_TableReference;
            set => m_TableReference = value;
        }

        public TableEntryReference TableEntryReference
        {
            get => m_TableEntryReference;
            set => m_TableEntryReference = value;
        }

        public IList<object> Arguments
        {
            get => m_Arguments;
            set => m_Arguments = value;
        }

        /// <summary>The entry's text in the selected locale, formatted with the arguments; null when missing.</summary>
        public string GetLocalizedString()
        {
            string text = LocalizationSettings.StringDatabase.GetLocalizedString(m_TableReference, m_TableEntryReference);
            return text != null && m_Arguments != null && m_Arguments.Count > 0
                ? string.Format(text, m_Arguments.ToArray())
                : text;
        }
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Sends the text of <see cref="StringReference"/> to <see cref="OnUpdateString"/> when enabled,
    /// when the entry changes and on <see cref="RefreshString"/>.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString m_StringReference = new LocalizedString();
        [SerializeField] private UnityEvent<string> m_UpdateString = new UnityEvent<string>();

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set
            {
                m_StringReference = value;
                RefreshString();
            }
        }

        public UnityEvent<string> OnUpdateString => m_UpdateString;

        public void SetEntry(string entryName)
        {
            m_StringReference.TableEntryReference = entryName;
            RefreshString();
        }

        public void RefreshString()
        {
            m_UpdateString.Invoke(m_StringReference.GetLocalizedString());
        }

        private void OnEnable()
        {
            RefreshString();
        }
    }
}
