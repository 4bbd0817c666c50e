/*
 * Shows an AssessmentElement as a menu button and loads the Reaching scene additively when it is
 * pressed.
 */
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Main
{
    public class AssessmentElementButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tName;
        [SerializeField] private TextMeshProUGUI bimeoMode;
        [SerializeField] private Image bimeoModeIcon;
        [SerializeField] private Sprite[] bimeoIcons;
        public void SetData(AssessmentElement assessmentElement)
        {
            tName.text = assessmentElement.GetName();
           
            // imageIndex must lie within bimeoIcons, or this line throws.
            bimeoModeIcon.sprite = bimeoIcons[assessmentElement.imageIndex];
            bimeoMode.text = "";
        }

        public void StartAssessmnetButton()
        {
            // Loads Reaching no matter which element the button shows.
            SceneManager.LoadSceneAsync(SceneNames.Reaching, LoadSceneMode.Additive);
        }
    }
}
