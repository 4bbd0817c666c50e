/*
 * Holds one session's results and moves them between three forms: a blank record, a pipe-separated
 * text record, and a WWWForm for upload. Force and range of motion are floats in memory but scaled
 * integers in text and in the form. ForceToInt pairs with ForceToFloat and RomToInt pairs with
 * RomToFloat. In JointMode, ranges are kept in radians in memory and in hundredths of a degree
 * outside it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;


namespace Control
{
    public class SessionResult
    {
        public int scenario;
        public int difficulty;
        public int level;
        public int elapsedTime;
        public int setTime;
        public int score;
        public int deviceMode;
        public int jointMode;
        public int arm;
        public float force;
        public float romX;
        public float romY;
        public int second_setting;
        public string patientID;
        public string clinicianID;
        public string id = "";
        public string institution_id;
        public string dateTime = "";
        /// <summary>
        /// Sets every numeric field to 0 and both person IDs to "0". id and dateTime keep their
        /// empty-string initializers, and institution_id stays null.
        /// </summary>
        public SessionResult()
        {
            patientID = "0";
            clinicianID = "0";
            scenario = 0;
            difficulty = 0;
            level = 0;
            elapsedTime = 0;
            setTime = 0;
            score = 0;
            deviceMode = 0;
            jointMode = 0;
            arm = 0;
            force = 0;
            romX = 0;
            romY = 0;
            second_setting = 0;
        }
        /// <summary>
        /// Expects at least 17 '|'-separated fields in this order: id, patient, clinician,
        /// scenario, date, difficulty, elapsed time, set time, score, device mode, joint mode, arm,
        /// force, rom x, rom y, institution and second setting. Fewer fields throw
        /// IndexOutOfRangeException, and a non-numeric field throws from int.Parse or float.Parse.
        /// level is not in the record and stays 0.
        /// </summary>
        public SessionResult(string data)
        {
            string[] inData;
            inData = data.Split('|');

            id = inData[0];
            patientID = inData[1];
            clinicianID = inData[2];
            scenario = int.Parse(inData[3]);
            dateTime = inData[4];
            difficulty = int.Parse(inData[5]);
            elapsedTime = int.Parse(inData[6]);
            setTime = int.Parse(inData[7]);
            score = int.Parse(inData[8]);
            deviceMode = int.Parse(inData[9]);
            jointMode = int.Parse(inData[10]);
            arm = int.Parse(inData[11]);
            force = ForceToFloat(inData[12]);
            // deviceMode is parsed a few lines above and must be set before this point. It decides
            // whether the range text is read as hundredths of a degree.
            romX = RomToFloat(inData[13], (DeviceMode)deviceMode);
            romY = RomToFloat(inData[14], (DeviceMode)deviceMode);
            institution_id = inData[15];
            second_setting = int.Parse(inData[16]);
        }
        /// <summary>
        /// The parameter order differs from both the field order and the text order: institution_id
        /// comes second and dateTime fourth. id is left at its empty default.
        /// </summary>
        public SessionResult(string patientID, string institution_id, string clinicianID, string dateTime, int scenario, int difficulty, int level, int elapsedTime, int setTime, int score,
            int deviceMode, int jointMode, int arm, float force, float romX, float romY, int second_setting)
        {
            this.patientID = patientID;
            this.clinicianID = clinicianID;
            this.dateTime = dateTime;
            this.scenario = scenario;
            this.difficulty = difficulty;
            this.level = level;
            this.elapsedTime = elapsedTime;
            this.setTime = setTime;
            this.score = score;
            this.deviceMode = deviceMode;
            this.jointMode = jointMode;
            this.arm = arm;
            this.force = force;
            this.romX = romX;
            this.romY = romY;
            this.institution_id = institution_id;
            this.second_setting = second_setting;
        }



        /// <summary>
        /// Sends every field except id and level. Numbers are written as strings, and force and the
        /// two ranges are scaled by the helpers below.
        /// </summary>
        public WWWForm GetForm()
        {
            WWWForm form = new WWWForm();
            form.AddField("patient_id", patientID);
            form.AddField("clinician_id", clinicianID);
            form.AddField("institution_id", institution_id);
            form.AddField("date_time", dateTime);
            form.AddField("scenario_id", scenario.ToString());
            form.AddField("difficulty", difficulty.ToString());
            form.AddField("time_played", elapsedTime.ToString());
            form.AddField("set_time", setTime.ToString());
            form.AddField("score", score.ToString());
            form.AddField("device_mode", deviceMode.ToString());
            form.AddField("joint_mode", jointMode.ToString());
            form.AddField("arm", arm.ToString());
            form.AddField("force", ForceToInt(force).ToString());
            form.AddField("rom_x", RomToInt(romX).ToString());
            form.AddField("rom_y", RomToInt(romY).ToString());
            form.AddField("second_setting", second_setting);
            return form;
        }

        private int ForceToInt(float force)
        {
            // Stored in tenths and truncated toward zero, so 12.37 becomes 123. ForceToFloat reads
            // "123" back as 12.3.
            return (int)(force * 10);
        }
        /// <summary>
        /// Uses the instance's deviceMode rather than a parameter. In JointMode, 0.5 rad becomes
        /// 0.5 × 57.2958 × 100 = 2864.79, truncated to 2864. Other modes simply truncate, so 12.9
        /// becomes 12.
        /// </summary>
        private int RomToInt(float rom)
        {
            //multiple by 100 to get 2 decimal points
            if (deviceMode == (int)DeviceMode.JointMode)
            {
                return (int)(rom * Mathf.Rad2Deg * 100);
            }
            else
            {
                return (int)rom;
            }
        }



        /// <summary>
        /// Divides by ten to undo ForceToInt. A non-numeric string throws FormatException.
        /// </summary>
        private float ForceToFloat(string force)
        {
            return float.Parse(force) / 10;
        }
        private float RomToFloat(string rom, DeviceMode deviceMode)
        {
            if (deviceMode == DeviceMode.JointMode)
            {
                // Reads hundredths of a degree back into radians, so "2864" gives 0.4999, as
                // RomToInt wrote it.
                return float.Parse(rom) / 100 * Mathf.Deg2Rad;
            }
            else
            {
                // Outside JointMode, the stored text is the range itself, with no scaling.
                return float.Parse(rom);
            }
        }
    }
}
