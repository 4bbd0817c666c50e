/*
 * Represents a therapy program as a list of GameElement scenarios plus MovementSettings derived
 * from a mode code. The database constructor splits parallel comma-separated strings into
 * GameElements and fills any gaps with defaults. The Get...AsString methods write the list back as
 * comma-separated strings in the same order. Clone makes a copy whose scenario list can be edited
 * without changing the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Control;
using Control.ROM;
using Games;
using UnityEngine;
using static Control.ROM.MovementSettings;

namespace Main
{
    public class TherapyProgram
    {
        public string id;
        public string tName;
        public string joints;
        public string bimeoMode;
        public bool random;
        public bool pause;
        public List<GameElement> scenarios;
        public MovementSettings settings;
        
        //Constructor for the one were loaded from DB
        public TherapyProgram(string id, string tName, string scenarios, string difficulties,
            string time, string second, string joints, string bimeoMode, string random, string pause)
        {
            this.id = id;
            this.tName = tName;
            this.scenarios = GetGameElementList(scenarios, difficulties, time, second, joints);
            // GetSettings returns null for a code outside "0" to "5", which leaves settings null.
            settings = GetSettings(bimeoMode);
            this.bimeoMode = bimeoMode;
            this.joints = joints;
            this.random = GetBool(random);
            this.pause = GetBool(pause);
        }

        //Constructor for the Clone method
        public TherapyProgram(string id, string tName, string joints, string bimeoMode, List<GameElement> scenarios, MovementSettings settings, bool random, bool pause)
        {
            this.id = id;
            this.tName = tName;
            this.joints = joints;
            this.bimeoMode = bimeoMode;
            this.scenarios = new List<GameElement>(scenarios);
            this.settings = settings;
            this.random = random;
            this.pause = pause;
        }

        private List<GameElement> GetGameElementList(string scenarios, string difficulties, string time, string second, string joints)
        {
            List<GameElement> elements = new List<GameElement>();
            
            // Every one of the five strings must be non-null, because Split is called on all of
            // them before any check.
            string[] scenariosArray = scenarios.Split(',');
            string[] difficultyArray = difficulties.Split(',');
            string[] timeArray = time.Split(',');
            string[] secondaryArray = second.Split(',');
            string[] jointsArray = joints.Split(',');
            
            // An empty scenarios string splits into one empty entry and yields an empty list.
            // GetScenariosAsString writes an empty list back as an empty string, so the round trip
            // holds.
            if (scenariosArray.Length == 1 && string.IsNullOrEmpty(scenariosArray[0]))
            {
                return elements;
            }

            for (int i = 0; i < scenariosArray.Length; i++)
            {
                // Empty entries are skipped without shifting the other arrays, so each value stays
                // tied to its position. For example, scenarios "2,,4" with time "3,7,9" gives two
                // elements, with times "3" and "9".
                if (!string.IsNullOrEmpty(scenariosArray[i]))
                {
                    string currentScenario = scenariosArray[i];

                    // Use data if it exists at index, otherwise fallback to defaults
                    string currentTime = (i < timeArray.Length && !string.IsNullOrEmpty(timeArray[i])) 
                        ? timeArray[i] : "5";
                        
                    string currentDifficulty = (i < difficultyArray.Length && !string.IsNullOrEmpty(difficultyArray[i])) 
                        ? difficultyArray[i] : "1";
                        
                    string currentJoint = (i < jointsArray.Length && !string.IsNullOrEmpty(jointsArray[i])) 
                        ? jointsArray[i] : "8"; // 8 = None (default)
                        
                    string currentSecondary = (i < secondaryArray.Length && !string.IsNullOrEmpty(secondaryArray[i])) 
                        ? secondaryArray[i] : "-1";

                    GameElement element = new GameElement(
                        currentScenario,
                        currentTime,
                        currentDifficulty,
                        currentJoint,
                        currentSecondary
                    );

                    elements.Add(element);
                }
            }

            return elements;
        }
        
        public MovementSettings GetSettings(string bimeoMode)
        {
            // Arm, direction and joint are taken from the current shared dataToMatlab values, and
            // only the device mode is set from the code.
            MovementSettings settings = new(LocationPointer.dataToMatlab.deviceMode, 
                LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, LocationPointer.dataToMatlab.jointOfInterest);
            // The codes map to the device modes listed here; AssessmentProgram.GetSettings uses
            // its own mapping for the same codes.
            switch (bimeoMode)
            {
                case "0":
                    settings.deviceModeValue =  DeviceMode.PadBimanual;
                    break;
                case "1":
                    settings.deviceModeValue =  DeviceMode.PadUnimanual;
                    break;
                case "2":
                    settings.deviceModeValue =  DeviceMode.VerticalBimanual;
                    break;
                case "3":
                    settings.deviceModeValue =  DeviceMode.VerticalUnimanual;
                    break;
                case "4":
                    settings.deviceModeValue =  DeviceMode.SupportSphere;
                    break;
                case "5":
                    settings.deviceModeValue = DeviceMode.JointMode;
                    break;
                default:
                    Debug.LogError($"bimeoMode {bimeoMode} was not defined.");
                    return null;
            }
            return settings;
        }

        private bool GetBool(string input)
        {
            // Only the exact string "1" is true, so "true", "01" or null all give false.
            return input == "1";
        }
        
        public TherapyProgram Clone()
        {
            // The scenario list is copied, but the GameElements and the settings object are
            // shared, so changing an element's fields affects both programs.
            return new TherapyProgram(id, tName, joints, bimeoMode, scenarios, settings, random, pause);
        }
        
        public string GetScenariosAsString()
        {
            // Checks for null and empty list
            if (scenarios == null || !scenarios.Any())
            {
                return "";
            }

            // Joins the list with commas
            return string.Join(",", scenarios.Select(s => ((int)s.scenario).ToString()));
        }

        public string GetDifficultiesAsString()
        {
            // Checks for null and empty list
            if (scenarios == null || !scenarios.Any())
            {
                return ""; 
            }

            // Joins the list with commas
            return string.Join(",", scenarios.Select(s => ((int)s.difficulty).ToString()));
        }
        
        public string GetTimesAsString()
        {
            // Checks for null and empty list
            if (scenarios == null || !scenarios.Any())
            {
                return ""; 
            }

            // Joins the list with commas
            return string.Join(",", scenarios.Select(s => {
                // Duration is in seconds. Whole minutes are written as they are, so 300 gives "5",
                // and others with their fraction, so 90 gives "1.5".
                float timeInMinutes = s.duration / 60f;
                
                if ((timeInMinutes % 1f) != 0) {
                    // Invariant culture keeps the dot as the decimal separator in every locale, so
                    // a fraction such as 1.5 never brings in a comma that would break the
                    // comma-separated list.
                    return timeInMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                return ((int)timeInMinutes).ToString();
            }));
        }
        
        public string GetSecondarySettingsAsString()
        {
            // Checks for null and empty list
            if (scenarios == null || !scenarios.Any())
            {
                return ""; 
            }

            // Joins the list with commas
            return string.Join(",", scenarios.Select(s => s.secondSetting.ToString()));
        }

        public string GetJointsAsString()
        {
            // Check for null or empty list
            if (scenarios == null || !scenarios.Any())
            {
                return ""; 
            }

            // JointType.None is written as "8", the same value the parser fills in for a missing
            // joint, so None comes back as "8" after a round trip.
            return string.Join(",", scenarios.Select(s => 
                s.jointType == JointType.None ? "8" : ((int)s.jointType).ToString()
            ));
        }
    }
}
