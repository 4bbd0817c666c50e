/*
 * Watches the sensor state published in LocationPointer.dataFromMatlab each frame and shows a
 * disconnection popup when an arm sensor drops. One instance survives scene loads. It stays idle
 * until a canvas is registered through RegisterUiCanvas, then runs a baseline check once per
 * scene. After that it switches between watching for a drop and waiting for all three arm sensors
 * to return. ResumeGame closes the popup and resets every flag to connected.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Control;

namespace Main
{
    public class ConnectionMonitor : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake, and any later copy destroys its own GameObject.
        /// </summary>
        public static ConnectionMonitor Instance { get; private set; }

        /// <summary>
        /// Indices 0 to 2 are the arm sensors named in sensorNames and index 3 is the pad. Only the
        /// first three can raise the popup.
        /// </summary>
        public bool[] IsSensorConnected { get; private set; } = new bool[4];

        [Header("Assign in Inspector")]
        [SerializeField] private GameObject disconnectionPopupPrefab;

        [Header("Scene Management")]
        [SerializeField] private string mainMenuSceneName = "MainMenu";

        private Transform _uiCanvasTransform;
        private GameObject _popupInstance;
        private readonly string[] sensorNames = { "Master", "Upper Arm", "Forearm", "Pad" };
        private bool _isPausedByConnectionLoss = false;
        
        // Dirty logic trackers
        private bool _initialCheckPerformed = false;
        /// <summary>
        /// Starts all true, so if data is missing during the baseline check, the first later
        /// reading treats any disconnected arm sensor as a new drop.
        /// </summary>
        private readonly bool[] _lastFrameSensorConnected = { true, true, true, true };

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == mainMenuSceneName)
            {
                // Returning to the main menu drops the canvas reference, which stops Update until
                // a new overlay registers.
                _uiCanvasTransform = null; 
            }
            // Forces a fresh baseline check after every scene load.
            _initialCheckPerformed = false;
        }

        public void RegisterUiCanvas(Transform canvasTransform)
        {
            _uiCanvasTransform = canvasTransform;
        }

        private void Update()
        {
            if (_uiCanvasTransform == null) return;

            if (!_initialCheckPerformed)
            {
                InitialSensorCheck();
                _initialCheckPerformed = true;
            }

            if (_isPausedByConnectionLoss)
            {
                CheckForReconnection();
            }
            else
            {
                CheckForDisconnection();
            }
        }

        private void InitialSensorCheck()
        {
            if (LocationPointer.dataFromMatlab == null) return;
            DataFromMatlab data = LocationPointer.dataFromMatlab;

            // A sensor counts as connected only when sensorError equals one of the listed codes;
            // any other value marks it disconnected.
            IsSensorConnected[0] = (data.sensorError == 28 || data.sensorError == 24 || data.sensorError == 20 || data.sensorError == 16);
            IsSensorConnected[1] = (data.sensorError == 23 || data.sensorError == 19 || data.sensorError == 20 || data.sensorError == 16);
            IsSensorConnected[2] = (data.sensorError == 27 || data.sensorError == 19 || data.sensorError == 24 || data.sensorError == 16);
            IsSensorConnected[3] = (data.padStatus == 1);
            
            // Baseline
            for (int i = 0; i < 4; i++) _lastFrameSensorConnected[i] = IsSensorConnected[i];

            // Only the first disconnected arm sensor is reported, and the pad never raises the
            // popup.
            for (int i = 0; i < 3; i++)
            {
                if (!IsSensorConnected[i])
                {
                    TriggerPauseAndPopup(i, sensorNames[i]);
                    break; 
                }
            }
        }

        private void CheckForDisconnection()
        {
            if (LocationPointer.dataFromMatlab == null) return;
            DataFromMatlab data = LocationPointer.dataFromMatlab;

            IsSensorConnected[0] = (data.sensorError == 28 || data.sensorError == 24 || data.sensorError == 20 || data.sensorError == 16);
            IsSensorConnected[1] = (data.sensorError == 23 || data.sensorError == 19 || data.sensorError == 20 || data.sensorError == 16);
            IsSensorConnected[2] = (data.sensorError == 27 || data.sensorError == 19 || data.sensorError == 24 || data.sensorError == 16);
            IsSensorConnected[3] = (data.padStatus == 1);

            // Only trigger if we actually dropped connection this exact frame
            for (int i = 0; i < 3; i++)
            {
                // A sensor that was already disconnected last frame does not reopen the popup.
                // Only a change from connected to disconnected does.
                if (_lastFrameSensorConnected[i] && !IsSensorConnected[i])
                {
                    TriggerPauseAndPopup(i, sensorNames[i]);
                    
                    // Copy state over before exiting
                    for (int j = 0; j < 4; j++) _lastFrameSensorConnected[j] = IsSensorConnected[j];
                    return; 
                }
            }
            
            // Save state
            for (int i = 0; i < 4; i++) _lastFrameSensorConnected[i] = IsSensorConnected[i];
        }

        private void TriggerPauseAndPopup(int sensorIndex, string failedSensorName)
        {
            // The flag is set even when no canvas or prefab is available, so Update switches to
            // waiting for reconnection without showing a popup.
            _isPausedByConnectionLoss = true;
            if (_uiCanvasTransform != null && disconnectionPopupPrefab != null)
            {
                // The popup is created once and reused. If the scene holding it unloads, Unity's
                // null check sees the destroyed object and a new popup is created.
                if (_popupInstance == null)
                {
                    _popupInstance = Instantiate(disconnectionPopupPrefab, _uiCanvasTransform);
                }
                _popupInstance.SetActive(true);

                SensorDisconnectPopup popupScript = _popupInstance.GetComponent<SensorDisconnectPopup>();
                if (popupScript != null)
                {
                    popupScript.Show(sensorIndex, failedSensorName);
                }
            }
        }

        private void CheckForReconnection()
        {
            if (LocationPointer.dataFromMatlab == null) return;
            DataFromMatlab data = LocationPointer.dataFromMatlab;

            bool sensor1Connected = (data.sensorError == 28 || data.sensorError == 24 || data.sensorError == 20 || data.sensorError == 16);
            bool sensor2Connected = (data.sensorError == 23 || data.sensorError == 19 || data.sensorError == 20 || data.sensorError == 16);
            bool sensor3Connected = (data.sensorError == 27 || data.sensorError == 19 || data.sensorError == 24 || data.sensorError == 16);

            // The pad state is not needed for resuming.
            if (sensor1Connected && sensor2Connected && sensor3Connected)
            {
                ResumeGame();
            }
        }

        public void ResumeGame()
        {
            if (_popupInstance != null) _popupInstance.SetActive(false);
            
            _isPausedByConnectionLoss = false;
            
            // Resetting to true instead of re-reading the data means the next check compares
            // against an all-connected baseline, so a sensor that is still missing is reported as
            // a new drop.
            for (int i = 0; i < 4; i++)
            {
                IsSensorConnected[i] = true;
                _lastFrameSensorConnected[i] = true; // Fully reset baseline
            }
        }
    }
}
