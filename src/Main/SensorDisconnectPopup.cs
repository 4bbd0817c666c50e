using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace Main
{
    /// <summary>
    /// Fills in the warning that ConnectionMonitor shows. Each UI reference is optional, and
    /// unassigned ones are skipped.
    /// </summary>
    public class SensorDisconnectPopup : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField] private Image sensorIconDisplay; // Drag a standard UI Image here
        [SerializeField] private TextMeshProUGUI sensorNameText;
        [SerializeField] private GameObject exclamationIcon; // Your generic warning sign object

        [Header("Sensor-Specific Icons")]
        [SerializeField] private List<Sprite> sensorIcons;

        /// <summary>
        /// Updates the popup visuals based on which sensor failed.
        /// </summary>
        /// <param name="sensorIndex">0 to 2 for the arm sensors, 3 for the pad.</param>
        /// <param name="failedSensorName">The string name (like "Upper Arm" or "Forearm").</param>
        public void Show(int sensorIndex, string failedSensorName)
        {
            // 1. Update the name text
            if (sensorNameText != null)
            {
                // A null name shows as empty text.
                sensorNameText.text = failedSensorName ?? string.Empty;
            }

            // 2. Swap the icon sprite safely
            if (sensorIconDisplay != null && sensorIcons != null && sensorIndex < sensorIcons.Count)
            {
                // Icons are looked up by sensor index, so the list order must follow Master, Upper
                // Arm, Forearm, Pad. When the index has no icon, the previous sprite stays.
                sensorIconDisplay.sprite = sensorIcons[sensorIndex];
                sensorIconDisplay.gameObject.SetActive(true);
            }
            
            // 3. Make sure the exclamation mark is turned on
            if (exclamationIcon != null)
            {
                exclamationIcon.gameObject.SetActive(true);
            }
        }
    }
}
