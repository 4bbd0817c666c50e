/*
 * Fills a patient summary panel with localized text. Start picks one of two paths: an offline path
 * that shows only placeholder strings, or an online path that reads the patient held in
 * Control.LocationPointer. The online path writes name, arm and notes at once, then asks the
 * connection timeout handler for the patient's therapy sessions and passes
 * ResultHandlerListTherapySessions as the callback. That callback splits the raw reply into
 * records and derives the last played date, the most played scenario and the total play time.
 * Every text lookup uses the string table cached in Start, so Start must run before any other
 * method.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables; // For StringTable

namespace Main
{
    public class PatientInformation : MonoBehaviour
    {
        /// <summary>
        /// Each label is optional: every write below checks its reference for null first, so a
        /// panel missing a label still fills the rest.
        /// </summary>
        [SerializeField] private TextMeshProUGUI nameSurname;
        [SerializeField] private TextMeshProUGUI arm;
        [SerializeField] private TextMeshProUGUI totalTime;
        [SerializeField] private TextMeshProUGUI lastPlayed;
        [SerializeField] private TextMeshProUGUI mostPlayed;
        [SerializeField] private TextMeshProUGUI notes;

        /// <summary>
        /// Set once in Start and read by every lookup in this class; the methods below assume it is
        /// already set.
        /// </summary>
        private StringTable _stringTable;

        private void Start()
        {
            // Ensure the string table is loaded once
            _stringTable = LocalizationSettings.StringDatabase.GetTable("BimeoLanguagesTable");

            // The mode flag is read only here, so a mode change after Start does not refresh the
            // panel.
            if (DBManager.IsOfflineModeActive)
            {
                SetupForOfflineMode();
            }
            else
            {
                SetupForOnlineMode();
            }
        }

        /// <summary>
        /// Shows placeholder text and sends no request, so the session fields never get real values
        /// in this mode. Name and notes use their own offline keys, while the other four fields
        /// share the not-available key.
        /// </summary>
        private void SetupForOfflineMode()
        {
            // Set all fields to display "no data available" or similar default values
            // Using localized "N/A" string
            if (nameSurname != null) nameSurname.text = _stringTable.GetEntry("Patient_Info_Offline_Name").GetLocalizedString();
            if (arm != null) arm.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            if (notes != null) notes.text = _stringTable.GetEntry("Patient_Info_Offline_Notes").GetLocalizedString();
            if (totalTime != null) totalTime.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            
            Debug.Log("PatientInformation: Offline mode active. Skipping online data fetch.");
        }

        /// <summary>
        /// Handles three cases in order: no current patient, a patient without an ID, and a usable
        /// patient. Only the last sends a session request; the first two return early, so the
        /// request is never made with a missing ID.
        /// </summary>
        private void SetupForOnlineMode()
        {
            if (Control.LocationPointer.currentPatient == null)
            {
                Debug.LogError("PatientInformation: Online mode, but LocationPointer.currentPatient is null. Cannot display patient info.");
                // Display localized error or empty state
                if (nameSurname != null) nameSurname.text = _stringTable.GetEntry("Patient_Info_Empty_Name").GetLocalizedString();
                if (arm != null) arm.text = "-";
                if (notes != null) notes.text = _stringTable.GetEntry("Patient_Info_Empty_Notes").GetLocalizedString();
                if (totalTime != null) totalTime.text = "-";
                if (lastPlayed != null) lastPlayed.text = "-";
                if (mostPlayed != null) mostPlayed.text = "-";
                return;
            }

            // The session request needs an ID. Without one, the method shows whatever static data
            // the patient has and marks the three session-derived fields with the error string.
            if (string.IsNullOrEmpty(Control.LocationPointer.currentPatient.id))
            {
                 Debug.LogError($"PatientInformation: Online mode, current patient '{Control.LocationPointer.currentPatient.nameSurname ?? "NAMELESS"}' has a null or empty ID. Cannot fetch sessions.");
                 // Falls back to the localized error name only when the stored name is null; an
                 // empty name is shown as it is.
                 if (nameSurname != null) nameSurname.text = Control.LocationPointer.currentPatient.nameSurname ?? _stringTable.GetEntry("Patient_Info_Error_Name").GetLocalizedString(); // Show what info we have
                 string armDisplayIdNull = "-";
                 // The arm label key is built by prefixing the stored value, so a value X reads
                 // the entry Arm_X. An empty or null value shows a dash and does no lookup.
                 if (!string.IsNullOrEmpty(Control.LocationPointer.currentPatient.arm))
                 {
                     // Determine the arm label key from the arm value
                     string armKeyNull = "Arm_" + Control.LocationPointer.currentPatient.arm;
                     armDisplayIdNull = _stringTable.GetEntry(armKeyNull).GetLocalizedString();
                 }
                 if (arm != null) arm.text = armDisplayIdNull;

                 if (notes != null) notes.text = Control.LocationPointer.currentPatient.notes ?? _stringTable.GetEntry("Patient_Info_Error_Notes").GetLocalizedString();
                 // Clear/Error states for session dependent fields
                 if (totalTime != null) totalTime.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                 if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                 if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                 return;
            }

            // Set static info first
            if (nameSurname != null) nameSurname.text = Control.LocationPointer.currentPatient.nameSurname;
            // Uses the same arm rule as above, but name and notes are written without the
            // fallbacks used in the missing-ID branch.
            if (arm != null) arm.text = string.IsNullOrEmpty(Control.LocationPointer.currentPatient.arm) ? "-"
                : _stringTable.GetEntry("Arm_" + Control.LocationPointer.currentPatient.arm).GetLocalizedString();
            if (notes != null) notes.text = Control.LocationPointer.currentPatient.notes;

            // The request is sent only when a database connection exists, but it goes through the
            // timeout handler. Without a connection, the three session fields keep whatever text
            // they already had.
            if (Control.LocationPointer.databaseConnection != null)
            {
                Control.LocationPointer.connectionTimeoutHandler.ListTherapySessions(
                    Control.LocationPointer.currentPatient.id,
                    ResultHandlerListTherapySessions
                );
            }
            else
            {
                Debug.LogError("PatientInformation: LocationPointer.databaseConnection is null. Cannot fetch therapy sessions.");
            }
        }

        /// <summary>
        /// Records in the reply are separated by tabs and each record's fields by pipes. Field 0 is
        /// read as the scenario ID, field 1 as the start time and field 3 as seconds played.
        /// </summary>
        private void ResultHandlerListTherapySessions(string result)
        {
            // This method is only relevant for online mode.
            if (result == null)
            {
                // A null reply shows zero hours and zero minutes for total time and the error
                // string in the other two fields.
                Debug.LogError("PatientInformation: ResultHandlerListTherapySessions received null result.");
                if (totalTime != null) totalTime.text = "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString();
                if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Error").GetLocalizedString();
                return;
            }

            // Split returns at least one element, so an empty reply gives one empty string, which
            // the following check treats as no sessions.
            string[] splitStrings = result.Split('\t');

            // Robust check for empty session data
            if (splitStrings == null || splitStrings.Length == 0 || (splitStrings.Length == 1 && string.IsNullOrEmpty(splitStrings[0])))
            {
                Debug.Log("PatientInformation Parser: No therapy sessions found or empty result.");
                if (totalTime != null) totalTime.text = "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString();
                if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
                if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
                return;
            }

            // A reply ending in a tab leaves an empty last element; for example, "A\t" splits into
            // "A" and "". That element is dropped so the last-played lookup reads a real record. A
            // reply that is a single tab still leaves one empty element, which the code below
            // shows as not available, scenario 0 and zero minutes.
            if (splitStrings.Length > 0 && string.IsNullOrEmpty(splitStrings[splitStrings.Length - 1]))
            {
                Array.Resize(ref splitStrings, splitStrings.Length - 1);
                if (splitStrings.Length == 0) // If after trimming, there are no sessions
                {
                    Debug.Log("PatientInformation Parser: No therapy sessions after trimming empty element.");
                    if (totalTime != null) totalTime.text = "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString();
                    if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
                    if (mostPlayed != null) mostPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
                    return;
                }
            }
            
            // At this point, splitStrings should contain at least one valid session string.
            // Last Played Logic
            if (splitStrings.Length > 0 && !string.IsNullOrEmpty(splitStrings[splitStrings.Length - 1])) {
                // The final record is shown as last played, so the order of sessions in the reply
                // decides which date appears. Its field 1 goes to DateParser.
                string[] lastSessionDetails = splitStrings[splitStrings.Length - 1].Split('|');
                if (lastSessionDetails.Length > 1) { // Check if StartTime field exists (index 1)
                    if (lastPlayed != null) lastPlayed.text = DateParser(lastSessionDetails[1]);
                } else {
                     if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
                }
            } else {
                 if (lastPlayed != null) lastPlayed.text = _stringTable.GetEntry("Patient_Info_Not_Available").GetLocalizedString();
            }


            // Most Played Scenario
            if (mostPlayed != null) {
                 // MostPlayedScenario returns a plain integer ID, which is cast to
                 // TherapyScenarios to look up the localized scenario name.
                 mostPlayed.text = Control.ScenarioInformation.GetLocalizedScenarioName((TherapyScenarios)MostPlayedScenario(splitStrings));
            }

            // Total Time
            if (totalTime != null) {
                totalTime.text = TotalPlayTime(splitStrings);
            }
        }


        /// <summary>
        /// Reorders a start time from year-month-day to day, localized month name, year. The split
        /// is on dashes, so any time part stays in the third piece, and the day keeps only that
        /// piece's first two characters. For a value shaped "YYYY-03-15 10:00:00", the pieces are
        /// YYYY, 03 and "15 10:00:00", giving "15", the padded Month_Mar entry, then YYYY.
        /// </summary>
        private string DateParser(string latestDate)
        {
            // These two early returns give fixed English text, not table entries.
            if (string.IsNullOrWhiteSpace(latestDate)) return "N/A";

            string[] fullDateSplit = latestDate.Split('-');
            if (fullDateSplit.Length < 3) return "Invalid Date";

            string month;
            switch (fullDateSplit[1]) {
                case "01": month = " " + _stringTable.GetEntry("Month_Jan").GetLocalizedString() + " "; break;
                case "02": month = " " + _stringTable.GetEntry("Month_Feb").GetLocalizedString() + " "; break;
                case "03": month = " " + _stringTable.GetEntry("Month_Mar").GetLocalizedString() + " "; break;
                case "04": month = " " + _stringTable.GetEntry("Month_Apr").GetLocalizedString() + " "; break;
                case "05": month = " " + _stringTable.GetEntry("Month_May").GetLocalizedString() + " "; break;
                case "06": month = " " + _stringTable.GetEntry("Month_Jun").GetLocalizedString() + " "; break;
                case "07": month = " " + _stringTable.GetEntry("Month_Jul").GetLocalizedString() + " "; break;
                case "08": month = " " + _stringTable.GetEntry("Month_Aug").GetLocalizedString() + " "; break;
                case "09": month = " " + _stringTable.GetEntry("Month_Sep").GetLocalizedString() + " "; break;
                case "10": month = " " + _stringTable.GetEntry("Month_Oct").GetLocalizedString() + " "; break;
                case "11": month = " " + _stringTable.GetEntry("Month_Nov").GetLocalizedString() + " "; break;
                case "12": month = " " + _stringTable.GetEntry("Month_Dec").GetLocalizedString() + " "; break;
                // A month outside 01 to 12, or one written without a leading zero, is shown as
                // given, padded with the same spaces.
                default: month = " " + fullDateSplit[1] + " "; break; // Fallback
            }
            
            // Assuming date format YYYY-MM-DD -> display DD Month YYYY
            string day = fullDateSplit[2].Length >= 2 ? fullDateSplit[2].Substring(0,2) : fullDateSplit[2];

            return day + month + fullDateSplit[0];
        }

        /// <summary>
        /// Counts how many records carry each integer in field 0 and returns the integer with the
        /// highest count. Blank records and records whose first field isn't an integer are skipped,
        /// and 0 is returned when nothing is counted.
        /// </summary>
        private int MostPlayedScenario(string[] webResult)
        {
            if (webResult == null || webResult.Length == 0) return 0; // Default or error scenario

            Dictionary<int, int> scenarioPlayCounts = new Dictionary<int, int>();

            for (int i = 0; i < webResult.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(webResult[i])) continue;

                string[] sessionDetails = webResult[i].Split('|');
                if (sessionDetails.Length > 0 && int.TryParse(sessionDetails[0], out int scenarioId))
                {
                    if (scenarioPlayCounts.ContainsKey(scenarioId))
                    {
                        scenarioPlayCounts[scenarioId]++;
                    }
                    else
                    {
                        scenarioPlayCounts[scenarioId] = 1;
                    }
                }
            }

            if (scenarioPlayCounts.Count == 0) return 0; // No valid scenarios logged

            int mostPlayedId = 0;
            int maxPlays = 0;
            // Because the comparison is strict, the first entry met with the top count wins, so a
            // tie depends on the dictionary's enumeration order. For example, counts {2: 3, 5: 1,
            // 7: 3} return whichever of 2 or 7 is enumerated first.
            foreach (var entry in scenarioPlayCounts)
            {
                if (entry.Value > maxPlays)
                {
                    maxPlays = entry.Value;
                    mostPlayedId = entry.Key;
                }
            }
            return mostPlayedId;
        }

        /// <summary>
        /// Sums field 3 of each record as seconds. Blank records, records with fewer than four
        /// fields and records whose field 3 isn't an integer are skipped.
        /// </summary>
        private string TotalPlayTime(string[] webResult)
        {
            // This zero text shows both units; a zero total from the loop below shows minutes
            // only.
            if (webResult == null || webResult.Length == 0) return "0" + _stringTable.GetEntry("Hour_String").GetLocalizedString() + " 0" + _stringTable.GetEntry("Minute_String").GetLocalizedString();

            int totalSeconds = 0;
            for (int i = 0; i < webResult.Length; i++)
            {
                 if (string.IsNullOrWhiteSpace(webResult[i])) continue;

                string[] sessionDetails = webResult[i].Split('|');
                // Index 3 is secondsPlayed
                if (sessionDetails.Length > 3 && int.TryParse(sessionDetails[3], out int secondsPlayed))
                {
                    totalSeconds += secondsPlayed;
                }
            }
            
            // A total of an hour or more shows whole hours plus the remaining minutes; a shorter
            // total shows minutes only, and seconds are always dropped. For example, 1800 + 2400 +
            // 300 = 4500 seconds is 1.25 hours, shown as 1 hour 15 minutes, while 2999 seconds
            // shows as 49 minutes. TotalHours is used, so a total past a day keeps counting hours.
            TimeSpan ts = TimeSpan.FromSeconds(totalSeconds);
            if (ts.TotalHours >= 1) {
                 return $"{(int)ts.TotalHours}{_stringTable.GetEntry("Hour_String").GetLocalizedString()} {ts.Minutes}{_stringTable.GetEntry("Minute_String").GetLocalizedString()}";
            } else {
                return $"{ts.Minutes}{_stringTable.GetEntry("Minute_String").GetLocalizedString()}";
            }
        }
    }
}
