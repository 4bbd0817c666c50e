/*
 * Builds the current patient's report grid, with one tile per therapy scenario or one per
 * assessment type, as chosen by a dropdown whose choice is kept in PlayerPrefs. Start restores the
 * saved mode and calls ChangeReportMode, which clears the grid and asks
 * LocationPointer.connectionTimeoutHandler for the patient's sessions. The matching result handler
 * parses the tab-separated reply, groups rows into Report or AssessmentReport lists and lays out
 * ReportButton tiles three to a column. _column and _columnCounter are shared by both handlers and
 * BuildReports and must be reset together before tiles are placed.
 */
using System;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Control;
using Main;
using UnityEngine.UI;
using Assessmnets.Reaching;

namespace Main
{
    public class ReportsList : MonoBehaviour
    {
        /// <summary>
        /// Tile prefab; it must carry a ReportButton component, which both layout loops fetch with
        /// GetComponent.
        /// </summary>
        [SerializeField] GameObject _report;
        /// <summary>
        /// Column container prefab, instantiated under _verticalReportsLayout once for every three
        /// tiles.
        /// </summary>
        [SerializeField] GameObject _reportColumn;
        [SerializeField] GameObject _verticalReportsLayout;
        [SerializeField] GameObject loading;
        /// <summary>
        /// Columns created since the last reset, indexed by _columnCounter; each result handler
        /// replaces it with a new list before layout.
        /// </summary>
        List<GameObject> _column;
        [SerializeField] GameObject _reportFeedback;
        [SerializeField] private TMP_Dropdown reportMode;

        private const string REPORT_MODE_PREF_KEY = "LastSelectedReportMode";
        private void Start()
        {
            // The listener below is not attached yet, so restoring the value here neither saves
            // the preference nor starts a fetch; the explicit ChangeReportMode call does the first
            // load.
            reportMode.value = PlayerPrefs.GetInt(REPORT_MODE_PREF_KEY, 0);
            // Updates the dropdown caption to show the restored option.
            reportMode.RefreshShownValue();
            ChangeReportMode();
            reportMode.onValueChanged.AddListener(delegate {
                SaveReportModePreference(); // Save the selected mode
                ChangeReportMode();         // Update the report display
            });
        }

        /// <summary>
        /// Clears the grid and resets the column counter, then fetches asynchronously; the result
        /// handler clears them again and builds the buttons.
        /// </summary>
        public void ChangeReportMode()
        {
            if (loading != null) loading.SetActive(true);
            // Clear existing reports from UI
            if (_verticalReportsLayout != null)
            {
                foreach (Transform child in _verticalReportsLayout.transform)
                {
                    // Unity defers Destroy to the end of the frame, so the children are still
                    // present while this loop walks them.
                    Destroy(child.gameObject);
                }
            }
            // Initialize/reset column state
            _columnCounter = -1;


            // Fetch based on selection
            if (reportMode.value == 0) // Therapy Reports
            {
                // Both requests take the patient's id and a callback; the reply arrives later, so
                // tiles are built in the handlers rather than here.
                LocationPointer.connectionTimeoutHandler.ListTherapySessions(LocationPointer.currentPatient.id, ResultHandlerListTherapySessions);
            }
            else // Assessment Reports
            {
                LocationPointer.connectionTimeoutHandler.ListAssessmentSessions(LocationPointer.currentPatient.id, ResultHandlerListAssessmentSessions);
            }
        }

