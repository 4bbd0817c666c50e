using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

namespace Control.Multilanguage
{
    /// <summary>
    /// Fills the TMP_Dropdown on the same object with localized option texts.
    /// </summary>
    public class LocalizeCustomDropdown : MonoBehaviour
    {
        /// <summary>
        /// Replaces the options and keeps the chosen index, moved to the last option when the new
        /// list is shorter. A changed value raises onValueChanged.
        /// </summary>
        public void FillList(List<LocalizedString> options)
        {
            TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
            List<TMP_Dropdown.OptionData> texts = new List<TMP_Dropdown.OptionData>();
            foreach (LocalizedString option in options)
            {
                texts.Add(new TMP_Dropdown.OptionData(option.GetLocalizedString()));
            }
            int selected = dropdown.value;
            dropdown.ClearOptions();
            dropdown.AddOptions(texts);
            dropdown.value = Mathf.Min(selected, Mathf.Max(0, texts.Count - 1));
            dropdown.RefreshShownValue();
        }
    }
}
