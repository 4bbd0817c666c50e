/*
 * Holds an assessment definition: id, name, joints, a mode code, the derived MovementSettings and
 * a scenario list. The database constructor derives the settings from the mode code, while the
 * second constructor takes every part ready-made. Clone turns it into a TherapyProgram with the
 * same fields.
 */
using System.Collections.Generic;
using Control;
using Control.ROM;
using Games;
using UnityEngine;

namespace Main
{
    public class AssessmentProgram
    {
        /// <summary>
        /// Compared as a string by AssessmentButton and also parsed there as a one-based icon
        /// index.
        /// </summary>
        public string id;
        public string tName;
        public string joints;
        public string bimeoMode;
        /// <summary>
        /// Neither constructor sets random or pause, so they stay false unless assigned afterwards.
        /// </summary>
        public bool random;
        public bool pause;
        public List<GameElement> scenarios;
        public MovementSettings settings;

        //Constructor for the one were loaded from DB
        public AssessmentProgram(string id, string tName, string scenarios, string time, string difficulties, string joints, string bimeoMode)
        {
            this.id = id;
            this.tName = tName;
            // This is null when bimeoMode is not "0" to "6", because GetSettings logs and returns
            // null.
            settings = GetSettings(bimeoMode);
            this.bimeoMode = bimeoMode;
            this.joints = joints;
            this.scenarios = GetGameElementList(scenarios, time, difficulties, joints);
        }
        
        public AssessmentProgram(string id, string tName, string joints, string bimeoMode, List<GameElement> scenarios, MovementSettings settings)
        {
            this.id = id;
            this.tName = tName;
            this.joints = joints;
            this.bimeoMode = bimeoMode;
            this.scenarios = scenarios;
            this.settings = settings;
        }
        
        private List<GameElement> GetGameElementList(string scenarios, string time, string difficulties, string joints)
        {
            return new List<GameElement>();
        }
        
        private MovementSettings GetSettings(string bimeoMode)
        {
            // Arm, direction and joint come from the current shared dataToMatlab values, so the
            // result depends on when the program is built. Only the device mode is overridden by
            // the code.
            MovementSettings settings = new(LocationPointer.dataToMatlab.deviceMode,
                LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, LocationPointer.dataToMatlab.jointOfInterest);
            switch (bimeoMode)
            {
                case "0":
                    settings.deviceModeValue =  DeviceMode.PadUnimanual;
                    break;
                case "1":
                    settings.deviceModeValue =  DeviceMode.PadBimanual;
                    break;
                case "2":
                    settings.deviceModeValue =  DeviceMode.VerticalUnimanual;
                    break;
                case "3":
                    settings.deviceModeValue =  DeviceMode.VerticalBimanual;
                    break;
                case "4":
                    settings.deviceModeValue =  DeviceMode.SupportSphere;
                    break;
                case "5":
                    settings.deviceModeValue = DeviceMode.JointMode;
                    break;
                case "6":
                    settings.deviceModeValue = DeviceMode.MixedMode;
                    break;
                default:
                    Debug.LogError($"bimeoMode {bimeoMode} was not defined.");
                    return null;
            }
            return settings;
        }
        
        public TherapyProgram Clone()
        {
            // The TherapyProgram constructor copies the scenario list but shares the settings
            // object and the GameElement instances.
            return new TherapyProgram(id, tName, joints, bimeoMode, scenarios, settings, random, pause);
        }
    }
}