        /// <summary>
        /// Parses a reply of tab-separated entries of the form "id|date|encryptedResult" and builds
        /// tiles only for assessment ids 1 and 3.
        /// </summary>
        private void ResultHandlerListAssessmentSessions(string webResult)
        {
            if (loading != null) loading.SetActive(false);

            // An empty or whitespace reply, or one starting with "Error", means no assessments:
            // the grid is emptied and layout state reset without building any tiles.
            if (string.IsNullOrWhiteSpace(webResult) || webResult.StartsWith("Error"))
            {
                Debug.LogWarning($"ResultHandlerListAssessmentSessions: No assessments to parse. Response: {webResult}");
                if (_verticalReportsLayout != null)
                {
                    foreach (Transform child in _verticalReportsLayout.transform)
                    {
                        Destroy(child.gameObject);
                    }
                }
                _column = new List<GameObject>(); // Also ensure _column is emptied
                _columnCounter = -1;
                return;
            }

            if (_verticalReportsLayout != null)
            {
                foreach (Transform child in _verticalReportsLayout.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            _column = new List<GameObject>();
            _columnCounter = -1;

            // Groups decrypted results by assessment id, keeping each id's entries in reply order.
            Dictionary<int, List<(string date, string result)>> allAssessmentsByType = new Dictionary<int, List<(string, string)>>();

            string[] allEntries = webResult.Split('\t');
            foreach (string entry in allEntries)
            {
                // Blank entries, such as the one a trailing tab leaves, are skipped. Entries with
                // fewer than three fields or a non-numeric id are dropped without logging.
                if (string.IsNullOrWhiteSpace(entry)) continue;

                // Format: assessmentId|assessmentDate|result
                string[] parts = entry.Split('|');
                if (parts.Length >= 3) // Check for minimum required parts
                {
                    if (int.TryParse(parts[0], out int assessmentId))
                    {
                        string assessmentDate = parts[1];
                        // decryption
                        string assessmentResultJson;
                        try
                        {
                            // Only the third field is decrypted. A failure logs and skips just
                            // that entry, so its type can still get a tile from its other entries.
                            assessmentResultJson = Encryption.Decrypt(parts[2], "ENCRYPTION_KEY_PLACEHOLDER");
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($"Failed to decrypt assessment result: {ex.Message}");
                            continue;
                        }


                        if (!allAssessmentsByType.ContainsKey(assessmentId))
                        {
                            allAssessmentsByType[assessmentId] = new List<(string, string)>();
                        }
                        allAssessmentsByType[assessmentId].Add((assessmentDate, assessmentResultJson));
                    }
                }
            }

            // Process grouped assessments into AssessmentReport objects
            List<List<AssessmentReport>> reportObjectsList = new List<List<AssessmentReport>>(); // Each inner list will have one AssessmentReport for its type (if it had data)
            List<string> reportDatesList = new List<string>();

            foreach (var kvp in allAssessmentsByType)
            {
                int assessmentId = kvp.Key;
                var assessmentsList = kvp.Value;

                // entryDates receives every entry's date even when that entry's JSON fails to
                // parse below, so it can hold more dates than there are score rows.
                List<string> entryDates = new List<string>();
                List<List<float>> scoresAllModes = new List<List<float>>() ;
                List<ChartUtil.Series> tremorScore = new List<ChartUtil.Series>();

                foreach (var item in assessmentsList)
                {
                    entryDates.Add(item.date);

                    // Ids other than 1 and 3 match no case, so their dates are collected but no
                    // report is ever created for them.
                    switch (assessmentId)
                    {
                        case 1:
                            // Parse ReachingEstimation JSON format
                            try
                            {
                                // A reaching result is a JSON list of ReachingEstimation. Each
                                // item flattens to eight floats in a fixed order, so a two-item
                                // list gives one row of sixteen values. A null item adds eight
                                // zeros, which keeps later positions aligned.
                                var estimations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReachingEstimation>>(item.result);
                                if (estimations != null)
                                {
                                    var flattenedScores = estimations.SelectMany(s => 
                                        s != null ? new float[] { 
                                            s.performance, s.optimality, s.velocity, s.deviation, 
                                            s.smoothness, s.support, s.movementTime, s.MQI 
                                        } : new float[8]).ToList();
                                    scoresAllModes.Add(flattenedScores);
                                }
                                else
                                {
                                    Debug.LogError($"Deserialized scoresAllModes is null for date: {item.date}");
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError($"Error deserializing Reaching JSON for date {item.date}: {ex.Message}");
                            }
                            break;

                        case 3:
                            try
                            {
                                // A tremor result holds one ChartUtil.Series per entry.
                                ChartUtil.Series tremorSeries = Newtonsoft.Json.JsonConvert.DeserializeObject<ChartUtil.Series>(item.result);
                                if (tremorSeries != null)
                                {
                                    tremorScore.Add(tremorSeries);
                                }
                                else
                                {
                                    Debug.LogError($"Deserialized tremorScore is null for date: {item.date}");
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError($"Error deserializing Tremor JSON for date {item.date}: {ex.Message}");
                            }

                            break;
                    }
                }

                // A type gets a tile only if at least one of its entries parsed; its name is the
                // Assessments enum member for the id.
                if (entryDates.Any())
                {
                    List<AssessmentReport> currentAssessmentTypeReports = new List<AssessmentReport>();
                    // Create AssessmentReport based on data type
                    if (assessmentId == 1 && (scoresAllModes.Any()))
                    {
                        currentAssessmentTypeReports.Add(new AssessmentReport(assessmentId, ((Assessments)assessmentId).ToString(), entryDates, scoresAllModes));
                    }
                    else if (assessmentId == 3 && tremorScore.Any())
                    {
                        currentAssessmentTypeReports.Add(new AssessmentReport(assessmentId, ((Assessments)assessmentId).ToString(), entryDates, tremorScore));
                    }


                    // Add to the main lists if data was processed
                    if (currentAssessmentTypeReports.Any())
                    {
                        // The tile's date is the last entry's date in reply order. It is stored at
                        // the same index as its report list so the layout loop can pair them by i.
                        reportObjectsList.Add(currentAssessmentTypeReports);
                        // Use the latest date from this assessment type
                        reportDatesList.Add(entryDates.Last());
                    }
                }
            }

            // Tiles go three to a column: at i = 0, 3, 6, … a new column is created and
            // _columnCounter advances, so seven reports land in columns 0,0,0,1,1,1,2. Tiles
            // follow dictionary enumeration order, with no sorting.
            for (int i = 0; i < reportObjectsList.Count; i++)
            {
                if (i % 3 == 0)
                {
                    _columnCounter++;
                    _column.Add(Instantiate(_reportColumn, _verticalReportsLayout.transform));
                }
                // The counter stays within _column whenever both were reset together above.
                if (_columnCounter >= 0 && _columnCounter < _column.Count)
                {
                    GameObject report = Instantiate(_report, _column[_columnCounter].transform);
                    report.GetComponent<ReportButton>().SetData(reportObjectsList[i], reportDatesList[i]);
                }
            }
        }

        /// <summary>
        /// Stores the dropdown index under the key Start reads, so the next launch opens in the
        /// last chosen mode.
        /// </summary>
        private void SaveReportModePreference()
        {
            PlayerPrefs.SetInt(REPORT_MODE_PREF_KEY, reportMode.value);
            PlayerPrefs.Save(); // Ensure it's written to disk immediately
        }

        /// <summary>
        /// Rows are tab-separated with fields "therapyIndex|date|difficulty|…|score|mode"; the fourth
        /// field is not read. A trailing tab leaves an empty last element, which is removed.
        /// </summary>
        private void ResultHandlerListTherapySessions(string result)
        {
            // An empty reply splits into one empty element, which the trim below removes. It then
            // reaches the length check as zero rows and returns, leaving the grid that
            // ChangeReportMode cleared.
            string[] rows = result.Split('\t');

            if (rows.Length > 0)
            {
                // Check if the last element is a blank and remove it if necessary
                if (string.IsNullOrEmpty(rows[rows.Length - 1]))
                {
                    Array.Resize(ref rows, rows.Length - 1);
                }
            }

            // Hidden before the empty check so the indicator does not stay visible when there are
            // no rows.
            if (loading != null)
            {
                loading.SetActive(false);
            }
            


            if(rows == null || rows.Length == 0)
            {
                Debug.LogWarning("Parser received null or empty data.");
                return;
            }
            
            // A reply of the other mode that landed after the last reset may have built columns.
            foreach (Transform child in _verticalReportsLayout.transform)
            {
                Destroy(child.gameObject);
            }
            _column = new List<GameObject>();
            _columnCounter = -1;

            // One flag per therapy index 0–49. Indices outside that range, and rows whose first
            // field is not a number, never get a tile.
            bool[] therapy = new bool[50];


            foreach (string row in rows) {
                if (string.IsNullOrWhiteSpace(row)) continue;
                string[] component = row.Split('|');
                if (component.Length > 0 && int.TryParse(component[0], out int therapyIndex) && therapyIndex >= 0 && therapyIndex < therapy.Length) {
                    therapy[therapyIndex] = true;
                }
            }

            List<List<Report>> reportObjectsList = new List<List<Report>>();
            List<string> reportDatesList = new List<string>();
            List<int> reportSessionCounts = new List<int>();

            // Visits the flags in ascending index order. Each flagged index rescans every row, so
            // the work grows with flagged indices times rows.
            foreach (var value in therapy.Select((value, i) => new { i, value }))
            {
                if (value.value)
                {
                    List<string> padUnimanualDates = new List<string>();
                    List<string> padBimanualDates = new List<string>();
                    List<string> verticalBimanualDates = new List<string>();
                    List<string> jointModeDates = new List<string>();
                    List<string> supportSphereDates = new List<string>();
                    List<string> verticalUnimanualDates = new List<string>();

                    List<int> padUnimanualDifficulties = new List<int>();
                    List<int> padBimanualDifficulties = new List<int>();
                    List<int> verticalBimanualDifficulties = new List<int>();
                    List<int> jointModeDifficulties = new List<int>();
                    List<int> supportSphereDifficulties = new List<int>();
                    List<int> verticalUnimanualDifficulties = new List<int>();

                    List<int> padUnimanualScores = new List<int>();
                    List<int> padBimanualScores = new List<int>();
                    List<int> verticalBimanualScores = new List<int>();
                    List<int> jointModeScores = new List<int>();
                    List<int> supportSphereScores = new List<int>();
                    List<int> verticalUnimanualScores = new List<int>();

                    string latestDate = "2001-01-01";
                    int sessionCount = 0;

                    foreach (string row in rows)
                    {
                        if (string.IsNullOrWhiteSpace(row)) continue;
                        string[] component = row.Split('|');
                        // A row needs six fields and numeric index, difficulty and score values. A
                        // flagged index whose rows all fail this check keeps the default
                        // latestDate and a count of zero.
                        if (component.Length >= 6 && int.TryParse(component[0], out int therapyInt) && int.TryParse(component[2], out int difficultyInt) && int.TryParse(component[4], out int scoreInt))
                        {
                            if (value.i == therapyInt)
                            {
                                // The sixth field selects the training mode: "0" fills the pad
                                // bimanual lists and "1" the pad unimanual lists. Any other value
                                // adds to no list but still updates latestDate and sessionCount
                                // below.
                                switch (component[5])
                                {
                                    case ("0"):
                                    padBimanualDates.Add(component[1]);
                                    padBimanualDifficulties.Add(difficultyInt);
                                    padBimanualScores.Add(scoreInt);
                                    break;

                                    case ("1"):
                                    padUnimanualDates.Add(component[1]);
                                    padUnimanualDifficulties.Add(difficultyInt);
                                    padUnimanualScores.Add(scoreInt);
                                    break;

                                    case ("2"):
                                    verticalBimanualDates.Add(component[1]);
                                    verticalBimanualDifficulties.Add(difficultyInt);
                                    verticalBimanualScores.Add(scoreInt);
                                    break;

                                    case ("3"):
                                    verticalUnimanualDates.Add(component[1]);
                                    verticalUnimanualDifficulties.Add(difficultyInt);
                                    verticalUnimanualScores.Add(scoreInt);
                                    break;

                                    case ("4"):
                                    supportSphereDates.Add(component[1]);
                                    supportSphereDifficulties.Add(difficultyInt);
                                    supportSphereScores.Add(scoreInt);
                                    break;

                                    case ("5"):
                                    jointModeDates.Add(component[1]);
                                    jointModeDifficulties.Add(difficultyInt);
                                    jointModeScores.Add(scoreInt);
                                    break;
                                }

                                // latestDate is the last matching row in server order, and
                                // sessionCount counts those rows.
                                latestDate = component[1];
                                sessionCount ++;
                            }

                        }
                    }
                    
                    // Every flagged index gets six Report objects, in mode order 0–5, each holding
                    // its own date, difficulty and score lists even when those are empty. The name
                    // is the TherapyScenarios member for the index, which ReportButton parses back
                    // to localize.
                    List<Report> report = new List<Report>();
                    report.Add(new Report(((TherapyScenarios)value.i).ToString(),"Therapy",0,padBimanualDates,padBimanualDifficulties, padBimanualScores));
                    report.Add(new Report(((TherapyScenarios)value.i).ToString(),"Therapy",1,padUnimanualDates,padUnimanualDifficulties,padUnimanualScores));
                    report.Add(new Report(((TherapyScenarios)value.i).ToString(),"Therapy",2,verticalBimanualDates,verticalBimanualDifficulties,verticalBimanualScores));
                    report.Add(new Report(((TherapyScenarios)value.i).ToString(),"Therapy",3,verticalUnimanualDates,verticalUnimanualDifficulties,verticalUnimanualScores));
                    report.Add(new Report(((TherapyScenarios)value.i).ToString(),"Therapy",4,supportSphereDates,supportSphereDifficulties,supportSphereScores));
                    report.Add(new Report(((TherapyScenarios)value.i).ToString(),"Therapy",5,jointModeDates,jointModeDifficulties,jointModeScores));

                    reportObjectsList.Add(report);
                    reportDatesList.Add(latestDate);
                    reportSessionCounts.Add(sessionCount);
                }
            }
            // Orders scenarios by session count, most first; OrderByDescending is stable, so ties
            // keep ascending scenario order. Counts [2, 5, 2] give indices [1, 0, 2].
            int[] sortedIndices = reportSessionCounts.Select((value, index) => new { Value = value, Index = index })
                            .OrderByDescending(x => x.Value)
                            .Select(x => x.Index)
                            .ToArray();



            // Reports and dates are reordered with the same index array so each date stays with
            // its report.
            List<Report>[] sortedReportsList = sortedIndices.Select(i => reportObjectsList[i]).ToArray();
            string[] sortedDates = sortedIndices.Select(i => reportDatesList[i]).ToArray();
            
            BuildReports(sortedReportsList, sortedDates);

        }

        /// <summary>
        /// -1 means no column exists yet. The counter is incremented before first use, so the first
        /// column is index 0; every path that rebuilds the grid resets it along with _column.
        /// </summary>
        private int _columnCounter = -1;

        /// <summary>
        /// Lays out the sorted therapy tiles three per column, continuing from the current _column
        /// and _columnCounter, so the caller must have reset both. Each tile receives its
        /// scenario's six reports and its latest date.
        /// </summary>
        private void BuildReports(List<Report>[] sortedReportsList, string[] sortedDates)
        {
           
             for (int i = 0; i < sortedReportsList.Length; i++)
            {
                if (i % 3 == 0)
                {
                    _columnCounter++;
                     _column.Add(Instantiate(_reportColumn, _verticalReportsLayout.transform));
                }
                if (_columnCounter >= 0 && _columnCounter < _column.Count) // Add bounds check
                {
                    GameObject report = Instantiate(_report, _column[_columnCounter].transform);
                    report.GetComponent<ReportButton>().SetData(sortedReportsList[i], sortedDates[i]);
                }
            }
        }
    }
}
