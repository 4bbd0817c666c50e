/*
 * Shows a popup with an assessment's localized title and its longer instruction text, which is
 * loaded at run time from a localized TextAsset. Setup resolves the title through the shared
 * string table and maps the program id to an asset key with GetAssetKey. It then shows a loading
 * message, awaits the asset, and replaces the text with the title followed by the file's contents.
 * Either the close button or the background dimmer destroys the popup, and OnDestroy removes the
 * listeners that Awake added.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Control;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Threading.Tasks; // Required for async/await

namespace Main
{
    public class AssessmentInfoPopup : MonoBehaviour
    {
        /// <summary>
        /// Asset table queried in Setup together with the key from GetAssetKey; it is also named in
        /// the load-failure log.
        /// </summary>
        [Header("Localization")]
        [Tooltip("The name of the Asset Table containing your .txt files")]
        private string _assetTableName = "AssessmentInstructionsTable";

        [SerializeField] private TextMeshProUGUI infoText;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button backgroundDimmerButton;

        private void Awake()
        {
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(ClosePopup);
            }
            if (backgroundDimmerButton != null)
            {
                backgroundDimmerButton.onClick.AddListener(ClosePopup);
            }
        }

        /// <summary>
        /// Returns to the caller at the first await, so the text shows the loading message until
        /// the asset arrives; every branch writes the title, two line breaks, then a body.
        /// </summary>
        public async void Setup(AssessmentProgram program)
        {
            var stringTable = LocalizationSettings.StringDatabase.GetTable("BimeoLanguagesTable");
            // If the table has no entry for tName, the raw tName itself is shown as the title.
            string title = stringTable.GetEntry(program.tName)?.GetLocalizedString() ?? program.tName;
            
            // Get the key for the .txt file asset
            string entryKey = GetAssetKey(program.id);
            
            // An id outside the known set yields a null key, so the popup shows the not-found
            // message and no asset load is started.
            if (string.IsNullOrEmpty(entryKey))
            {
                // A missing message entry gives null, which concatenation turns into an empty
                // body, leaving only the title.
                infoText.text = title + "\n\n" + stringTable.GetEntry("Popup_Error_Key_Not_Found")?.GetLocalizedString();
                return;
            }

            // Load the .txt asset
            infoText.text = title + "\n\n" + stringTable.GetEntry("Popup_Loading_Description")?.GetLocalizedString();

            // Fetch the localized asset reference
            AsyncOperationHandle<TextAsset> handle = LocalizationSettings.AssetDatabase.GetLocalizedAssetAsync<TextAsset>(
                _assetTableName, 
                entryKey
            );

            // Wait for the asset to load (non-blocking)
            TextAsset textAsset = await handle.Task;
            // The popup may have been closed while the asset loaded.
            if (infoText == null) return;

            // Null here means no asset could be resolved for this key in the current locale.
            if (textAsset != null)
            {
                // Asset loaded successfully! textAsset.text now contains the raw string from your .txt file.
                infoText.text = title + "\n\n" + textAsset.text;
            }
            else
            {
                Debug.LogError($"Failed to load text asset for key: {entryKey} in table: {_assetTableName}");
                infoText.text = title + "\n\n" + stringTable.GetEntry("Popup_Description_Not_Found")?.GetLocalizedString();
            }
        }


        private string GetAssetKey(string programId)
        {
            switch (programId)
            {
                // Ids 1 and 3 use keys named after their assessment, and 2, 4, 5 and 6 use
                // numbered keys; each key has to exist in the asset table for the load to succeed.
                case "1": return "Reaching"; 
                case "2": return "Assessment_2_Desc";
                case "3": return "Tremor";
                case "4": return "Assessment_4_Desc";
                case "5": return "Assessment_5_Desc";
                case "6": return "Assessment_6_Desc";
                // Any other id, including null, is logged and returns null, which Setup treats as
                // a missing key.
                default:
                    Debug.LogError($"Program ID {programId} is not defined for descriptions.");
                    return null;
            }
        }

        void ClosePopup()
        {
            // Destroying the GameObject triggers OnDestroy, which detaches both button listeners.
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            // Uses the same null checks as Awake, so a popup with only one button assigned still
            // tears down without errors.
            if (closeButton != null)
            {
                closeButton.onClick.RemoveListener(ClosePopup);
            }
            if (backgroundDimmerButton != null)
            {
                backgroundDimmerButton.onClick.RemoveListener(ClosePopup);
            }
        }
    }
}
