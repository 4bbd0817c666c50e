/*
 * Drives one assessment entry in a menu list. SetData fills the localized name, the mode label and
 * the icon from an AssessmentProgram, and keeps that program for later clicks. The info button
 * opens a popup set up with the stored program, and StartAssessment copies the program's device
 * mode and joint into the shared LocationPointer.dataToMatlab. Entries whose id is not accepted by
 * CheckIfImplemented are made non-interactive. The listener added in Awake is removed again in
 * OnDestroy.
 */
using Control;
using Games;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Main
{
    public class AssessmentButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tName;
        [SerializeField] private TextMeshProUGUI bimeoMode;
        [SerializeField] private RawImage bimeoModeIcon;
        
        [SerializeField] private Button infoButton;
        [SerializeField] private GameObject infoPopupPrefab;
        
        //These are the icons for the assessments
        [SerializeField] private Texture[] assessmentIcons;

        
        /// <summary>
        /// Indexed by the mode code, so it needs at least seven entries to cover codes "0" to "6".
        /// </summary>
        [SerializeField] private System.Collections.Generic.List<LocalizedString> bimeoModeText;
        
        /// <summary>
        /// Null until SetData runs, and both the info popup and StartAssessment read it.
        /// </summary>
        private AssessmentProgram _assessmentProgram;
        
        private void Awake()
        {
            if (infoButton != null)
            {
                infoButton.onClick.AddListener(HandleInfoClick);
            }
        }

        private void HandleInfoClick()
        {
            if (infoPopupPrefab != null)
            {
                // Dynamically instantiate it onto the root canvas
                Transform canvasTransform = GetComponentInParent<Canvas>().rootCanvas.transform;
                GameObject popupInstance = Instantiate(infoPopupPrefab, canvasTransform);

                // Get the popup script and configure it
                AssessmentInfoPopup infoPopup = popupInstance.GetComponent<AssessmentInfoPopup>();
                if (infoPopup != null)
                {
                    // If the info button is clicked before SetData, the popup receives null.
                    infoPopup.Setup(_assessmentProgram); 
                }
            }
        }

        public void SetData(AssessmentProgram assessmentProgram)
        {
            tName.text = LocalizationSettings.StringDatabase.GetLocalizedString((TableReference)"BimeoLanguagesTable",
                (TableEntryReference)assessmentProgram.tName, LocalizationSettings.SelectedLocale);
           
            // A code outside "0" to "6" keeps whatever text the label already had.
            bimeoMode.text = assessmentProgram.bimeoMode switch
            {
                "0" => bimeoModeText[0].GetLocalizedString(),
                "1" => bimeoModeText[1].GetLocalizedString(), 
                "2" => bimeoModeText[2].GetLocalizedString(), 
                "3" => bimeoModeText[3].GetLocalizedString(), 
                "4" => bimeoModeText[4].GetLocalizedString(), 
                "5" => bimeoModeText[5].GetLocalizedString(), 
                "6" => bimeoModeText[6].GetLocalizedString(), 
                _ => bimeoMode.text
            };
            
            // The id is one-based, so id "3" selects assessmentIcons[2]. A non-numeric id throws
            // from int.Parse before the program is stored.
            bimeoModeIcon.texture = assessmentIcons[int.Parse(assessmentProgram.id) - 1];
            _assessmentProgram = assessmentProgram;
            
            // This must run after the field is set, because CheckIfImplemented reads it. Only ids
            // "1" and "3" leave the button interactable, and nothing here turns it back on.
            if (!CheckIfImplemented())
            {
                GetComponent<Button>().interactable = false;
            }
        }

        private bool CheckIfImplemented()
        {
            switch (_assessmentProgram.id)
            {
                case "1":
                    return true;
                case "3":
                    return true;
                default:
                    return false;
            }
        }

        public void StartAssessment()
        {
            Debug.LogWarning("Correctly implement StartAssessment.");

            // settings comes from GetSettings and is null for an unknown mode code, in which case
            // these lines throw.
            LocationPointer.dataToMatlab.deviceMode = _assessmentProgram.settings.deviceModeValue;
            LocationPointer.dataToMatlab.jointOfInterest = _assessmentProgram.settings.jointTypeValue;
            Debug.LogError("Implement a different system for loading assessments");
        }
        
        public void StartReaching()
        {
            // Additive loading keeps the current scene loaded alongside Reaching.
            SceneManager.LoadSceneAsync(Control.SceneNames.Reaching, LoadSceneMode.Additive);
        }
        
        private void OnDestroy()
        {
            if (infoButton != null) infoButton.onClick.RemoveListener(HandleInfoClick);
        }
    }
}
