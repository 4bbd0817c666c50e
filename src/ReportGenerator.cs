/*
 * Builds a PDF progress report for the patient in `LocationPointer.currentPatient` and writes it
 * to disk. A single coroutine drives the work. It requests the assessment and therapy session
 * lists through callbacks and waits on the flags those callbacks set. It parses the pipe-separated
 * records into summary strings and chart data. It then draws each chart on the one shared capture
 * chart and grabs it as image bytes. The charts are drawn one at a time because each drawing
 * reconfigures that same chart. Finally it loads the two footer logos, fills a
 * `PatientReportModel` from the instance fields and hands it to `PDF_Report`. The captured images,
 * report containers and parsed strings live in instance fields, so every run resets them before
 * fetching.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using System.Linq;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

using Control;
using Main;

using ChartSeries = ChartUtil.Series;
using ChartData = ChartUtil.Data;
using ChartType = ChartUtil.ChartType;
using Chart = ChartUtil.Chart;

using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

public class ReportGenerator : MonoBehaviour {
    /// <summary>
    /// Optional indicator. The coroutine shows it at the start and hides it in its `finally` block,
    /// so early exits also hide it.
    /// </summary>
    [SerializeField] private GameObject loadingIndicator;

    /// <summary>
    /// Image bytes come from `ChartCaptureManager.CaptureChartForPdf`. Null is passed to the model
    /// as is, meaning no image was captured for that slot.
    /// </summary>
    private byte[] _capturedOverviewGraphBytes;
    /// <summary>
    /// Reaching images 1–4 match mode indices 0–3 in `CaptureReachingMQIChartsCoroutine`. Each one
    /// is set only when that mode has a nonzero MQI in at least one session.
    /// </summary>
    private byte[] _capturedReachingGraph1Bytes;
    private byte[] _capturedReachingGraph2Bytes;
    private byte[] _capturedReachingGraph3Bytes;
    private byte[] _capturedReachingGraph4Bytes;
    private byte[] _capturedTremorGraphBytes;

    /// <summary>
    /// Built by `ResultHandlerListAssessmentSessions` from type 1 (reaching) and type 3 (tremor)
    /// records. Each stays null when no record of its type deserializes.
    /// </summary>
    private Main.AssessmentReport _reachingReportContainer;
    private Main.AssessmentReport _tremorReportContainer;

    /// <summary>
    /// Raw therapy records, one per tab-separated entry. The parsers here read pipe fields as 0 =
    /// scenario id, 1 = date, 3 = duration in seconds and 4 = score.
    /// </summary>
    private string[] _rawTherapySessionData;
    /// <summary>
    /// These three strings go straight into the training info rows of the PDF. "N/A" is what a
    /// report without a patient shows.
    /// </summary>
    private string _parsedTotalPlaytime = "N/A";
    private string _parsedLastSession = "N/A";
    private string _parsedMostPlayed = "N/A";

    /// <summary>
    /// Set true by the web callbacks. The coroutine polls these flags each frame with `WaitUntil`,
    /// so each callback has to set its flag on every path.
    /// </summary>
    private bool _assessmentDataProcessed;
    private bool _therapyDataFetched;
    /// <summary>
    /// Rebuilt on every run by `ProcessTherapyDataForOverviewChart`, with one entry per scenario,
    /// sorted by game name.
    /// </summary>
    private List<GameOverviewData> _overviewChartData = new List<GameOverviewData>();

    /// <summary>
    /// One entry per movement mode. `DeserializeReachingSessionJson` flattens these eight values in
    /// this declared order, which is why MQI ends up at offset 7 of each block of eight.
    /// </summary>
    private class ReachingEstimation {
        public float performance { get; set; }
        public float optimality { get; set; }
        public float velocity { get; set; }
        public float deviation { get; set; }
        public float smoothness { get; set; }
        public float support { get; set; }
        public float movementTime { get; set; }
        public float MQI { get; set; }
    }

    private class GameOverviewData {
        public string GameName { get; set; }
        public float AverageScore { get; set; }
        public float AverageTimeMinutes { get; set; }
    }

    /// <summary>
    /// Returns the key itself while localization is still initializing, or when the lookup yields
    /// null. For example, `"Label_Name"` appears verbatim in the PDF if the tables are not ready
    /// yet.
    /// </summary>
    private string GetLocalizedString(string table, string key) {
        return LocalizationSettings.InitializationOperation.IsDone
            ? LocalizationSettings.StringDatabase.GetLocalizedString(
                table,
                key,
                LocalizationSettings.SelectedLocale,
                FallbackBehavior.UseProjectSettings
            ) ?? key
            : key;
    }

    /// <summary>
    /// Fonts are registered with QuestPDF before the coroutine starts, because the PDF is only
    /// rendered at the end of that coroutine, several frames later.
    /// </summary>
    public void GenerateAndSaveReport() {
        FontRegistration.RegisterQuestPdfFonts();
        StartCoroutine(GenerateReportCoroutine());
    }

    private System.Collections.IEnumerator GenerateReportCoroutine() {
        if (loadingIndicator != null) { loadingIndicator.SetActive(true); }

        // `try`/`finally` with `yield` inside is valid for iterators. It guarantees the indicator
        // is hidden after any `yield break` or normal end.
        try {
            // Every chart capture goes through this singleton. Without it, no report is produced
            // at all, not even a placeholder one.
            if (ChartCaptureManager.Instance == null) {
                Debug.LogError("ReportGenerator: ChartCaptureManager not found in the scene!");
                yield break;
            }

            // With no patient or id there is nothing to query. A report is still written, using
            // "N/A" values and no graphs.
            if (LocationPointer.currentPatient == null || 
                string.IsNullOrEmpty(LocationPointer.currentPatient.id)) {
                Debug.LogWarning("ReportGenerator: No valid current patient or patient ID. PDF will have placeholder training info and no assessment graphs.");
                
                // Clear captured images and training info so an earlier run's are not put in this
                // report.
                _capturedOverviewGraphBytes = null; _capturedReachingGraph1Bytes = null;
                _capturedReachingGraph2Bytes = null; _capturedReachingGraph3Bytes = null;
                _capturedReachingGraph4Bytes = null; _capturedTremorGraphBytes = null;
                _parsedTotalPlaytime = "N/A"; _parsedLastSession = "N/A"; _parsedMostPlayed = "N/A";

                // Logos are read from `StreamingAssets/Logos`. A missing file gives null bytes
                // rather than stopping the report.
                string bimeoLogoPath = Path.Combine(Application.streamingAssetsPath, "Logos", "bimeo_logo.png");
                string ellevikLogoPath = Path.Combine(Application.streamingAssetsPath, "Logos", "ellevik_logo.png");
                byte[] fallbackBimeoLogoBytes = LoadLogo(bimeoLogoPath, "Bimeo");
                byte[] fallbackEllevikLogoBytes = LoadLogo(ellevikLogoPath, "Ellevik");
                
                PopulateModelAndGeneratePdf(fallbackBimeoLogoBytes, fallbackEllevikLogoBytes);
                yield break; 
            }

            // Everything from a previous run is cleared before the new fetch. Otherwise a patient
            // without, say, tremor data would inherit the previous patient's tremor graph.
            _capturedOverviewGraphBytes = null; _capturedReachingGraph1Bytes = null;
            _capturedReachingGraph2Bytes = null; _capturedReachingGraph3Bytes = null;
            _capturedReachingGraph4Bytes = null; _capturedTremorGraphBytes = null;
            _reachingReportContainer = null; _tremorReportContainer = null;
            _overviewChartData.Clear();
            
            // The flag is cleared before the request is sent, so a callback that fires right away
            // is not overwritten afterwards.
            _assessmentDataProcessed = false;
            string patientId = LocationPointer.currentPatient.id;
            Control.LocationPointer.connectionTimeoutHandler.ListAssessmentSessions(patientId, ResultHandlerListAssessmentSessions);
            yield return new WaitUntil(() => _assessmentDataProcessed);

            // Therapy sessions are fetched only after assessment processing has finished. The two
            // requests never overlap.
            _rawTherapySessionData = null; 
            _therapyDataFetched = false;
            Control.LocationPointer.connectionTimeoutHandler.ListTherapySessions(patientId, ResultHandlerListTherapySessions);
            yield return new WaitUntil(() => _therapyDataFetched);
            
            // Both parsers read the same array. `ProcessTherapySessionData` resizes only its local
            // parameter, so the trailing-entry trim it does there does not change
            // `_rawTherapySessionData` for the overview parser.
            ProcessTherapySessionData(_rawTherapySessionData);

            ProcessTherapyDataForOverviewChart(_rawTherapySessionData);
            // Captures run strictly one after another because each one reconfigures the single
            // `ezChartForCapture`. The local flag is set by the `onComplete` the capture coroutine
            // calls on every exit path.
            if (_overviewChartData.Count > 0) {
                bool captureDone = false;
                yield return StartCoroutine(CaptureOverviewChartCoroutine(() => { captureDone = true; }));
                yield return new WaitUntil(() => captureDone);
            }

            // The reaching capture runs only when at least one reaching session was stored. The
            // `?.Count > 0` test is false when `scoresReaching` is null.
            if (_reachingReportContainer != null) {
                if (_reachingReportContainer.scoresReaching?.Count > 0) {
                    bool captureDone = false;
                    yield return StartCoroutine(CaptureReachingMQIChartsCoroutine(_reachingReportContainer, () => { captureDone = true; }));
                    yield return new WaitUntil(() => captureDone);
                }
            }

            if (_tremorReportContainer != null) {
                if (_tremorReportContainer.scoresTremor?.Count > 0) {
                    bool captureDone = false;
                    // Sessions were sorted by ascending date, so the last index is the most recent
                    // tremor session. Only that session is graphed.
                    int latestTremorSeriesIndex = _tremorReportContainer.scoresTremor.Count - 1;
                    yield return StartCoroutine(CaptureTremorChartCoroutine(_tremorReportContainer, latestTremorSeriesIndex, () => { captureDone = true; }));
                    yield return new WaitUntil(() => captureDone);
                }
            }

            // Logos are loaded only after all captures, just before the model is built.
            byte[] bimeoLogoBytes = LoadLogo(Path.Combine(Application.streamingAssetsPath, "Logos", "bimeo_logo.png"), "Bimeo");
            byte[] ellevikLogoBytes = LoadLogo(Path.Combine(Application.streamingAssetsPath, "Logos", "ellevik_logo.png"), "Ellevik");
            PopulateModelAndGeneratePdf(bimeoLogoBytes, ellevikLogoBytes);

        } finally {
            if (loadingIndicator != null) { loadingIndicator.SetActive(false); }
        }
    }

    /// <summary>
    /// Groups therapy records by scenario id and averages score and duration per scenario. For
    /// example, records `"2|d|x|120|50"` and `"2|d|x|60|70"` give scenario 2 an average score of 60
    /// and an average time of (2 + 1) / 2 = 1.5 minutes.
    /// </summary>
    private void ProcessTherapyDataForOverviewChart(string[] webResult) {
        _overviewChartData.Clear();
        // Splitting an empty response on tab yields one empty string, so `[""]` counts as "no
        // data" as well.
        if (webResult == null || webResult.Length == 0 || (webResult.Length == 1 && string.IsNullOrEmpty(webResult[0]))) {
            Debug.LogWarning("ProcessTherapyDataForOverviewChart: No therapy session data to process for overview graph.");
            return;
        }

        Dictionary<int, List<int>> gameScores = new Dictionary<int, List<int>>();
        Dictionary<int, List<float>> gameTimesMinutes = new Dictionary<int, List<float>>();

        for (int i = 0; i < webResult.Length; i++) {
            if (string.IsNullOrWhiteSpace(webResult[i])) continue;
            string[] sessionData = webResult[i].Split('|');
            if (sessionData.Length < 5) { 
                Debug.LogWarning("ProcessTherapyDataForOverviewChart: Skipping malformed therapy session entry (fields < 5): " + webResult[i]); 
                continue; 
            }
            
            // Field 0 is the scenario id, field 4 the score and field 3 the duration in seconds. A
            // record is used only if all three parse as integers.
            if (int.TryParse(sessionData[0], out int scenarioID) && 
                int.TryParse(sessionData[4], out int score) &&        
                int.TryParse(sessionData[3], out int timeSeconds)) {  
                
                // Both dictionaries gain a key at the same moment. That is why the lookup into
                // `gameTimesMinutes` below always finds the scenario.
                if (!gameScores.ContainsKey(scenarioID)) {
                    gameScores[scenarioID] = new List<int>();
                    gameTimesMinutes[scenarioID] = new List<float>();
                }
                gameScores[scenarioID].Add(score);
                gameTimesMinutes[scenarioID].Add(timeSeconds / 60f); 
            } else {
                Debug.LogWarning("ProcessTherapyDataForOverviewChart: Failed to parse scenarioID, score, or time from: " + webResult[i]);
            }
        }

        foreach (var kvp in gameScores) {
            int scenarioId = kvp.Key;
            List<int> scores = kvp.Value;
            List<float> times = gameTimesMinutes[scenarioId];
            
            // A list exists only after a value has been added, so the zero fallbacks are not
            // reached in practice.
            float avgScore = scores.Count > 0 ? (float)scores.Average(s => s) : 0f;
            float avgTime = times.Count > 0 ? times.Average() : 0f;

            // The id is cast to `TherapyScenarios` for the lookup. An empty or
            // `"Scenario_Unknown"` name falls back to a label like `"Game ID 7"`.
            string gameName = Control.ScenarioInformation.GetLocalizedScenarioName((TherapyScenarios)scenarioId);
            if (string.IsNullOrEmpty(gameName) || gameName == "Scenario_Unknown") { 
                Debug.LogWarning($"ProcessTherapyDataForOverviewChart: Could not get a valid localized name for TherapyScenarios ID {scenarioId}. Using fallback.");
                gameName = $"Game ID {scenarioId}"; 
            }
            _overviewChartData.Add(new GameOverviewData { GameName = gameName, AverageScore = avgScore, AverageTimeMinutes = avgTime });
        }
        // Sorting by name fixes the bar order. Category index i in the chart then matches this
        // list's index i.
        _overviewChartData = _overviewChartData.OrderBy(d => d.GameName).ToList();
    }

    /// <summary>
    /// Draws the overview bar chart on the shared capture chart and stores its image in
    /// `_capturedOverviewGraphBytes`. `onComplete` is invoked on every path so the caller's
    /// `WaitUntil` always ends.
    /// </summary>
    private System.Collections.IEnumerator CaptureOverviewChartCoroutine(System.Action onComplete) {
        Chart chartToCapture = ChartCaptureManager.Instance.ezChartForCapture;
        if (chartToCapture == null) { 
            Debug.LogError("CaptureOverviewChartCoroutine: ezChartForCapture is null!"); onComplete?.Invoke(); yield break; 
        }
        if (_overviewChartData == null || _overviewChartData.Count == 0) {
            Debug.LogWarning("CaptureOverviewChartCoroutine: No overview data to capture."); onComplete?.Invoke(); yield break;
        }
        
        ConfigureChartForOverview(chartToCapture, _overviewChartData);

        bool captureDone = false;
        // The bytes arrive through the callback. The extra wait on `captureDone` makes sure they
        // are stored before `onComplete` runs.
        yield return StartCoroutine(ChartCaptureManager.Instance.CaptureChartForPdf(chartToCapture, bytes => {
            _capturedOverviewGraphBytes = bytes;
            captureDone = true;
        }));
        yield return new WaitUntil(() => captureDone);
        onComplete?.Invoke();
    }
    /// <summary>
    /// Lays out two bar series over the same x positions: average score in colour 0 and average
    /// minutes in colour 1. Category i is the name of game i. Series and categories are cleared
    /// first because the chart object is reused by every capture.
    /// </summary>
    private void ConfigureChartForOverview(Chart chart, List<GameOverviewData> overviewData) {
        ChartUtil.ChartData chartDataComp = chart.GetComponent<ChartUtil.ChartData>();
        if (chartDataComp == null) { Debug.LogError("ConfigureChartForOverview: ChartData component missing for Overview chart."); return; }

        chartDataComp.series.Clear(); chartDataComp.categories.Clear();
        chart.chartType = ChartType.BarChart; 

        List<ChartData> scorePoints = new List<ChartData>();
        List<ChartData> timePoints = new List<ChartData>();
        List<string> categoryLabels = new List<string>();

        for (int i = 0; i < overviewData.Count; i++) {
            scorePoints.Add(new ChartData { x = i, value = overviewData[i].AverageScore, show = true });
            timePoints.Add(new ChartData { x = i, value = overviewData[i].AverageTimeMinutes, show = true });
            categoryLabels.Add(overviewData[i].GameName);
        }

        ChartSeries scoreSeries = new ChartSeries { name = "Average Score", show = true, colorIndex = 0, data = scorePoints };
        chartDataComp.series.Add(scoreSeries);
        ChartSeries timeSeries = new ChartSeries { name = "Average Time (min)", show = true, colorIndex = 1, data = timePoints }; 
        chartDataComp.series.Add(timeSeries);

        chartDataComp.categories = categoryLabels;
        chart.UpdateChart(); 
    }

    /// <summary>
    /// The response is tab-separated records of the form `typeId|date|encryptedResult`. Records are
    /// decrypted and grouped by type. Only type 1 (reaching) and type 3 (tremor) are turned into
    /// report containers; other types are collected and ignored.
    /// </summary>
    private void ResultHandlerListAssessmentSessions(string webResult) {
        string[] sessionRecords = webResult.Split('\t');
        // An empty response still sets the flag. Without it, the waiting coroutine would never
        // continue.
        if (sessionRecords == null || sessionRecords.Length == 0 || (sessionRecords.Length == 1 && string.IsNullOrWhiteSpace(sessionRecords[0]))) {
            Debug.LogWarning("ReportGenerator: No assessment session data returned."); 
            _assessmentDataProcessed = true; 
            return;
        }

        var sessionsByType = new Dictionary<int, List<(DateTime entryDate, string decryptedJsonResult)>>();
        foreach (string record in sessionRecords) {
            if (string.IsNullOrWhiteSpace(record)) continue;
            var fields = record.Split('|');
            if (fields.Length < 3) { 
                Debug.LogWarning("ReportGenerator: Skipping malformed session entry (fields < 3): " + record); 
                continue; 
            }
            // A record is kept only when both the type id and the date parse. A decryption
            // exception skips just that record.
            if (int.TryParse(fields[0], out int typeId) && DateTime.TryParse(fields[1], out DateTime entryDate)) {
                string decryptedJsonResult;
                try {
                    decryptedJsonResult = Encryption.Decrypt(fields[2], "ENCRYPTION_KEY_PLACEHOLDER");
                } catch (Exception e) { 
                    Debug.LogError("ReportGenerator: Failed to decrypt assessment result: " + e.Message); 
                    continue; 
                }
                if (!sessionsByType.ContainsKey(typeId)) sessionsByType[typeId] = new List<(DateTime, string)>();
                sessionsByType[typeId].Add((entryDate, decryptedJsonResult));
            } else { 
                Debug.LogWarning("ReportGenerator: Could not parse Type ID or Date from entry: " + record); 
            }
        }

        if (sessionsByType.ContainsKey(1)) { 
            // Each reaching record becomes 32 floats. Records whose JSON does not yield exactly
            // four modes are dropped.
            var reachingSessionsProcessed = new List<(DateTime entryDate, List<float> scores, string assessmentTypeStr)>();
            foreach (var sessionData in sessionsByType[1]) {
                List<float> scores = DeserializeReachingSessionJson(sessionData.decryptedJsonResult);
                if (scores != null) { 
                    reachingSessionsProcessed.Add((sessionData.entryDate, scores, Assessments.Reaching.ToString())); 
                }
            }
            if (reachingSessionsProcessed.Count > 0) {
                // Sessions are sorted oldest first, so chart x positions and date labels run
                // forward in time. The container takes its type string from the newest session.
                var sortedSessions = reachingSessionsProcessed.OrderBy(s => s.entryDate).ToList();
                _reachingReportContainer = new Main.AssessmentReport(
                    1, sortedSessions.Last().assessmentTypeStr,
                    sortedSessions.Select(s => s.entryDate.ToString("yyyy-MM-dd HH:mm:ss")).ToList(), 
                    sortedSessions.Select(s => s.scores).ToList()
                );
            }
        }

        if (sessionsByType.ContainsKey(3)) { 
            // Each tremor record deserializes to one chart series with FFT points. Records without
            // data are dropped before sorting by date.
            var tremorSessionSeriesList = new List<(DateTime entryDate, ChartSeries fftSeries, string assessmentTypeStr)>();
            foreach (var sessionData in sessionsByType[3]) {
                ChartSeries fftSeries = DeserializeTremorSessionJson(sessionData.decryptedJsonResult);
                if (fftSeries != null) { 
                    tremorSessionSeriesList.Add((sessionData.entryDate, fftSeries, Assessments.Tremor.ToString())); 
                }
            }
            if (tremorSessionSeriesList.Count > 0) {
                var sortedSessions = tremorSessionSeriesList.OrderBy(s => s.entryDate).ToList();
                _tremorReportContainer = new Main.AssessmentReport(
                    3, sortedSessions.Last().assessmentTypeStr,
                    sortedSessions.Select(s => s.entryDate.ToString("yyyy-MM-dd HH:mm:ss")).ToList(), 
                    sortedSessions.Select(s => s.fftSeries).ToList()
                );
            }
        }
        _assessmentDataProcessed = true;
    }

    /// <summary>
    /// Only stores the split records and raises the flag. All parsing happens later in the
    /// coroutine, after the wait.
    /// </summary>
    private void ResultHandlerListTherapySessions(string webResult) {
        _rawTherapySessionData = webResult.Split('\t');
        _therapyDataFetched = true;
    }

    /// <summary>
    /// Expects a JSON list of exactly four estimations and flattens them into 32 floats, eight per
    /// mode in property order. A null estimation contributes eight zeros. The MQI of mode m is at
    /// index m*8+7; for example, mode 2 gives index 23. Any other count or a deserialization error
    /// returns null.
    /// </summary>
    private List<float> DeserializeReachingSessionJson(string jsonData) {
        try {
            var reachingEstimations = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReachingEstimation>>(jsonData);
            if (reachingEstimations == null) {
                // Logged JSON is cut to at most 200 characters, so long payloads do not flood the
                // log.
                Debug.LogWarning($"DeserializeReachingSessionJson: Deserialization returned null. JSON: {jsonData.Substring(0, Mathf.Min(200, jsonData.Length))}");
                return null;
            }
            var flatSessionScores = new List<float>();
            if (reachingEstimations.Count == 4) { 
                foreach (var est in reachingEstimations) {
                    if (est != null) {
                        flatSessionScores.Add(est.performance); flatSessionScores.Add(est.optimality);
                        flatSessionScores.Add(est.velocity); flatSessionScores.Add(est.deviation);
                        flatSessionScores.Add(est.smoothness); flatSessionScores.Add(est.support);
                        flatSessionScores.Add(est.movementTime); flatSessionScores.Add(est.MQI); 
                    } else { 
                        for (int i = 0; i < 8; i++) flatSessionScores.Add(0f); 
                    }
                }
                if (flatSessionScores.Count == 32) return flatSessionScores; 
            } else { 
                Debug.LogWarning($"DeserializeReachingSessionJson: Expected 4 modes in ReachingEstimation list, but got {reachingEstimations.Count}."); 
            }
        } catch (Exception ex) { 
            Debug.LogError($"DeserializeReachingSessionJson: Error during processing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(200, jsonData.Length))}"); 
        }
        return null; 
    }
    
    /// <summary>
    /// Deserializes the whole JSON as a single chart series. It returns null unless both the series
    /// and its `data` list are present.
    /// </summary>
    private ChartSeries DeserializeTremorSessionJson(string jsonData) {
        try {
            var series = Newtonsoft.Json.JsonConvert.DeserializeObject<ChartSeries>(jsonData);
            if (series != null && series.data != null) {
                return series;
            }
            Debug.LogWarning($"DeserializeTremorSessionJson: JsonConvert.DeserializeObject<ChartUtil.Series> returned null or series.data is null. JSON: {jsonData.Substring(0, Mathf.Min(200, jsonData.Length))}");
        } catch (Exception ex) {
            Debug.LogError($"DeserializeTremorSessionJson: Error deserializing. Ex: {ex.Message}. JSON: {jsonData.Substring(0, Mathf.Min(200, jsonData.Length))}");
        }
        return null;
    }

    /// <summary>
    /// For each of the four modes, builds a line series of that mode's MQI across all stored
    /// sessions, with x = session index, and captures it into that mode's image field. A session
    /// that is null or shorter than the needed index contributes 0 there.
    /// </summary>
    private System.Collections.IEnumerator CaptureReachingMQIChartsCoroutine(Main.AssessmentReport reachingReportData, System.Action onAllComplete) {
        Chart chartToCapture = ChartCaptureManager.Instance.ezChartForCapture;
        if (chartToCapture == null) {
            Debug.LogError("CaptureReachingMQIChartsCoroutine: ezChartForCapture is null!"); onAllComplete?.Invoke(); yield break;
        }

        for (int bimeoModeUIChartIndex = 0; bimeoModeUIChartIndex < 4; bimeoModeUIChartIndex++) {
            List<ChartData> currentModeMQIDataPoints = new List<ChartData>();
            for (int historicalSessionIndex = 0; historicalSessionIndex < reachingReportData.scoresReaching.Count; historicalSessionIndex++) {
                float mqiScore = 0f;
                var sessionScores = reachingReportData.scoresReaching[historicalSessionIndex];
                // Offset 7 within each block of eight is MQI. For example, mode 3 reads index 31,
                // the last of the 32 values.
                int mqiIndex = bimeoModeUIChartIndex * 8 + 7; 
                if (sessionScores != null && mqiIndex < sessionScores.Count) mqiScore = sessionScores[mqiIndex];
                currentModeMQIDataPoints.Add(new ChartData { x = historicalSessionIndex, value = mqiScore, show = true });
            }

            // A mode whose MQI is 0 in every session is treated as having no data. Its image is
            // cleared and no capture is made.
            if (!currentModeMQIDataPoints.Any(p => p.value != 0f)) {
                if (bimeoModeUIChartIndex == 0) _capturedReachingGraph1Bytes = null;
                else if (bimeoModeUIChartIndex == 1) _capturedReachingGraph2Bytes = null;
                else if (bimeoModeUIChartIndex == 2) _capturedReachingGraph3Bytes = null;
                else if (bimeoModeUIChartIndex == 3) _capturedReachingGraph4Bytes = null;
                continue;
            }
            
            bool captureDone = false;
            ConfigureChartForReaching(chartToCapture, reachingReportData, bimeoModeUIChartIndex, currentModeMQIDataPoints);
            // The `for` variable is shared by all iterations, so the callback sees the correct
            // mode index only because the loop waits for `captureDone` before it advances.
            yield return StartCoroutine(ChartCaptureManager.Instance.CaptureChartForPdf(chartToCapture, bytes => {
                if (bytes != null) {
                    if (bimeoModeUIChartIndex == 0) _capturedReachingGraph1Bytes = bytes;
                    else if (bimeoModeUIChartIndex == 1) _capturedReachingGraph2Bytes = bytes;
                    else if (bimeoModeUIChartIndex == 2) _capturedReachingGraph3Bytes = bytes;
                    else if (bimeoModeUIChartIndex == 3) _capturedReachingGraph4Bytes = bytes;
                } else { 
                    Debug.LogWarning($"Capture for Reaching Chart (mode {bimeoModeUIChartIndex}) failed, null bytes."); 
                }
                captureDone = true;
            }));
            yield return new WaitUntil(() => captureDone);
        }
        onAllComplete?.Invoke();
    }

    /// <summary>
    /// Makes the shared chart a single-series line chart named after the localized mode with `"
    /// MQI"` appended. The colour index equals the mode index.
    /// </summary>
    private void ConfigureChartForReaching(Chart chart, Main.AssessmentReport reportData, int bimeoModeUIChartIndex, List<ChartData> seriesDataPoints) {
        ChartUtil.ChartData chartDataComp = chart.GetComponent<ChartUtil.ChartData>(); 
        if (chartDataComp == null) { 
            Debug.LogError("ConfigureChartForReaching: ChartData component missing."); 
            return; 
        }

        chartDataComp.series.Clear(); 
        chartDataComp.categories.Clear();
        chart.chartType = ChartType.LineChart;
        
        List<string> bimeoModeLanguageKeys = new List<string> { 
            "Bimeo_Mode_Bimanual_Pad", 
            "Bimeo_Mode_Unimanual_Pad", 
            "Bimeo_Mode_Bimanual_Vertical", 
            "Bimeo_Mode_Unimanual_Vertical" 
        };
        string modeDisplayName = GetLocalizedString("BimeoLanguagesTable", bimeoModeLanguageKeys[bimeoModeUIChartIndex]);
        
        ChartSeries series = new ChartSeries { 
            name = $"{modeDisplayName} MQI", 
            show = true, 
            colorIndex = bimeoModeUIChartIndex, 
            data = seriesDataPoints 
        };
        chartDataComp.series.Add(series);

        // Each label is the entry date as `MM-dd`. Entry dates were stored in a `yyyy-MM-dd
        // HH:mm:ss` form; any that fail to parse get a session label instead, such as `"S3"` for
        // the third session.
        for (int i = 0; i < reportData.entryDate.Count && i < seriesDataPoints.Count; i++) {
            try { 
                chartDataComp.categories.Add(DateTime.Parse(reportData.entryDate[i]).ToString("MM-dd")); 
            } catch { 
                chartDataComp.categories.Add($"S{i+1}"); 
            }
        }
        // If no entry dates exist at all, every point gets a session label so the axis still has
        // one category per point.
        if (chartDataComp.categories.Count == 0 && seriesDataPoints.Count > 0) { 
            for(int i=0; i<seriesDataPoints.Count; i++) 
                chartDataComp.categories.Add($"S{i+1}"); 
        }
        chart.UpdateChart(); 
    }

    /// <summary>
    /// Draws one tremor session's FFT series and stores the image in `_capturedTremorGraphBytes`.
    /// An out-of-range index or missing list ends the coroutine early with `onComplete` still
    /// invoked.
    /// </summary>
    private System.Collections.IEnumerator CaptureTremorChartCoroutine(Main.AssessmentReport tremorReportData, int tremorSeriesIndexInList, System.Action onComplete) {
        Chart chartToCapture = ChartCaptureManager.Instance.ezChartForCapture;
        if (chartToCapture == null) { 
            Debug.LogError("CaptureTremorChartCoroutine: ezChartForCapture is null!"); 
            onComplete?.Invoke(); yield break; 
        }
        if (tremorReportData.scoresTremor == null || tremorSeriesIndexInList < 0 || tremorSeriesIndexInList >= tremorReportData.scoresTremor.Count) {
            Debug.LogWarning("CaptureTremorChartCoroutine: Tremor data invalid for capture."); onComplete?.Invoke(); yield break;
        }
        
        ConfigureChartForTremor(chartToCapture, tremorReportData, tremorSeriesIndexInList);
        
        bool captureDone = false;
        yield return StartCoroutine(ChartCaptureManager.Instance.CaptureChartForPdf(chartToCapture, bytes => {
                _capturedTremorGraphBytes = bytes;
                captureDone = true;
            }));
        yield return new WaitUntil(() => captureDone);
        onComplete?.Invoke();
    }
    /// <summary>
    /// The stored series object is added to the chart directly. Each point's x value, rounded to a
    /// whole number, becomes its label; for example, x = 4.6 is shown as "5Hz".
    /// </summary>
    private void ConfigureChartForTremor(Chart chart, Main.AssessmentReport reportData, int tremorSeriesIndexInList) {
        ChartUtil.ChartData chartDataComp = chart.GetComponent<ChartUtil.ChartData>();
        
        if (chartDataComp == null) {
            Debug.LogError("ConfigureChartForTremor: ChartData component missing for Tremor chart."); 
            return;
        }

        chartDataComp.series.Clear(); 
        chartDataComp.categories.Clear();
        chart.chartType = ChartType.LineChart; 

        ChartSeries fftSeries = reportData.scoresTremor[tremorSeriesIndexInList];
        if (fftSeries == null || fftSeries.data == null) { 
            Debug.LogError("ConfigureChartForTremor: FFT Series data is null for Tremor chart."); 
            return; 
        }

        chartDataComp.series.Add(fftSeries);
        foreach (ChartData fftPoint in fftSeries.data) {
            chartDataComp.categories.Add(fftPoint.x.ToString("F0") + "Hz");
        }
        chart.UpdateChart();
    }

    /// <summary>
    /// Returns null when the file is missing or reading it throws. Either case is logged, and the
    /// exception is not passed on to the caller.
    /// </summary>
    private byte[] LoadLogo(string path, string logoName) {
        byte[] logoBytes = null;
        try {
            if (File.Exists(path)) { logoBytes = File.ReadAllBytes(path); } 
            else { Debug.LogWarning($"{logoName} logo not found: {path}"); }
        } catch (Exception e) { Debug.LogError($"Error loading {logoName} logo: {e.Message}"); }
        return logoBytes;
    }

    /// <summary>
    /// Fills the three training info strings: last session date, most played scenario and total
    /// playtime.
    /// </summary>
    private void ProcessTherapySessionData(string[] webResult) {
        if (webResult == null || webResult.Length == 0 || (webResult.Length == 1 && string.IsNullOrEmpty(webResult[0]))) {
            _parsedTotalPlaytime = "0 h 0 min";
            _parsedLastSession = "N/A";
            _parsedMostPlayed = "N/A";
            return;
        }

        // A response ending in a tab splits into a trailing empty string. For example, `"a\tb\t"`
        // gives `["a","b",""]`, which is trimmed to two entries here.
        if (webResult.Length > 0 && string.IsNullOrEmpty(webResult[webResult.Length - 1])) {
            Array.Resize(ref webResult, webResult.Length - 1);
            if (webResult.Length == 0) {
                _parsedTotalPlaytime = "0 h 0 min";
                _parsedLastSession = "N/A";
                _parsedMostPlayed = "N/A";
                return;
            }
        }

        // The last record is taken as the most recent session, so this result depends on the order
        // in which records arrive. Field 1 is its date.
        if (webResult.Length > 0 && !string.IsNullOrEmpty(webResult[webResult.Length - 1])) {
            string[] lastSessionFields = webResult[webResult.Length - 1].Split('|');
            _parsedLastSession = lastSessionFields.Length > 1 ? DateParser(lastSessionFields[1]) : "N/A";
        } else {
            _parsedLastSession = "N/A";
        }

        // An id of 0 doubles as the "none found" value from `MostPlayedScenario`, so it maps to
        // the unknown-scenario text.
        int mostPlayedId = MostPlayedScenario(webResult);
        if (mostPlayedId != 0) {
            // The key is built from the enum member name. An id without a named member turns into
            // its number, which then has no matching key.
            string scenarioKey = "Scenario_" + ((TherapyScenarios)mostPlayedId).ToString();
            _parsedMostPlayed = GetLocalizedString("BimeoLanguagesTable", scenarioKey);
        } else {
            _parsedMostPlayed = GetLocalizedString("BimeoLanguagesTable", "Scenario_Unknown");
        }

        _parsedTotalPlaytime = TotalPlayTime(webResult);
    }

    /// <summary>
    /// Gathers patient fields from `LocationPointer.currentPatient`, localizes labels and values,
    /// and combines them with the captured images into the model. It then renders the PDF and
    /// writes it to disk. Rendering errors and empty output stop here without writing a file.
    /// </summary>
    private void PopulateModelAndGeneratePdf(byte[] bimeoLogo, byte[] ellevikLogo) {
        string patientName = "N/A", birthDate = "N/A", injuryType = "N/A", armType = "N/A";

        if (LocationPointer.currentPatient != null) {
            patientName = LocationPointer.currentPatient.nameSurname ?? "N/A";
            
            birthDate = DateParser(LocationPointer.currentPatient.dateOfBirth) ?? "N/A";

            if (!string.IsNullOrEmpty(LocationPointer.currentPatient.injury)) {
                string rawInjury = LocationPointer.currentPatient.injury;
                string cleanedInjuryForLookup = rawInjury;
                // When the injury text contains parentheses, only the inner text is used for the
                // lookup. For example, `"Traumatic (TBI)"` becomes key `"Injury_TBI"`. `"Other"`
                // in any case maps to `"Option_Other"`.
                int parenStart = rawInjury.IndexOf('(');
                int parenEnd = rawInjury.IndexOf(')');
                if (parenStart != -1 && parenEnd > parenStart) {
                    cleanedInjuryForLookup = rawInjury.Substring(parenStart + 1, parenEnd - parenStart - 1);
                }

                string injuryKeyForLookup = 
                    cleanedInjuryForLookup.Equals("Other", StringComparison.OrdinalIgnoreCase)
                    ? "Option_Other" 
                    : "Injury_" + cleanedInjuryForLookup;

                injuryType = GetLocalizedString("BimeoLanguagesTable", injuryKeyForLookup); 
            }

            if (!string.IsNullOrEmpty(LocationPointer.currentPatient.arm)) {
                string rawArm = LocationPointer.currentPatient.arm; 
                string armLocalizationKey = "Arm_" + rawArm;
                armType = GetLocalizedString("BimeoLanguagesTable", armLocalizationKey);
            }

        }

        string institutionName;
        // The institution comes from `DBManager` only when online. Offline mode always shows
        // "N/A".
        if (!DBManager.IsOfflineModeActive) {
            institutionName = DBManager.institution ?? "Institution Not Set";
        } else {
            institutionName = "N/A";
        }

        var model = new PatientReportModel {
            // Section Titles
            MainTitle               = GetLocalizedString("BimeoLanguagesTable", "Report_Title_Bimeo"),
            PatientInfoTitle        = GetLocalizedString("BimeoLanguagesTable", "Report_Section_PatientInfo"),
            TrainingInfoTitle       = GetLocalizedString("BimeoLanguagesTable", "Report_Section_TrainingInfo"),
            OverviewTitle           = GetLocalizedString("BimeoLanguagesTable", "Report_Section_Overview"),
            ReachingAssessmentTitle = GetLocalizedString("BimeoLanguagesTable", "Report_Section_Reaching"),
            TremorAssessmentTitle   = GetLocalizedString("BimeoLanguagesTable", "Report_Section_Tremor"),

            // Institution Info 
            InstitutionName         = institutionName,
            InstitutionAddress      = "Address",
            InstitutionEmail        = "Email",

            // --- Patient Info ---
            PatientName             = patientName,
            BirthDate               = birthDate,
            InjuryType              = injuryType,
            AffectedArm             = armType,
            NameLabel               = GetLocalizedString("BimeoLanguagesTable", "Label_Name"),
            BirthDateLabel          = GetLocalizedString("BimeoLanguagesTable", "Label_BirthDate"),
            InjuryTypeLabel         = GetLocalizedString("BimeoLanguagesTable", "Label_Injury"),
            AffectedArmLabel        = GetLocalizedString("BimeoLanguagesTable", "Label_Affected_Arm"),

            // --- Training & Report Info ---
            TrainingAndReportInfo = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(GetLocalizedString("BimeoLanguagesTable", "Label_ReportDate"), DateTime.Now.ToString("dd.MM.yyyy")),
                new KeyValuePair<string, string>(GetLocalizedString("BimeoLanguagesTable", "Title_Total_Playtime"), _parsedTotalPlaytime),
                new KeyValuePair<string, string>(GetLocalizedString("BimeoLanguagesTable", "Title_Last_Session"), _parsedLastSession),
                new KeyValuePair<string, string>(GetLocalizedString("BimeoLanguagesTable", "Title_Most_Played"), _parsedMostPlayed)
            },

            // --- Graph Images ---
            GraphImageBytes          = _capturedOverviewGraphBytes,
            ReachingGraphImage1      = _capturedReachingGraph1Bytes,
            ReachingGraph1Description = $"{GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Bimanual_Pad")} MQI",
            ReachingGraphImage2      = _capturedReachingGraph2Bytes,
            ReachingGraph2Description = $"{GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Unimanual_Pad")} MQI",
            ReachingGraphImage3      = _capturedReachingGraph3Bytes,
            ReachingGraph3Description = $"{GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Bimanual_Vertical")} MQI",
            ReachingGraphImage4      = _capturedReachingGraph4Bytes,
            ReachingGraph4Description = $"{GetLocalizedString("BimeoLanguagesTable", "Bimeo_Mode_Unimanual_Vertical")} MQI",
            TremorGraphImage         = _capturedTremorGraphBytes,

            // --- Logos ---
            FooterBimeoLogoBytes      = bimeoLogo,
            FooterEllevikLogoBytes  = ellevikLogo
        };
        
        var pdfReport = new PDF_Report(model);
        byte[] pdfBytes = null;

        try { pdfBytes = pdfReport.GeneratePdf(); } 
        catch (Exception e) { 
            Debug.LogError($"PopulateModelAndGeneratePdf: Error generating PDF bytes: {e}"); return; 
        }
        
        if (pdfBytes == null || pdfBytes.Length == 0) { 
            Debug.LogError("PopulateModelAndGeneratePdf: PDF generation returned null/empty bytes."); return; 
        }
        
        // The desktop is preferred. If that path is empty or cannot be read, the file goes to
        // `Application.persistentDataPath`.
        string saveDirectory = Application.persistentDataPath;
        try {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (!string.IsNullOrEmpty(desktopPath)) { saveDirectory = desktopPath; } 
            else { Debug.LogWarning("PopulateModelAndGeneratePdf: Desktop path empty, using persistentDataPath."); }
        } catch (Exception e) { Debug.LogError($"PopulateModelAndGeneratePdf: Could not get Desktop path: {e.Message}. Using persistentDataPath."); }

        // Every invalid file-name character is replaced by an underscore, so `"A/B"` becomes
        // `"A_B"`. `File.WriteAllBytes` overwrites an existing file, so a later report for the
        // same name replaces the earlier one.
        string safePatientName = string.Join("_", (patientName ?? "UnknownPatient").Split(System.IO.Path.GetInvalidFileNameChars()));
        string fileName = $"BimeoReport_{safePatientName}.pdf";
        string filePath = System.IO.Path.Combine(saveDirectory, fileName);
        try {
            File.WriteAllBytes(filePath, pdfBytes);
        } catch (Exception e) {
            Debug.LogError($"PopulateModelAndGeneratePdf: Error saving PDF to {filePath}: {e}");
        }
    }

    /// <summary>
    /// Formats a date as a two-digit day, the localized month name and the year, for example `"05
    /// &lt;Month_Mar text&gt; &lt;year&gt;"`. Blank input gives "N/A" and unparseable input gives
    /// "Invalid Date".
    /// </summary>
    private string DateParser(string dateString) {
        if (string.IsNullOrWhiteSpace(dateString)) return "N/A";
        if (DateTime.TryParse(dateString, out DateTime dateValue)) {
            string monthKey = dateValue.Month switch {
                1 => "Month_Jan", 2 => "Month_Feb", 3 => "Month_Mar", 4 => "Month_Apr",
                5 => "Month_May", 6 => "Month_Jun", 7 => "Month_Jul", 8 => "Month_Aug",
                9 => "Month_Sep", 10 => "Month_Oct", 11 => "Month_Nov", 12 => "Month_Dec",
                _ => dateValue.Month.ToString() 
            };
            string monthName = (monthKey == dateValue.Month.ToString()) ? monthKey : GetLocalizedString("BimeoLanguagesTable", monthKey);

            return $"{dateValue.Day:00} {monthName} {dateValue.Year}";
        }
        return "Invalid Date";
    }

    /// <summary>
    /// Counts records per scenario id in field 0 and returns the id with the highest count, or 0
    /// when nothing parses. On a tie, the result depends on the dictionary's enumeration order.
    /// </summary>
    private int MostPlayedScenario(string[] webResult) {
        if (webResult == null || webResult.Length == 0) return 0; 
        var scenarioCounts = new Dictionary<int, int>();
        foreach (string entry in webResult) {
            if (string.IsNullOrWhiteSpace(entry)) continue;
            var sessionData = entry.Split('|');
            if (sessionData.Length > 0 && int.TryParse(sessionData[0], out int scenarioID)) {
                if (scenarioCounts.ContainsKey(scenarioID)) scenarioCounts[scenarioID]++;
                else scenarioCounts[scenarioID] = 1;
            }
        }
        if (scenarioCounts.Count == 0) return 0; 
        return scenarioCounts.OrderByDescending(kv => kv.Value).First().Key;
    }

    /// <summary>
    /// Adds up field 3 (seconds) over all records. From one hour upward it prints whole hours plus
    /// the remaining minutes; below that, minutes only, with seconds dropped. For example, 5400 s
    /// gives "1 h 30 min", 119 s gives "1 min", and 90000 s gives "25 h 0 min" rather than days,
    /// with h and min standing for the localized words.
    /// </summary>
    private string TotalPlayTime(string[] webResult) {
        var locDb = LocalizationSettings.StringDatabase;

        string hourString   = locDb.GetLocalizedString("BimeoLanguagesTable", "Hour_String",   LocalizationSettings.SelectedLocale, FallbackBehavior.UseProjectSettings);
        string minuteString = locDb.GetLocalizedString("BimeoLanguagesTable", "Minute_String", LocalizationSettings.SelectedLocale, FallbackBehavior.UseProjectSettings);

        if (webResult == null || webResult.Length == 0) return $"0 {hourString} 0 {minuteString}";

        int totalSeconds = 0;
        foreach (string entry in webResult) {
            if (string.IsNullOrWhiteSpace(entry)) continue;
            var sessionData = entry.Split('|');
            if (sessionData.Length > 3 && int.TryParse(sessionData[3], out int duration)) {
                totalSeconds += duration;
            }
        }
        TimeSpan timeSpan = TimeSpan.FromSeconds(totalSeconds);
        if (timeSpan.TotalHours >= 1) {
            return $"{(int)timeSpan.TotalHours} {hourString} {timeSpan.Minutes} {minuteString}";
        }
        return $"{timeSpan.Minutes} {minuteString}";
    }
}
