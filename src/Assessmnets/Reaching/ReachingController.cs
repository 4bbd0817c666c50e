/*
 * Runs the reaching assessment as a series of stages, advanced by NextStage: bimanual pad,
 * unimanual pad, bimanual vertical, unimanual vertical, then end. Within a stage, ButtonStartStage
 * starts a shuffled sequence of eight directions and shows the center object. Each CenterReached
 * call spawns the next target and starts sampling the hand position every frame. The spawned
 * TargetScript reports back through TargetReached or TargetMissed, which turn the samples into a
 * ReachingEstimation stored in that stage's list. When all trials are done, the stage averages are
 * shown, and HandleEnd serializes them to JSON and sends them as an assessment session before the
 * scene unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Control;
using Control.ROM;
using Control.Positioning;
using Newtonsoft.Json;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assessmnets.Reaching
{
    public class ReachingController : MonoBehaviour
    {
        [SerializeField] private RangeOfMotionSetter _rangeOfMotionSetter;
        [SerializeField] private ParametersCard _parametersCard;
        
        /// <summary>
        /// Passed to every spawned target as the time after which it reports a miss.
        /// </summary>
        [SerializeField] private float _maxWaitTime = 10f;
        /// <summary>
        /// Passed to every spawned target as the dwell time needed for a hit, and also given to
        /// each ReachingEstimation.
        /// </summary>
        [SerializeField] private float _maxStayTime = 0.1f;

        [SerializeField] private GameObject _player;
        [SerializeField] private GameObject _targetPrefab;
        [SerializeField] private GameObject _centerObject;

        [SerializeField] private GameObject _bimanualPad;
        [SerializeField] private GameObject _unimanualPad;
        [SerializeField] private GameObject _bimanualVertical;
        [SerializeField] private GameObject _unimanualVertical;

        /// <summary>
        /// Indexed by the integer value of ReachingDirection, so it needs eight entries in the
        /// enum's order, North to NorthWest.
        /// </summary>
        [SerializeField] private GameObject[] _placeHolders;

        [SerializeField] private Button _startButton;

        [SerializeField] private GameObject _unimanualVerticalImage;

        //Trials
        [SerializeField] private int _bimanualPadTrials = 3;
        [SerializeField] private int _unimanualPadTrials = 3;
        [SerializeField] private int _bimanualVerticalTrials = 3;
        [SerializeField] private int _unimanualVerticalTrials = 3;
        
        //Final

        private bool _getCurrentData = true;
        /// <summary>
        /// Four result cards indexed by stage, 0 bimanual pad to 3 unimanual vertical, filled by
        /// FillResultData.
        /// </summary>
        [SerializeField] private List<ParametersCard> _finalParametersList;
        [SerializeField] private GameObject _finalResult;
        
        [SerializeField] private GameObject _popup;
        [SerializeField] private GameObject _continueButton;
        
        //Reports
        private List<ReachingEstimation> _bimanualPadData = new List<ReachingEstimation>();
        private List<ReachingEstimation> _unimanualPadData = new List<ReachingEstimation>();
        private List<ReachingEstimation> _bimanualVerticalData = new List<ReachingEstimation>();
        private List<ReachingEstimation> _unimanualVerticalData = new List<ReachingEstimation>();

        /// <summary>
        /// Mirrors _reachingStage after SetupSpawner runs. It picks the list that CalculateResults
        /// and the data display use.
        /// </summary>
        [NonSerialized]public ReachingStages currentStage;
        private Vector2 _currentTargetPosition;
        private float _targetRadious;
        
        
        private List<ReachingDirection> _currentSequence;

        [SerializeField] private AudioListener _audioListener;

        /// <summary>
        /// Both lists are recreated for each target in CenterReached, then grow by one entry per
        /// frame while _isCapturingMovement is set.
        /// </summary>
        private List<Vector2> _handPositions;
        private List<float> _armPowerRatio;

        private bool _isCapturingMovement;
        private float _movementTime;

        /// <summary>
        /// Counts the direction sequences still to start in the current stage, and is decremented
        /// at the start of each sequence.
        /// </summary>
        private int _remainingTrialNumber;
        private ReachingStages _reachingStage;

        private int _currentTrialNumber;
        
        /// <summary>
        /// Toggling here flips _getCurrentData from true to false before anything is drawn. A
        /// bimanual pad movement is sent before any stage begins.
        /// </summary>
        void Awake()
        {
            ButtonChangeDisplayedDataValue();
            LocationPointer.menuController.EnableCamera(false);
            
            MovementSettings movement = new MovementSettings(DeviceMode.PadBimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);
            LocationPointer.dataToMatlab.SetMovement(movement);
            LocationPointer.scenarioLoader.SetAssessment();
        }

        void Start()
        {
            // For the left arm, the unimanual vertical picture is mirrored horizontally through a
            // negative x scale.
            if(LocationPointer.dataToMatlab.selectedArm == SelectedArm.Left)
            { _unimanualVerticalImage.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1); }
            
            // The four final cards get the same false flag that ButtonChangeDisplayedDataValue
            // passes when averages are displayed.
            _finalParametersList[0].SetValueType(false);
            _finalParametersList[1].SetValueType(false);
            _finalParametersList[2].SetValueType(false);
            _finalParametersList[3].SetValueType(false);
            
            NextStage();
        }

        void Update()
        {
            if (_isCapturingMovement)
            { CaptureMovement(); }
        }

        /// <summary>
        /// Moving the stage on depends on ReachingStages declaration order, because the enum is
        /// simply incremented. Each stage handler sets the device mode, the trial count and the
        /// setup display before SetupSpawner copies the trial count into _remainingTrialNumber.
        /// </summary>
        private void NextStage()
        {
            // Re-enabled here because ButtonStartStage disables it for the whole stage.
            _startButton.interactable = true;
            
            _reachingStage += 1;
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                    HandleBimanualPad();
                    break;
                case ReachingStages.UnimanualPad:
                    HandleUnimanualPad();
                    break;
                case ReachingStages.BimanualVertical:
                    HandleBimanualVertical();
                    break;
                case ReachingStages.UnimanualVertical:
                    HandleUnimanualVertical();
                    break;
                case ReachingStages.End:
                    HandleEnd();
                    break;
                default:
                    Debug.LogError("Stage was " + _reachingStage + ".");
                    break;
            }
            
            _parametersCard.SetStageName(_reachingStage);
            SetupSpawner(_currentTrialNumber, _reachingStage);
            
            SetupROMButtons();
        }

        /// <summary>
        /// Called once per frame from Update. It keeps only the x and y of the player and the x
        /// component of the arm power ratio, so both lists stay the same length.
        /// </summary>
        private void CaptureMovement()
        {
            Vector2 positionToAdd = new Vector2(_player.transform.position.x, _player.transform.position.y);
            _handPositions.Add(positionToAdd);

            float ratioToAdd = LocationPointer.dataFromMatlab.armPowerRatio.x;
            _armPowerRatio.Add(ratioToAdd);
        }

        /// <summary>
        /// Resets the trial counter without clearing any stored data, then refreshes the card for
        /// the new stage.
        /// </summary>
        public void SetupSpawner(int trialNumber, ReachingStages newStage)
        {
            currentStage = newStage;
            
            _remainingTrialNumber = trialNumber;
            if (_getCurrentData)
            { _parametersCard.SetValues(GetLastValue(currentStage)); }
            else
            { _parametersCard.SetValues(GetAverage(currentStage)); }
        }

        /// <summary>
        /// The counter drops before the sequence runs. With 3 trials, ButtonStartStage leaves 2,
        /// and CenterReached starts two more sequences, at 1 and then 0. After the third empties,
        /// the stage finishes, for 24 targets in total.
        /// </summary>
        public void StartNewSequence()
        {
            _remainingTrialNumber--;
            _isCapturingMovement = false;
            _movementTime = 0;
            _currentSequence = GetRandomDirectionSequence();
            GoToCenter();
        }

        /// <summary>
        /// Takes from the front and removes it, so the caller must check that the list is not
        /// empty. CenterReached does this.
        /// </summary>
        private static ReachingDirection GetNextDirection(List<ReachingDirection> sequence)
        {
            ReachingDirection next = sequence[0];
            sequence.RemoveAt(0);
            return next;
        }

        /// <summary>
        /// The target is parented under this controller's object at the placeholder position for
        /// the direction.
        /// </summary>
        private GameObject SpawnTarget(ReachingDirection direction, GameObject targetPrefab)
        {
            return Instantiate(targetPrefab, GetPosition(direction), Quaternion.identity, gameObject.transform);
        }

        private Vector3 GetPosition(ReachingDirection direction)
        { return _placeHolders[(int)direction].transform.position; }

        private static List<ReachingDirection> GetRandomDirectionSequence()
        {
            List<ReachingDirection> directionSequence = new List<ReachingDirection>
            {
                ReachingDirection.North,
                ReachingDirection.NorthEast,
                ReachingDirection.East,
                ReachingDirection.SouthEast,
                ReachingDirection.South,
                ReachingDirection.SouthWest,
                ReachingDirection.West,
                ReachingDirection.NorthWest,
            };
            
            // The list is shuffled in place. Random.Range(int, int) excludes the maximum, so each
            // swap picks from i to Count - 1 and every ordering is equally likely.
            for (int i = 0; i < directionSequence.Count; i++)
            {
                var temp = directionSequence[i];
                int randomIndex = UnityEngine.Random.Range(i, directionSequence.Count);
                directionSequence[i] = directionSequence[randomIndex];
                directionSequence[randomIndex] = temp;
            }

            return directionSequence;
        }

        /// <summary>
        /// _movementTime is the time reported by the target. The hand path, center, target position
        /// and radius captured for this target are turned into one estimation, and then the player
        /// is sent back to the center.
        /// </summary>
        public void TargetReached(float timePassed)
        {
            _movementTime = timePassed;
            Vector2 centerPosition = new Vector2(_centerObject.transform.position.x, _centerObject.transform.position.y);
            
            CalculateResults(_handPositions, centerPosition, _currentTargetPosition, _targetRadious, _movementTime, _armPowerRatio);
            
            GoToCenter();
        }
        /// <summary>
        /// Same result path as TargetReached, but it also plays the controller's own sound. The
        /// time it receives is the full wait limit passed by the target.
        /// </summary>
        public void TargetMissed(float timePassed)
        {
            gameObject.GetComponent<AudioSource>().Play();
            _movementTime = timePassed;
            Vector2 centerPosition = new Vector2(_centerObject.transform.position.x, _centerObject.transform.position.y);
            
            CalculateResults(_handPositions, centerPosition, _currentTargetPosition, _targetRadious, _movementTime, _armPowerRatio);
            
            GoToCenter();
        }

        /// <summary>
        /// Stops sampling so no frames are recorded on the way back. The next target appears only
        /// once CenterReached is called.
        /// </summary>
        private void GoToCenter()
        {
            _isCapturingMovement = false;
            
            _centerObject.SetActive(true);
        }
        
        /// <summary>
        /// Each call either spawns the next target of the current sequence, starts a new sequence
        /// while trials remain, or ends the stage. Ending hides the center and shows the averaged
        /// result.
        /// </summary>
        public void CenterReached()
        {
            //Start Capturing
            Debug.Log(_currentSequence.Count);
            if (_currentSequence.Count > 0)
            {
                _isCapturingMovement = true;
                // Fresh lists per target, so each estimation sees only the path toward its own
                // target.
                _handPositions = new List<Vector2>();
                _armPowerRatio = new List<float>();
            
                GameObject target = SpawnTarget(GetNextDirection(_currentSequence), _targetPrefab);
                // The Vector3 position is stored as a Vector2, dropping z. The radius is read
                // right after Instantiate, before the target's own Start can change it.
                _currentTargetPosition = target.transform.position;
                _targetRadious = target.GetComponent<CircleCollider2D>().radius;
                // Called in the same frame as Instantiate, so the target has its controller before
                // its first Update.
                target.GetComponent<TargetScript>().SetData(_maxWaitTime, _maxStayTime, this);
            }
            else
            {
                if (_remainingTrialNumber > 0)
                {
                    StartNewSequence();
                }
                else
                {
                    _centerObject.SetActive(false);
                    FillResultData(_reachingStage);
                    _finalResult.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Selects the card from the _reachingStage field and fills it with that stage's average.
        /// After the unimanual vertical stage, continue is disabled, leaving saving as the way on.
        /// </summary>
        private void FillResultData(ReachingStages currentStage)
        {
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                    _finalParametersList[0].SetValues(GetAverage(ReachingStages.BimanualPad));
                    break;
                case ReachingStages.UnimanualPad:
                    _finalParametersList[1].SetValues(GetAverage(ReachingStages.UnimanualPad));
                    break;
                case ReachingStages.BimanualVertical:
                    _finalParametersList[2].SetValues(GetAverage(ReachingStages.BimanualVertical));
                    break;
                case ReachingStages.UnimanualVertical:
                    _finalParametersList[3].SetValues(GetAverage(ReachingStages.UnimanualVertical));
                    _continueButton.GetComponent<Button>().interactable = false;
                    break;
            }
        }

        /// <summary>
        /// Builds one estimation for the finished target and stores it under currentStage. The card
        /// then shows either that estimation or the updated average.
        /// </summary>
        private void CalculateResults(List<Vector2> handPositions, Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime, List<float> armRatio)
        {
            ReachingEstimation estimationToAdd = new ReachingEstimation(handPositions, startingPosition, targetPosition, targetRadious, movementTime, armRatio, _maxStayTime);
            
            // Every stage other than bimanual vertical records support as a fixed 10, replacing
            // the estimation's own value.
            if (currentStage != ReachingStages.BimanualVertical)
            { estimationToAdd.support = 10f; }

            AddData(currentStage, estimationToAdd);
            
            if (_getCurrentData)
            { _parametersCard.SetValues(estimationToAdd); }
            else
            { _parametersCard.SetValues(GetAverage(currentStage)); }
        }

        /// <summary>
        /// Reached from NextStage at the end stage or from ButtonSaveAssessment at any stage. The
        /// first three averages are taken when _reachingStage is at or past that stage. The
        /// unimanual vertical average is taken only while _reachingStage equals it. Any other entry
        /// stays null, and the four entries keep a fixed order in the JSON array.
        /// </summary>
        private void HandleEnd()
        {
            //Get Values
            ReachingEstimation bimanualState = null;
            ReachingEstimation unimanualState = null;
            ReachingEstimation bimanualVerticalState = null;
            ReachingEstimation unimanualVerticalState = null;
            
            if (_reachingStage >= ReachingStages.BimanualPad)
            { bimanualState = GetAverage(ReachingStages.BimanualPad); }
            if (_reachingStage >= ReachingStages.UnimanualPad)
            { unimanualState = GetAverage(ReachingStages.UnimanualPad); }
            if (_reachingStage >= ReachingStages.BimanualVertical)
            { bimanualVerticalState = GetAverage(ReachingStages.BimanualVertical); }
            if (_reachingStage == ReachingStages.UnimanualVertical)
            { unimanualVerticalState = GetAverage(ReachingStages.UnimanualVertical); }
            
            //Combine List
            List<ReachingEstimation> outputList = new List<ReachingEstimation>();
            outputList.Add(bimanualState);
            outputList.Add(unimanualState);
            outputList.Add(bimanualVerticalState);
            outputList.Add(unimanualVerticalState);
            
            //Serialize using Json
            string data = JsonConvert.SerializeObject(outputList);
            
            //Save data
            string dateTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Both outcomes end in ResultHandlerCreateAssessmentSession. If the user discards, it
            // is called with null, so the scene closes whether or not the session was created.
            LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(LocationPointer.currentPatient.id, DBManager.clinicianID, "1", dateTime, data, _parametersCard.transform.parent, ResultHandlerCreateAssessmentSession,
                () =>
                {
                    Debug.Log("Reaching session creation discarded by user.");
                    ResultHandlerCreateAssessmentSession(null);
                });
        }

        /// <summary>
        /// The result string is not read. The scene's listener is switched off and the menu camera
        /// switched back on before the reaching scene unloads.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string result)
        {
            _audioListener.enabled = false;
            LocationPointer.menuController.EnableCamera(true);
            SceneManager.UnloadSceneAsync(SceneNames.Reaching);
        }
        
        /// <summary>
        /// Each stage handler sets the device mode, loads that stage's configured trial count and
        /// shows its setup display. ButtonRomSetterForward hides the display again.
        /// </summary>
        private void HandleBimanualPad()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadBimanual;
            _currentTrialNumber = _bimanualPadTrials;
            _bimanualPad.SetActive(true);            
        }
        private void HandleUnimanualPad()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadUnimanual;
            _currentTrialNumber = _unimanualPadTrials;
            _unimanualPad.SetActive(true);
        }
        private void HandleBimanualVertical()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.VerticalBimanual;
            _currentTrialNumber = _bimanualVerticalTrials;
            _bimanualVertical.SetActive(true);
        }
        private void HandleUnimanualVertical()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.VerticalUnimanual;
            _currentTrialNumber = _unimanualVerticalTrials;
            _unimanualVertical.SetActive(true);
        }

        /// <summary>
        /// Estimations for stages outside the four measured ones are dropped silently.
        /// </summary>
        public void AddData(ReachingStages currentStage, ReachingEstimation data)
        {
            switch (currentStage)
            {
                case ReachingStages.BimanualPad:
                    _bimanualPadData.Add(data);
                    break;
                case ReachingStages.UnimanualPad:
                    _unimanualPadData.Add(data);
                    break;
                case ReachingStages.BimanualVertical:
                    _bimanualVerticalData.Add(data);
                    break;
                case ReachingStages.UnimanualVertical:
                    _unimanualVerticalData.Add(data);
                    break;
            }
        }
        /// <summary>
        /// Start averages an empty list, so every field is 0. End reads the unimanual vertical
        /// data. Any other unlisted stage logs an error and returns null.
        /// </summary>
        public ReachingEstimation GetAverage(ReachingStages desiredStage)
        {
            switch (desiredStage)
            {
                case ReachingStages.BimanualPad:
                    return GetReachingEstimation(_bimanualPadData);
                case ReachingStages.UnimanualPad:
                    return GetReachingEstimation(_unimanualPadData);
                case ReachingStages.BimanualVertical:
                    return GetReachingEstimation(_bimanualVerticalData);
                case ReachingStages.UnimanualVertical:
                    return GetReachingEstimation(_unimanualVerticalData);
                case ReachingStages.Start:
                    return GetReachingEstimation(new List<ReachingEstimation>());
                case ReachingStages.End:
                    return GetReachingEstimation(_unimanualVerticalData);
                default:
                    Debug.LogError("Desired Stage " + desiredStage + " is not defined.");
                    return null;
            }
        }

        /// <summary>
        /// Only these eight fields are averaged; every other field keeps what the parameterless
        /// constructor gives it.
        /// </summary>
        private ReachingEstimation GetReachingEstimation(List<ReachingEstimation> currentList)
        {
            return new ReachingEstimation()
            {
                performance = GetAverageValue(currentList, Parameters.Performance),
                optimality = GetAverageValue(currentList, Parameters.Optimality),
                velocity = GetAverageValue(currentList, Parameters.Velocity),
                deviation = GetAverageValue(currentList, Parameters.Deviation),
                smoothness = GetAverageValue(currentList, Parameters.Smoothnes),
                support = GetAverageValue(currentList, Parameters.Support),
                movementTime = GetAverageValue(currentList, Parameters.MovementTime),
                MQI = GetAverageValue(currentList, Parameters.MQI)
            };
        }

        /// <summary>
        /// Plain arithmetic mean. For values 2, 4 and 9 it returns 15 / 3 = 5. An empty list
        /// returns 0 instead of dividing by zero.
        /// </summary>
        private float GetAverageValue(List<ReachingEstimation> list, Parameters parameter)
        {
            if (list.Count > 0)
            {
                List<float> values = new List<float>();
                foreach (ReachingEstimation estimation in list)
                { values.Add(estimation.GetValue(parameter)); }

                return values.Sum() / values.Count;
            }
            return 0;
        }

        /// <summary>
        /// Stage mapping matches GetAverage. An empty list yields a new default estimation rather
        /// than null. Only an undefined stage returns null.
        /// </summary>
        public ReachingEstimation GetLastValue(ReachingStages desiredStage)
        {
            List<ReachingEstimation> desiredList = new List<ReachingEstimation>();
            switch (desiredStage)
            {
                case ReachingStages.BimanualPad:
                    desiredList = _bimanualPadData;
                    break;
                case ReachingStages.UnimanualPad:
                    desiredList = _unimanualPadData;
                    break;
                case ReachingStages.BimanualVertical:
                    desiredList = _bimanualVerticalData;
                    break;
                case ReachingStages.UnimanualVertical:
                    desiredList = _unimanualVerticalData;
                    break;
                case ReachingStages.Start:
                    desiredList = new List<ReachingEstimation>();
                    break;
                case ReachingStages.End:
                    desiredList = _unimanualVerticalData;
                    break;
                default:
                    Debug.LogError("Desired Stage " + desiredStage + " is not defined.");
                    return null;
            }
            if (desiredList.Count > 0)
            { return desiredList[desiredList.Count-1]; }
            return new ReachingEstimation();
        }

        /// <summary>
        /// Stays disabled until the next NextStage call.
        /// </summary>
        public void ButtonStartStage()
        {
            _startButton.interactable = false;
            StartNewSequence();
        }

        /// <summary>
        /// Leaves the scene without sending any results.
        /// </summary>
        public void ButtonBack()
        {
            _audioListener.enabled = false;
            SceneManager.UnloadSceneAsync(SceneNames.Reaching);
            LocationPointer.menuController.EnableCamera(true);
        }

        private void SetupROMButtons()
        {
            _rangeOfMotionSetter.SetupObject(ButtonRomSetterBack, ButtonRomSetterForward);
        }
        
        /// <summary>
        /// Re-runs the current stage handler, which resets _currentTrialNumber and shows the setup
        /// display again. SetupSpawner is not called, so _remainingTrialNumber and the collected
        /// data are unchanged.
        /// </summary>
        public void ButtonRevertStage()
        {
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                    HandleBimanualPad();
                    break;
                case ReachingStages.UnimanualPad:
                    HandleUnimanualPad();
                    break;
                case ReachingStages.BimanualVertical:
                    HandleBimanualVertical();
                    break;
                case ReachingStages.UnimanualVertical:
                    HandleUnimanualVertical();
                    break;
            }
            _parametersCard.SetStageName(_reachingStage);
        }
        /// <summary>
        /// Flips the display mode and redraws the card at once for currentStage.
        /// </summary>
        public void ButtonChangeDisplayedDataValue()
        {
            _getCurrentData = !_getCurrentData;
            _parametersCard.SetValueType(_getCurrentData);
            if (_getCurrentData)
            { _parametersCard.SetValues(GetLastValue(currentStage)); }
            else
            { _parametersCard.SetValues(GetAverage(currentStage)); }
        }
        public void ButtonRomSetterBack()
        {
            _rangeOfMotionSetter.gameObject.SetActive(false);
        }
        /// <summary>
        /// Closing the range-of-motion panel forward also hides all four setup displays.
        /// </summary>
        public void ButtonRomSetterForward()
        {
            _rangeOfMotionSetter.gameObject.SetActive(false);
            //Deactivate displays
            _bimanualPad.SetActive(false);
            _unimanualPad.SetActive(false);
            _bimanualVertical.SetActive(false);
            _unimanualVertical.SetActive(false);
        }
        /// <summary>
        /// The movement starts as bimanual pad and is overwritten with the current stage's device
        /// mode before it is sent. Any other stage keeps bimanual pad and shows no display.
        /// </summary>
        public void ShowSetup()
        {
            SelectedArm arm = LocationPointer.dataToMatlab.selectedArm;
            MovementSettings movement = new MovementSettings(DeviceMode.PadBimanual, arm, MovementDirection.BothDirections, JointType.None);
            switch (_reachingStage)
            {
                case ReachingStages.BimanualPad:
                    movement.deviceModeValue = DeviceMode.PadBimanual;
                    _bimanualPad.SetActive(true);
                    break;

                case ReachingStages.UnimanualPad:
                    movement.deviceModeValue = DeviceMode.PadUnimanual;
                    _unimanualPad.SetActive(true);
                    break;

                case ReachingStages.BimanualVertical:
                    movement.deviceModeValue = DeviceMode.VerticalBimanual;
                    _bimanualVertical.SetActive(true);
                    break;

                case ReachingStages.UnimanualVertical:
                    movement.deviceModeValue = DeviceMode.VerticalUnimanual;
                    _unimanualVertical.SetActive(true);
                    break;
            }
            LocationPointer.dataToMatlab.SetMovement(movement);
        }

        public void ButtonShowROM()
        { _rangeOfMotionSetter.gameObject.SetActive(true); }

        /// <summary>
        /// At the unimanual vertical stage, saving happens at once; before it, a popup is shown
        /// first.
        /// </summary>
        public void ButtonStartSavingAssessment()
        {
            if (_reachingStage == ReachingStages.UnimanualVertical)
            { ButtonSaveAssessment(); }
            else
            { _popup.SetActive(true); }
        }
        public void ButtonSaveAssessment()
        {
            HandleEnd();
        }
        public void ButtonClosePopup()
        { _popup.SetActive(false); }
        /// <summary>
        /// Hides the stage result and moves to the next stage, which at the last stage runs
        /// HandleEnd.
        /// </summary>
        public void ButtonContinueAssessment()
        {
            _finalResult.SetActive(false);
            NextStage();
        }
    }
}
