/*
 * Drives a four-slot device panel, with one battery icon and one signal icon per sensor, from the
 * sensor data in LocationPointer.dataFromMatlab and the connection flags in ConnectionMonitor.
 * Each LateUpdate, UpdateDeviceStatus derives an on/off flag for every sensor and feeds it to a
 * per-sensor state machine. That machine moves between no signal, a timed initializing phase and
 * active, and redraws the icons on every call. Awake registers the instance in LocationPointer and
 * seeds the states from the monitor. Other code reads the result through GetAggregateState or
 * SensorStatusCheck, which look only at the first three sensors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Control;

namespace Main
{
    public class DeviceStatus : MonoBehaviour
    {
        // Public enum for the overall status to communicate with other scripts
        public enum AggregateSensorState
        {
            /// <summary>
            /// Every one of sensors 0-2 is Active.
            /// </summary>
            AllActive,
            /// <summary>
            /// None of sensors 0-2 is in NoSignal, but at least one is still in its timed
            /// initializing phase.
            /// </summary>
            SomeInitializing,
            /// <summary>
            /// At least one of sensors 0-2 is in NoSignal; this outranks any sensor that is
            /// initializing.
            /// </summary>
            NotAllOn
        }

        // Internal state machine for each sensor
        private enum SensorState
        {
            NoSignal,
            Initializing,
            Active
        }
        /// <summary>
        /// Seconds a sensor stays in Initializing, counted from accumulated Time.deltaTime, before
        /// it is shown as active.
        /// </summary>
        private const float InitializationDuration = 1f; // Configurable duration

        /// <summary>
        /// Indexed by sensor 0-3, so BatteryIcons and SignalIcons each need at least four entries;
        /// battery needs eight sprites and signal needs four, one per band in DisplaySensorStatus.
        /// </summary>
        [SerializeField] private List<Image> BatteryIcons;
        [SerializeField] private List<Image> SignalIcons;
        [SerializeField] private List<Sprite> battery;
        [SerializeField] private List<Sprite> signal;
        [SerializeField] private Sprite noSignal;
        [SerializeField] private Sprite loadingSignal;
        [SerializeField] private Sprite emptyBattery;

        /// <summary>
        /// Both arrays use the same 0-3 sensor order as the icon lists, and every state starts as
        /// NoSignal, the enum's default value.
        /// </summary>
        private SensorState[] _sensorStates = new SensorState[4];
        private float[] _initializationTimers = new float[4];

        private void Awake()
        {
            // Registering here lets InitializationStatusText read the aggregate state through
            // LocationPointer.
            Control.LocationPointer.deviceStatus = this;
            
            // Initialize states from the ConnectionMonitor to prevent race conditions on scene load
            if (ConnectionMonitor.Instance != null)
            {
                bool[] initialConnections = ConnectionMonitor.Instance.IsSensorConnected;
                // If the monitor's array is shorter than four, it is ignored and every sensor
                // keeps the default NoSignal state.
                if (initialConnections.Length >= 4)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Sensors that are already connected start Active, so they do not go
                        // through the initializing phase again when the scene loads.
                        _sensorStates[i] = initialConnections[i] ? SensorState.Active : SensorState.NoSignal;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per frame after all Update calls; this is the only path that advances the
        /// initializing timers.
        /// </summary>
        private void LateUpdate()
        {
            UpdateDeviceStatus();
        }

        private void UpdateDeviceStatus()
        {
            // Precondition: LocationPointer.dataFromMatlab must be assigned before the first
            // LateUpdate.
            Control.DataFromMatlab data = Control.LocationPointer.dataFromMatlab;
            int error = data.sensorError;

            // Current connection status as known by the ConnectionMonitor.
            bool[] isCurrentlyConnected = (ConnectionMonitor.Instance != null)
                ? ConnectionMonitor.Instance.IsSensorConnected
                : new bool[4]; // Default to all false if monitor instance is missing

            // Update state and logic for each sensor
            UpdateSensorState(0, (error == 28 || error == 24 || error == 20 || error == 16), data.masterSensor, isCurrentlyConnected[0]);
            // A sensor counts as active when sensorError equals one of its four listed codes, and
            // code 16 appears in all three lists. For example, with sensorError 20, sensors 0 and
            // 1 pass and sensor 2 does not.
            UpdateSensorState(1, (error == 23 || error == 19 || error == 20 || error == 16), data.upperArmSensor, isCurrentlyConnected[1]);
            UpdateSensorState(2, (error == 27 || error == 19 || error == 24 || error == 16), data.forearmSensor, isCurrentlyConnected[2]);
            // The pad uses its own padStatus field rather than sensorError; it is drawn like the
            // others but left out of the aggregate state.
            UpdateSensorState(3, (data.padStatus == 1), data.padSensor, isCurrentlyConnected[3]);
        }

        /// <summary>
        /// isSensorActiveInMatlab drives every transition, while isKnownToBeActive is consulted
        /// only when leaving NoSignal.
        /// </summary>
        private void UpdateSensorState(int index, bool isSensorActiveInMatlab, Control.SensorStatus sensorData, bool isKnownToBeActive)
        {
            Image batteryIcon = BatteryIcons[index];
            Image signalIcon = SignalIcons[index];

            switch (_sensorStates[index])
            {
                case SensorState.NoSignal:
                    if (isSensorActiveInMatlab) // Detection from MATLAB: "Ok to initialize!"
                    {
                        // If the ConnectionMonitor already knows the sensor is active,
                        // skip initialization and go straight to Active.
                        if (isKnownToBeActive)
                        {
                            // Because Initializing is skipped here, a sensor the monitor already
                            // reports as connected shows its battery and signal immediately.
                            _sensorStates[index] = SensorState.Active;
                            DisplaySensorStatus(batteryIcon, signalIcon, sensorData);
                        }
                        else // Only enter the initializing state for sensors coming online.
                        {
                            _sensorStates[index] = SensorState.Initializing;
                            // The timer restarts at zero on every entry, so a sensor that drops
                            // out and comes back waits the full duration again.
                            _initializationTimers[index] = 0f;
                            DisplayInitializingStatus(batteryIcon, signalIcon);
                        }
                    }
                    else // No signal has been detected from MATLAB
                    {
                        DisplayNoSignal(batteryIcon, signalIcon);
                    }
                    break;

                case SensorState.Initializing:
                    // At 60 frames per second, about 60 frames pass before the one-second
                    // threshold is reached. The MATLAB flag is not read in this state, so a sensor
                    // always completes the phase and becomes Active before it can return to
                    // NoSignal.
                    _initializationTimers[index] += Time.deltaTime;
                    if (_initializationTimers[index] >= InitializationDuration)
                    {
                        _sensorStates[index] = SensorState.Active;
                        DisplaySensorStatus(batteryIcon, signalIcon, sensorData);
                    }
                    else
                    {
                        DisplayInitializingStatus(batteryIcon, signalIcon);
                    }
                    break;

                case SensorState.Active:
                    // Only the MATLAB flag can end the Active state; the monitor's connection flag
                    // is not consulted here.
                    if (!isSensorActiveInMatlab)
                    {
                        _sensorStates[index] = SensorState.NoSignal;
                        DisplayNoSignal(batteryIcon, signalIcon);
                    }
                    else
                    {
                        DisplaySensorStatus(batteryIcon, signalIcon, sensorData);
                    }
                    break;
            }
        }
        
        // Public method For InitializationStatusText.cs to read the status
        public AggregateSensorState GetAggregateState()
        {
            bool isAnyInitializing = false;
            // Index 3, the pad, is left out, so the pad's state never affects the result.
            for (int i = 0; i < 3; i++) // Exclude the pad (index 3)
            {
                // Returns at the first NoSignal, so NotAllOn wins even if an earlier sensor was
                // found initializing.
                if (_sensorStates[i] == SensorState.NoSignal)
                {
                    return AggregateSensorState.NotAllOn;
                }
                if (_sensorStates[i] == SensorState.Initializing)
                {
                    isAnyInitializing = true;
                }
            }

            return isAnyInitializing ? AggregateSensorState.SomeInitializing : AggregateSensorState.AllActive;
        }

        /// <summary>
        /// True only when sensors 0-2 are all Active; the pad's state makes no difference.
        /// </summary>
        public bool SensorStatusCheck()
        {
            // Reads from the state machine
            return GetAggregateState() == AggregateSensorState.AllActive;
        }

        private void DisplayNoSignal(Image batteryIcon, Image signalIcon)
        {
            batteryIcon.sprite = noSignal;
            // The same red that InitializationStatusText uses for its not-all-on banner.
            batteryIcon.color = new Color32(186, 26, 26, 255);
            // The signal icon stays hidden whenever there is no live reading to show.
            signalIcon.enabled = false;
        }

        private void DisplayInitializingStatus(Image batteryIcon, Image signalIcon)
        {
            batteryIcon.sprite = loadingSignal;
            batteryIcon.color = new Color32(7, 17, 22, 255);
            signalIcon.enabled = false;
        }

        /// <summary>
        /// Battery readings use 12-point bands up to 84, then one band up to 100; for example, 50
        /// is above 48 and at most 60, so it selects battery[4]. Values above 100 keep whatever
        /// sprite the previous state set. RSSI is split at 170, 190 and 205, so 180 selects
        /// signal[1] and 206 selects signal[3].
        /// </summary>
        private void DisplaySensorStatus(Image batteryIcon, Image signalIcon, Control.SensorStatus sensor)
        {
            // Same dark tint as the initializing state; only the sprites differ.
            batteryIcon.color = new Color32(7, 17, 22, 255);
            signalIcon.enabled = true;

            // Battery Status Display
            if (sensor.batteryStatus <= 12f) { batteryIcon.sprite = battery[0]; }
            else if (sensor.batteryStatus > 12f && sensor.batteryStatus <= 24f) { batteryIcon.sprite = battery[1]; }
            else if (sensor.batteryStatus > 24f && sensor.batteryStatus <= 36f) { batteryIcon.sprite = battery[2]; }
            else if (sensor.batteryStatus > 36f && sensor.batteryStatus <= 48f) { batteryIcon.sprite = battery[3]; }
            else if (sensor.batteryStatus > 48f && sensor.batteryStatus <= 60f) { batteryIcon.sprite = battery[4]; }
            else if (sensor.batteryStatus > 60f && sensor.batteryStatus <= 72f) { batteryIcon.sprite = battery[5]; }
            else if (sensor.batteryStatus > 72f && sensor.batteryStatus <= 84f) { batteryIcon.sprite = battery[6]; }
            else if (sensor.batteryStatus > 84f && sensor.batteryStatus <= 100f) { batteryIcon.sprite = battery[7]; }
            
            // Signal Strength Display
            if (sensor.rssiStatus < 170f) { signalIcon.sprite = signal[0]; }
            else if (sensor.rssiStatus >= 170f && sensor.rssiStatus <= 190f) { signalIcon.sprite = signal[1]; }
            else if (sensor.rssiStatus > 190f && sensor.rssiStatus <= 205f) { signalIcon.sprite = signal[2]; }
            else if (sensor.rssiStatus > 205f) { signalIcon.sprite = signal[3]; }
        }
    }
}
