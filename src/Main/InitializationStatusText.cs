/*
 * Updates a status banner every frame from the aggregate sensor state that DeviceStatus publishes
 * through LocationPointer. It shows an off message or a syncing message, and once all three body
 * sensors are active it shows a message based on whether initialization has finished and which arm
 * was selected. Localized strings are fetched from the serialized LocalizedString fields on every
 * frame.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Localization;

namespace Main
{
    public class InitializationStatusText : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _textBox;

        [SerializeField] private LocalizedString Device_Status_Off;
        [SerializeField] private LocalizedString Device_Status_Sync;
        [SerializeField] private LocalizedString Device_Status_Initialized_Right;
        [SerializeField] private LocalizedString Device_Status_Initialized_Left;
        [SerializeField] private LocalizedString Device_Status_Initialized;
        [SerializeField] private LocalizedString Device_Status_Not_Initialized;

        private void Update()
        {
            // Relies on a DeviceStatus having registered itself in LocationPointer during its
            // Awake.
            var deviceStatus = Control.LocationPointer.deviceStatus;
            
            switch (deviceStatus.GetAggregateState())
            {
                // Not all sensors are powered on
                case DeviceStatus.AggregateSensorState.NotAllOn:
                    _text.text = Device_Status_Off.GetLocalizedString();
                    _textBox.color = new Color32(186, 26, 26, 255); // Bad: Red
                    break;

                // Sensors are turned on but still calibrating
                case DeviceStatus.AggregateSensorState.SomeInitializing:
                    _text.text = Device_Status_Sync.GetLocalizedString();
                    _textBox.color = new Color32(86, 96, 102, 255); // Neutral: Gray
                    break;

                case DeviceStatus.AggregateSensorState.AllActive:
                    // InitializationMaster writes 2 once its three-second wait ends; any other
                    // value shows the not-initialized message.
                    if (Control.LocationPointer.dataToMatlab.initializationStatus == 2f)
                    {
                        // Now that we know everything is on and calibrated, check the specific state
                        if (Control.LocationPointer.dataToMatlab.selectedArm == SelectedArm.Right)
                        {
                            _text.text = Device_Status_Initialized_Right.GetLocalizedString();
                            // The box turns red only when the patient's recorded arm is exactly
                            // "Left" while Right is selected; any other value, including an empty
                            // one, gives gray.
                            _textBox.color = Control.LocationPointer.currentPatient.arm != "Left" ? new Color32(86, 96, 102, 255) : new Color32(186, 26, 26, 255);
                        }
                        else if (Control.LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
                        {
                            _text.text = Device_Status_Initialized_Left.GetLocalizedString();
                            // The mirror case: red only when the recorded arm is exactly "Right"
                            // while Left is selected.
                            _textBox.color = Control.LocationPointer.currentPatient.arm != "Right" ? new Color32(86, 96, 102, 255) : new Color32(186, 26, 26, 255);
                        }
                        else // Fallback if arm is not selected but things are still initialized
                        {
                            // With no arm selected there is nothing to compare, so the box stays
                            // gray.
                            _textBox.color = new Color32(86, 96, 102, 255);
                            _text.text = Device_Status_Initialized.GetLocalizedString();
                        }
                    }
                    else
                    {
                        _textBox.color = new Color32(86, 96, 102, 255);
                        _text.text = Device_Status_Not_Initialized.GetLocalizedString();
                    }
                    break;
            }
        }
    }
}
