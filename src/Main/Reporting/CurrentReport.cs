using System;
using System.Collections.Generic;
using System.Linq; // For Any and other LINQ helpers
using ChartUtil;
using Control;
using Control.Multilanguage;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Main.Reporting
{
    /// <summary>
    /// Manages UI elements and logic for displaying bimeo reports.
    /// </summary>
    public class CurrentReport : MonoBehaviour
    {
        /// <summary>
        /// Bar chart for game scores. The assessment path hides it.
        /// </summary>
        [SerializeField] private ScrollChart _chart;
        /// <summary>
        /// Template that is cloned once under _oldGraph for the tremor scatter chart.
        /// </summary>
        [SerializeField] private GameObject _oldChart;
        /// <summary>
        /// Parent of every cloned chart. The game-score path hides it so clones from an assessment
        /// view stay out of sight.
        /// </summary>
        [SerializeField] private GameObject _oldGraph;
        /// <summary>
        /// Template that is cloned four times under _oldGraph, one clone per reaching block.
        /// </summary>
        [SerializeField] private GameObject _oldChartGrid;

        /// <summary>
        /// Indexed in parallel with the game report list. Entry i labels report i, so both lists
        /// must keep the same mode order.
        /// </summary>
        [SerializeField] private List<LocalizedString> BimeoDropdownOptions;
        [SerializeField] private TMP_Dropdown BimeoDropdown;
        /// <summary>
        /// Needs at least four entries in this order: All, Easy, Medium, Hard. Indices 0 to 3 are
        /// read directly.
        /// </summary>
        [SerializeField] private List<LocalizedString> DifficultyDropdownOptions;
        [SerializeField] private TMP_Dropdown DifficultyDropdown;

        // Stores the list of reports for the currently selected type
        private List<Report> _currentReports;
        /// <summary>
        /// Only element 0 is ever read. It holds every session of one assessment type.
        /// </summary>
        private List<AssessmentReport> _currentAssessmentReports;

        [SerializeField] private TMP_Dropdown ReachingModesDropdown;
        [SerializeField] private TMP_Dropdown TremorDatesDropdown;
        [SerializeField] private List<LocalizedString> ReachingModeDropdownOptions;

        // We store the original index into bimeoOptions here instead of _currentReports
        // because _currentReports might contain entries (with empty score lists) 
        // that have no played data. Use it in conjunction with the BimeoDropdown
        // to correctly access the report data for the selected mode.
        private List<int> BimeoOptionsPointer = new();
        /// <summary>
        /// Maps each difficulty dropdown index to a difficulty constant, with -1 for "All". It is
        /// filled in the same order as the dropdown labels.
        /// </summary>
        private List<int> DifficultyOptionsPointer = new();

        /// <summary>
        /// Holds every chart clone currently shown. Reaching fills all four slots and tremor only
        /// slot 0. Every redraw destroys all slots first, and the destroyed entries then compare
        /// equal to null.
        /// </summary>
        private GameObject[] chartInst = new GameObject[4];

        private void Awake()
        {
            // Stores this instance in LocationPointer.currentReport. Another instance waking later
            // replaces it.
            LocationPointer.currentReport = this;
        }

        public void SelectReport(List<Report> currentReports)
        {
            // The game path uses _chart, so the parent of the assessment clones and the assessment
            // selectors are hidden, and the game-score selectors shown again.
            _oldGraph.gameObject.SetActive(false);
            ReachingModesDropdown.gameObject.SetActive(false);
            TremorDatesDropdown.gameObject.SetActive(false);
            BimeoDropdown.gameObject.SetActive(true);
            DifficultyDropdown.gameObject.SetActive(true);

            _currentReports = currentReports;
            CheckPlayedModes();
        }

        public void SelectReport(List<AssessmentReport> currentReports)
        {
            _chart.gameObject.SetActive(false);
            // The assessment clones' parent is shown again; each view below shows its own selector.
            _oldGraph.gameObject.SetActive(true);
            ReachingModesDropdown.gameObject.SetActive(false);
            TremorDatesDropdown.gameObject.SetActive(false);
            // The list must not be empty. Any type other than reaching or tremor changes only the
            // visibility above and leaves all other state unchanged.
            switch (currentReports[0].type)
            {
                case ReportTypeEnum.reaching:
                    _currentAssessmentReports = currentReports;
                    ShowReachingList();
                    break;
                case ReportTypeEnum.tremor:
                    _currentAssessmentReports = currentReports;
                    ListTremorReports();
                    break;
            }
        }

        /// <summary>
        /// Checks which game modes have data available and populates the main mode dropdown.
        /// </summary>
        private void CheckPlayedModes()
        {
            List<LocalizedString> tempMode = new();
            BimeoOptionsPointer.Clear();
            // A mode gets a dropdown entry only if it has scores. BimeoOptionsPointer records its
            // original index, because dropdown positions stop matching report indices once a mode
            // is skipped.
            for (int i = 0; i < _currentReports.Count; i++)
            {
                // Individual reports can be empty (no scores) when the mode was not played
                if (_currentReports[i].score != null && _currentReports[i].score.Count > 0)
                {
                    if (i < BimeoDropdownOptions.Count)
                    {
                        tempMode.Add(BimeoDropdownOptions[i]);
                        // Store the correspondence between dropdown index and original array index
                        BimeoOptionsPointer.Add(i);
                    }
                    else
                    {
                        Debug.LogWarning(
                            $"CurrentReport: BimeoDropdownOptions does not have an entry for index {i}. This mode will not be displayed.");
                    }
                }
                else
                {
                    Debug.Log(
                        $"CurrentReport: Mode at index {i} has no played data or score is null. Skipping.");
                }
            }

            // Fill the mode list before the difficulties, because CheckPlayedDifficulties reads
            // BimeoDropdown.value against the new mapping.
            BimeoDropdown.GetComponent<LocalizeCustomDropdown>().FillList(tempMode);
            CheckPlayedDifficulties();
        }

        /// <summary>
        /// Checks which difficulties are available for the selected mode and populates the difficulty dropdown.
        /// </summary>
        public void CheckPlayedDifficulties()
        {
            // Cleared before the early return, so no stale mapping survives. An early return also
            // skips ShowReport, which leaves the previous bar chart on screen.
            DifficultyOptionsPointer.Clear();

            // Ensure a valid mode is selected
            if (BimeoDropdown.value >= BimeoOptionsPointer.Count || BimeoOptionsPointer.Count == 0)
            {
                return;
            }
            int actualBimeoModeIndex = BimeoOptionsPointer[BimeoDropdown.value];

            // "All" always sits at dropdown index 0 with pointer -1, even when no difficulty data
            // exists.
            List<LocalizedString> tempDifficulty = new() { DifficultyDropdownOptions[0] }; // "All"
            DifficultyOptionsPointer.Add(-1); // Pointer for "All"

            // _currentReports[actualBimeoModeIndex] should be the correct report object
            if (actualBimeoModeIndex < _currentReports.Count && _currentReports[actualBimeoModeIndex] != null &&
                _currentReports[actualBimeoModeIndex].difficulty != null)
            {
                // Easy, Medium and Hard are checked in a fixed order, so each label and its
                // pointer land at the same index.
                if (_currentReports[actualBimeoModeIndex].difficulty.Any(d => d == 0)) // 0 = Easy
                {
                    tempDifficulty.Add(DifficultyDropdownOptions[1]);
                    DifficultyOptionsPointer.Add(0);
                }

                if (_currentReports[actualBimeoModeIndex].difficulty.Any(d => d == 1)) // 1 = Medium
                {
                    tempDifficulty.Add(DifficultyDropdownOptions[2]);
                    DifficultyOptionsPointer.Add(1);
                }

                if (_currentReports[actualBimeoModeIndex].difficulty.Any(d => d == 2)) // 2 = Hard
                {
                    tempDifficulty.Add(DifficultyDropdownOptions[3]);
                    DifficultyOptionsPointer.Add(2);
                }
            }
            else
            {
                Debug.LogWarning(
                    $"CurrentReport: No difficulty data found for mode index {actualBimeoModeIndex} or _currentReports[mode] is null.");
            }

            // DifficultyDropdown.value must stay below DifficultyOptionsPointer.Count, because
            // ShowReport indexes the pointer list with it unchecked.
            DifficultyDropdown.GetComponent<LocalizeCustomDropdown>().FillList(tempDifficulty);
            ShowReport();
        }

        /// <summary>
        /// Prepares and displays the bimeo report (bar chart).
        /// </summary>
        public void ShowReport()
        {
            // Clones left by the reaching or tremor views are removed before the bar chart is
            // drawn.
            if (chartInst != null)
            {
                foreach (GameObject child in chartInst)
                {
                    if (child != null) Destroy(child);
                }
            }

            // Ensure a valid mode is selected and the corresponding report data exists.
            if (BimeoOptionsPointer.Count == 0 || BimeoDropdown.value >= BimeoOptionsPointer.Count)
            {
                Debug.LogError("CurrentReport: No Bimeo modes available or invalid dropdown selection. Cannot show report.");
                return;
            }
            int bimeoModeIndex = BimeoOptionsPointer[BimeoDropdown.value];
            // Not range-checked. It relies on the dropdown and the pointer list having been filled
            // together.
            int selectedDifficultyConstant = DifficultyOptionsPointer[DifficultyDropdown.value]; // -1 for "All", 0 for Easy, etc.

            if (bimeoModeIndex < 0 || bimeoModeIndex >= _currentReports.Count || _currentReports[bimeoModeIndex] == null)
            {
                 Debug.LogError($"CurrentReport: _currentReports[{bimeoModeIndex}] is null or out of bounds. Cannot generate report.");
                 return;
            }

            // Prepare the data: sessions arrive oldest first (chronological order), difficulty list for logic
            List<int> reportScores = _currentReports[bimeoModeIndex].score.ToList();
            // score, difficulty and entryDate must have equal lengths, because one index i reads
            // all three.
            List<int> reportDifficulties = _currentReports[bimeoModeIndex].difficulty.ToList();
            // Each entryDate needs at least 10 characters, or Substring throws. Characters 5 to 9
            // are the month and day of a "yyyy-MM-dd" prefix.
            List<string> reportDates = _currentReports[bimeoModeIndex].entryDate
                .Select(d => d.Substring(5, 5)).ToList(); // "MM-dd"

            // Both branches below replace this.
            Series[] allSeries = new List<Series>().ToArray(); // Initialize as empty
            List<string> newCategories = new List<string>(); // Holds the X-axis categories

            if (selectedDifficultyConstant == -1) // "All" difficulties selected
            {
                // AddAllScores populates the series and we need to take the categories from the original list.
                allSeries = AddAllScores(reportScores, reportDifficulties);
                // Every score keeps its own date slot, because AddAllScores pads all three series
                // to the full score count.
                newCategories.AddRange(reportDates);
            }
            else // A specific difficulty is selected
            {
                List<int> scoresForSelectedDifficulty = new();
                List<string> datesForSelectedDifficulty = new();
                for (int i = 0; i < reportScores.Count; i++)
                {
                    // Keeping a score and its date together keeps bars and labels aligned after
                    // filtering.
                    if (reportDifficulties[i] == selectedDifficultyConstant)
                    {
                        scoresForSelectedDifficulty.Add(reportScores[i]);
                        datesForSelectedDifficulty.Add(reportDates[i]);
                    }
                }

                // Passing the difficulty constant as the colour index gives a single-difficulty
                // bar the same colour as that difficulty in the "All" view, which uses 0, 1 and 2.
                allSeries = AddDifficultyScores(scoresForSelectedDifficulty, selectedDifficultyConstant);
                newCategories.AddRange(datesForSelectedDifficulty);
            }

            _chart.FillChart(null, allSeries, newCategories, ChartUtil.ChartType.Bar);
        }

        /// <summary>
        /// Creates chart series data when "All" difficulties are selected (grouped bar).
        /// Each day has up to three bars: Easy, Medium, and Hard.
        /// </summary>
        /// <param name="scores">All scores played for this Bimeo mode.</param>
        /// <param name="difficulties">The corresponding difficulty constant for each score.</param>
        /// <returns>Three series objects (one for each difficulty) with data and hide flags set.</returns>
        private Series[] AddAllScores(List<int> scores, List<int> difficulties)
        {
            // Create separate data lists for each difficulty
            List<Data> easyData = new();
            // Each of the three lists gains exactly one point per score. That keeps all series at
            // scores.Count and aligned with the date categories.
            List<Data> mediumData = new();
            List<Data> hardData = new();

            // Iterate through all scores and fill the appropriate list.
            // difficulty must equal to 0 (Easy), 1 (Medium), or 2 (Hard).
            for (int i = 0; i < scores.Count; i++)
            {
                int currentScore = scores[i];
                switch (difficulties[i])
                {
                    case 0: // Easy
                            // Add real score value for easy series, zeros/empty for others
                        easyData.Add(new Data { value = currentScore });
                        // Hidden zero placeholders fill the other difficulties' slots for this
                        // date.
                        mediumData.Add(new Data { value = 0, show = false });
                        hardData.Add(new Data { value = 0, show = false });
                        break;
                    case 1: // Medium
                            // Add real score value for medium series, zeros/empty for others
                        easyData.Add(new Data { value = 0, show = false });
                        mediumData.Add(new Data { value = currentScore });
                        hardData.Add(new Data { value = 0, show = false });
                        break;
                    case 2: // Hard
                            // Add real score value for hard series, zeros/empty for others
                        easyData.Add(new Data { value = 0, show = false });
                        mediumData.Add(new Data { value = 0, show = false });
                        hardData.Add(new Data { value = currentScore });
                        break;
                    default:
                        Debug.LogWarning(
                            $"CurrentReport: AddAllScores: Unknown difficulty '{difficulties[i]}' at index {i}.");
                        // An unknown difficulty still takes its date slot, with all three bars
                        // hidden.
                        easyData.Add(new Data { value = 0, show = false });
                        mediumData.Add(new Data { value = 0, show = false });
                        hardData.Add(new Data { value = 0, show = false });
                        break;
                }
            }

            // Get localized difficulty names for series labels
            string difficultyEasyName = LocalizationSettings.StringDatabase.GetLocalizedString(
                "BimeoLanguagesTable", "Difficulty_Easy", LocalizationSettings.SelectedLocale);
            // These keys must exist in BimeoLanguagesTable for the current locale.
            string difficultyMediumName = LocalizationSettings.StringDatabase.GetLocalizedString(
                "BimeoLanguagesTable", "Difficulty_Medium", LocalizationSettings.SelectedLocale);
            string difficultyHardName = LocalizationSettings.StringDatabase.GetLocalizedString(
                "BimeoLanguagesTable", "Difficulty_Hard", LocalizationSettings.SelectedLocale);

            // Return three series: one for each difficulty, with separate data.
            return new[]
            {
                new Series { name = difficultyEasyName, show = true, colorIndex = 0, data = easyData },
                new Series { name = difficultyMediumName, show = true, colorIndex = 1, data = mediumData },
                new Series { name = difficultyHardName, show = true, colorIndex = 2, data = hardData }
            };
        }

        /// <summary>
        /// Creates chart series data when a specific difficulty is selected.
        /// </summary>
        /// <param name="scores">The scores for the selected Bimeo mode and difficulty.</param>
        /// <param name="selectedDiff">The selected difficulty constant to determine color index.</param>
        /// <returns>An array containing the series object with the data.</returns>
        private Series[] AddDifficultyScores(List<int> scores, int selectedDiff)
        {
            List<Data> newData = new();
            for (int i = 0; i < scores.Count; i++)
            {
                newData.Add(new Data { value = scores[i] });
            }

            string seriesName =
                LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Legend_Score",
                    LocalizationSettings.SelectedLocale);

            // A single series, so no padding is needed. Point i is score i.
            return new[]
            {
                new Series { name = seriesName, show = true, colorIndex = selectedDiff, data = newData }
            };
        }

        /// <summary>
        /// Prepares and displays the reaching assessment report (grid of SummaryChart).
        /// </summary>
        private void ShowReachingList()
        {
            // Only the reaching mode selector stays visible. The game-score selectors do not apply
            // here.
            BimeoDropdown.gameObject.SetActive(false);
            DifficultyDropdown.gameObject.SetActive(false);
            ReachingModesDropdown.gameObject.SetActive(true);

            List<TMP_Dropdown.OptionData> options = new();
            foreach (LocalizedString opt in ReachingModeDropdownOptions)
            {
                // Labels are rebuilt on every call, so they follow the locale active at that
                // moment.
                options.Add(new TMP_Dropdown.OptionData(opt.GetLocalizedString()));
            }

            ReachingModesDropdown.ClearOptions();
            ReachingModesDropdown.AddOptions(options);
            // The value is not reset. A previous selection carries over if it is still in range.
            ReachingModesDropdown.RefreshShownValue();

            ShowReachingReport();
        }

        public void ShowReachingReport()
        {
            // One report holds every session. Sessions live in scoresReaching and their dates in
            // entryDate.
            AssessmentReport report = _currentAssessmentReports[0]; // Assuming currentReports list is a list with ONE AssessmentReport object storing all days

            // Clear previous charts
            if (chartInst != null)
            {
                foreach (GameObject child in chartInst)
                {
                    if (child != null) Destroy(child);
                }
            }

            // ReachingModesDropdown 0 (Overview) uses MQI (index 7), every other entry maps to its value - 1
            int parameterIndex = (ReachingModesDropdown.value == 0) ? 7 : ReachingModesDropdown.value - 1;
            // Values above 8 would index past the 8 parameters of a block, so they fall back to
            // MQI.
            if (parameterIndex < 0 || parameterIndex > 7)
            {
                parameterIndex = 7; // Default to MQI
                Debug.LogWarning("CurrentReport: ParameterIndex out of expected range, defaulted to MQI (7).");
            }

            // Instantiate 4 charts 
            for (int i = 0; i < 4; ++i)
            {
                // Checked on the first pass, before any clone exists. Either all four charts are
                // created or none.
                if (_oldGraph == null || _oldChartGrid == null)
                {
                    Debug.LogError("CurrentReport: _oldgraph or _oldChartGrid is null. Cannot instantiate reaching charts.");
                    return;
                }
                chartInst[i] = Instantiate(_oldChartGrid, _oldGraph.transform);
                // The templates may carry other stacking options. Each reaching chart has one
                // series, so stacking is switched off.
                if (chartInst[i].GetComponent<ChartUtil.ChartOptions>() != null) {
                    chartInst[i].GetComponent<ChartUtil.ChartOptions>().plotOptions.columnStacking = ChartUtil.ColumnStacking.None;
                }
            }

            // Step 1: Compile all data points for each of the 4 Bimeo blocks
            // dataForCharts[0] = BiPad, [1] = UniPad, [2] = BiVert, [3] = UniVert
            List<List<Data>> dataForCharts = new();
            // Slot order must match chartSeriesNames below.
            for (int i = 0; i < 4; ++i) dataForCharts.Add(new List<Data>());

            // Sessions arrive in chronological order (oldest to newest)
            for (int sessionIdx = 0; sessionIdx < report.scoresReaching.Count; sessionIdx++)
            {
                List<float> sessionScores = report.scoresReaching[sessionIdx];

                // Sanity check for sessionScores length
                if (sessionScores.Count < (parameterIndex + 1) + (24))
                {
                    Debug.LogWarning($"CurrentReport: Session {sessionIdx} scores count ({sessionScores.Count}) is insufficient for parameterIndex {parameterIndex}. Skipping data points for this session.");
                    // Add a non-displayed point to keep the session on the axis
                    for(int chartBlockIdx = 0; chartBlockIdx < 4; ++chartBlockIdx) {
                        Data emptyData = new Data { x = sessionIdx, value = 0, show = false}; // x is session index
                        dataForCharts[chartBlockIdx].Add(emptyData);
                    }
                    continue;
                }

                // For the selected parameter (e.g., MQI, BiPad Smoothness)
                for (int chartBlockIdx = 0; chartBlockIdx < 4; ++chartBlockIdx) // For each of the 4 Bimeo modes
                {
                    // Each Bimeo block holds 8 scores, so the parameter of a block sits at (block * 8) + parameterIndex
                    int actualParamIndexInSessionScores = (chartBlockIdx * 8) + parameterIndex;

                    if (actualParamIndexInSessionScores < sessionScores.Count)
                    {
                        Data newData = new Data();
                        newData.x = sessionIdx; // X-axis is the session index (0, 1, 2...)
                        newData.value = sessionScores[actualParamIndexInSessionScores];
                        newData.show = true;
                        dataForCharts[chartBlockIdx].Add(newData);
                    }
                    else
                    {
                        Data emptyData = new Data { x = sessionIdx, value = 0, show = false };
                        dataForCharts[chartBlockIdx].Add(emptyData);
                        Debug.LogWarning(
                            $"CurrentReport: Session {sessionIdx}, Bimeo block {chartBlockIdx}: actualParamIndexInSessionScores ({actualParamIndexInSessionScores}) out of bounds. Adding empty data point.");
                    }
                }
            }

            // Step 2: Setup and update each of the 4 charts
            // Names of series/titles for each chart
            List<string> chartSeriesNames = new List<string>();
            // Names must follow the block order 0 BiPad, 1 UniPad, 2 BiVert, 3 UniVert.
            chartSeriesNames.Add(LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Bimanual_Pad", LocalizationSettings.SelectedLocale));
            chartSeriesNames.Add(LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Unimanual_Pad", LocalizationSettings.SelectedLocale));
            chartSeriesNames.Add(LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Bimanual_Vertical", LocalizationSettings.SelectedLocale));
            chartSeriesNames.Add(LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Unimanual_Vertical", LocalizationSettings.SelectedLocale));

            // Overall category names (session dates)
            List<string> categories = report.entryDate.ToList(); 

            for (int i = 0; i < 4; i++) // For each chart (BiPad, UniPad, BiVert, UniVert)
            {
                if (chartInst[i] == null || chartInst[i].GetComponent<ChartUtil.ChartData>() == null)
                {
                    Debug.LogError($"CurrentReport: Chart instance {i} or its ChartData component is null. Skipping chart setup.");
                    continue;
                }

                chartInst[i].GetComponent<ChartUtil.ChartData>().series.Clear();

                if (i < dataForCharts.Count && dataForCharts[i] != null)
                {
                    Series newSingleSeries = new Series();
                    newSingleSeries.name = chartSeriesNames[i]; // Series name will be shown in legend
                    newSingleSeries.show = true;
                    newSingleSeries.colorIndex = i;
                    newSingleSeries.data = dataForCharts[i];
                    chartInst[i].GetComponent<ChartUtil.ChartData>().series.Add(newSingleSeries);
                }
                else
                {
                    Series emptySeries = new Series { name = chartSeriesNames[i], show = true, data = new List<Data>() };
                    chartInst[i].GetComponent<ChartUtil.ChartData>().series.Add(emptySeries);
                    Debug.LogWarning($"CurrentReport: dataForCharts[{i}] is null or out of bounds. Adding empty series to chart {i}.");
                }

                // Min and max cover visible points only, so hidden placeholders do not pull the
                // range towards 0.
                float minV = float.MaxValue;
                float maxV = float.MinValue;
                bool hasVisibleData = false;

                var chartDataList = dataForCharts[i];
                if (chartDataList != null && chartDataList.Count > 0)
                {
                    foreach (var d in chartDataList)
                    {
                        if (d.show)
                        {
                            if (!hasVisibleData)
                            {
                                minV = d.value;
                                maxV = d.value;
                                hasVisibleData = true;
                            }
                            else
                            {
                                if (d.value < minV) minV = d.value;
                                if (d.value > maxV) maxV = d.value;
                            }
                        }
                    }
                }

                // When all visible values are equal, the axis is fixed to that value ±0.1, so the
                // range is 0.2 instead of zero. All at 0.5 gives 0.4 to 0.6.
                if (hasVisibleData && minV == maxV)
                {
                    chartInst[i].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = false;
                    chartInst[i].GetComponent<ChartUtil.ChartOptions>().yAxis.min = minV - 0.1f;
                    chartInst[i].GetComponent<ChartUtil.ChartOptions>().yAxis.max = maxV + 0.1f;
                }
                else
                {
                    chartInst[i].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = true;
                }
                chartInst[i].GetComponent<ChartUtil.ChartOptions>().yAxis.enableLabel = true;
                chartInst[i].GetComponent<ChartUtil.ChartOptions>().xAxis.enableLabel = true;

                // Set Y-axis title
                chartInst[i].GetComponent<ChartUtil.ChartOptions>().yAxis.title =
                    LocalizationSettings.StringDatabase.GetTable("BimeoLanguagesTable")
                        .GetEntry("Legend_Score") // Generic
                        .GetLocalizedString();
                
                // Set X-axis categories (dates)
                ChartUtil.ChartData currentChartData = chartInst[i].GetComponent<ChartUtil.ChartData>();
                // Cleared so labels from the template are not kept.
                currentChartData.categories.Clear();
    
                // Populate categories based on the X values present in the dataForCharts[i] list
                if (dataForCharts[i].Count > 0)
                {
                    // One label per data point, hidden ones included, so label i belongs to point
                    // i.
                    for(int dpIdx = 0; dpIdx < dataForCharts[i].Count; dpIdx++)
                    {
                        // x holds the session index, which is also the index into the dates.
                        int sessionIdx = (int)dataForCharts[i][dpIdx].x;
                        if(sessionIdx < categories.Count)
                        {
                            // Same rule as the game chart: the date needs at least 10 characters.
                            currentChartData.categories.Add(categories[sessionIdx].Substring(5,5)); // MM-DD
                        }
                        else
                        {
                            // Fallback if session index is out of bounds
                            currentChartData.categories.Add($"S{sessionIdx+1}");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning($"CurrentReport: Reaching chart {i}: No data points, no categories added.");
                }
                // Drawn only after series, axis options and categories are all set.
                chartInst[i].GetComponent<ChartUtil.Chart>().UpdateChart();
            }
        }

        private void ListTremorReports()
        {
            BimeoDropdown.gameObject.SetActive(false);
            DifficultyDropdown.gameObject.SetActive(false);
            // Only the date selector stays visible for tremor.
            TremorDatesDropdown.gameObject.SetActive(true);

            // Emptied first so dates from a previous report do not remain.
            TremorDatesDropdown.options.Clear();
            if (_currentAssessmentReports != null && _currentAssessmentReports.Count > 0 && _currentAssessmentReports[0].entryDate != null)
            {
                for(int i = 0; i < _currentAssessmentReports[0].entryDate.Count; ++i)
                {
                    // Needs at least three '-' parts, with a third part of at least two
                    // characters. "yyyy-MM-dd" becomes "dd Mon yyyy".
                    string[] parts = _currentAssessmentReports[0].entryDate[i].Split('-', StringSplitOptions.None);
                    string dateForDisplay;

                    // A month outside 01 to 12 stays as its digits, with no spaces around it.
                    switch (parts[1])
                    {
                        case "01":
                            parts[1] = " Jan ";
                            break;
                        case "02":
                            parts[1] = " Feb ";
                            break;
                        case "03":
                            parts[1] = " Mar ";
                            break;
                        case "04":
                            parts[1] = " Apr ";
                            break;
                        case "05":
                            parts[1] = " May ";
                            break;
                        case "06":
                            parts[1] = " Jun ";
                            break;
                        case "07":
                            parts[1] = " Jul ";
                            break;
                        case "08":
                            parts[1] = " Aug ";
                            break;
                        case "09":
                            parts[1] = " Sep ";
                            break;
                        case "10":
                            parts[1] = " Oct ";
                            break;
                        case "11":
                            parts[1] = " Nov ";
                            break;
                        case "12":
                            parts[1] = " Dec ";
                            break;
                    }
                    // Only the first two characters of the third part are kept, which drops
                    // anything after the day.
                    dateForDisplay = parts[2].Substring(0, 2) + parts[1] + parts[0];
                    // Dates are listed in stored order without reversing, so option i corresponds
                    // to scoresTremor[i].
                    TremorDatesDropdown.options.Add(new TMP_Dropdown.OptionData() { text = dateForDisplay });
                }
            } else {
                Debug.LogWarning("CurrentReport: No assessment reports or entry dates available for Tremor Report dropdown.");
            }
            
            if (TremorDatesDropdown.options.Count > 0) {
                // Always start at the first stored date.
                TremorDatesDropdown.value = 0;
            }
            TremorDatesDropdown.RefreshShownValue();
            ShowTremorReport();
        }

        /// <summary>
        /// Displays the selected tremor report
        /// </summary>
        public void ShowTremorReport()
        {
            // The list must not be empty.
            var report = _currentAssessmentReports[0];

            // Clear existing chart instances
            if (chartInst != null)
            {
                foreach (GameObject child in chartInst)
                {
                    if (child != null) Destroy(child);
                }
            }

            // The dropdown index maps directly to the stored tremor scores
            // Relies on entryDate and scoresTremor sharing order and length.
            int realTremorDateIndex = TremorDatesDropdown.value;

            // Ensure the calculated index is valid
            if (realTremorDateIndex < 0 || realTremorDateIndex >= report.scoresTremor.Count)
            {
                Debug.LogError($"ShowTremorReport: Invalid dropdown index for scoresTremor: {realTremorDateIndex}, scoresTremor count: {report.scoresTremor.Count}.");
                return; // Prevent further errors
            }

            Series selectedSeries = report.scoresTremor[realTremorDateIndex];

            // Points are ordered by frequency, so the category labels below rise from left to
            // right.
            List<Data> sortedData = selectedSeries.data.OrderBy(d => d.x).ToList();

            // Tremor uses slot 0 only. The other slots were destroyed above.
            chartInst[0] = Instantiate(_oldChart, _oldGraph.transform);

            float minV = float.MaxValue;
            float maxV = float.MinValue;
            bool hasVisibleData = false;

            if (sortedData != null && sortedData.Count > 0)
            {
                foreach (var d in sortedData)
                {
                    if (d.show)
                    {
                        if (!hasVisibleData)
                        {
                            minV = d.value;
                            maxV = d.value;
                            hasVisibleData = true;
                        }
                        else
                        {
                            if (d.value < minV) minV = d.value;
                            if (d.value > maxV) maxV = d.value;
                        }
                    }
                }
            }

            // Same flat-data rule as the reaching charts: a single repeated value gets the range
            // value ±0.1.
            if (hasVisibleData && minV == maxV)
            {
                chartInst[0].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = false;
                chartInst[0].GetComponent<ChartUtil.ChartOptions>().yAxis.min = minV - 0.1f;
                chartInst[0].GetComponent<ChartUtil.ChartOptions>().yAxis.max = maxV + 0.1f;
            }
            else
            {
                chartInst[0].GetComponent<ChartUtil.ChartOptions>().yAxis.autoAxisValues = true;
            }
            chartInst[0].GetComponent<ChartUtil.ChartOptions>().yAxis.enableLabel = true;
            chartInst[0].GetComponent<ChartUtil.ChartOptions>().xAxis.enableLabel = true;

            chartInst[0].GetComponent<ChartUtil.Chart>().chartType = ChartUtil.ChartType.Scatter;
            selectedSeries.data = sortedData;
            chartInst[0].GetComponent<ChartUtil.ChartData>().series.Clear();
            chartInst[0].GetComponent<ChartUtil.ChartData>().series.Add(selectedSeries);
            chartInst[0].GetComponent<ChartUtil.ChartData>().categories.Clear();
            foreach (var frequencyData in sortedData)
            {
                // One label per point, with the frequency rounded to a whole number, so x = 4.6
                // becomes "5Hz".
                chartInst[0].GetComponent<ChartUtil.ChartData>().categories.Add(frequencyData.x.ToString("F0") +
                                                                                "Hz");
            }
            
            chartInst[0].GetComponent<ChartUtil.Chart>().UpdateChart();
        }
    }
}
