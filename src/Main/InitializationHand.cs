/*
 * Prepares the hand-initialization instructions. On Awake it restores a "don't show" toggle from
 * PlayerPrefs and picks the left-arm or right-arm video based on the arm selected in dataToMatlab.
 * SaveToggle writes the toggle back as 1 or 0 and saves at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Control;

namespace Main
{
    public class InitializationHand : MonoBehaviour
    {
        [SerializeField] private VideoClip leftArm;
        [SerializeField] private VideoClip rightArm;
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private Toggle dontShowToggle;

        private void Awake()
        {
            // A missing key reads as 0, so the toggle starts off on first run.
            if (PlayerPrefs.GetInt("HandInitializationToggle") == 1)
            {
                dontShowToggle.isOn = true;
            }
            else
            {
                dontShowToggle.isOn = false;
            }

            // Any selection other than Left, including no selection, plays the right-arm clip.
            if (Control.LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            {
                videoPlayer.clip = leftArm;
            }
            else
            {
                videoPlayer.clip = rightArm;
            }
        }

        public void SaveToggle()
        {
            if (dontShowToggle.isOn)
            {
                PlayerPrefs.SetInt("HandInitializationToggle", 1);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetInt("HandInitializationToggle", 0);
                PlayerPrefs.Save();
            }
        }
    }
}
