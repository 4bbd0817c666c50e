/*
 * Drives the running app through its Report panel and checks what the report list, report view and
 * PDF export show for stored sessions. Each test starts the server and boots the app. It then
 * stores sessions, either through the app's own upload call or as a raw form post, and opens a
 * patient's reports through OpenReports. Finally it reads back grid labels, dropdown options,
 * chart data and per-page PDF image counts. UseHome changes the process-wide HOME variable, so
 * Dispose restores the value captured when the test object was made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Assessmnets.Reaching;
using ChartUtil;
using Control;
using Host;
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Reports list, report view, PDF export and the rules under them.</summary>
    public class ReportTests : EngineTest
    {
        /// <summary>
        /// Every lookup is built from Panel, so it names the full hierarchy path; Buttons names the
        /// first report button in the grid, and the tests append [1] to reach the next one.
        /// </summary>
        private const string Panel = "Canvas/Report/";
        private const string View = Panel + "CurrentReport/";
        private const string Layout = Panel + "ReportsLayout";
        private const string Buttons = Layout + "/ReportColumn(Clone)/ReportButton(Clone)";

        /// <summary>
        /// Read once when the test object is constructed, before any UseHome call, so Dispose can
        /// restore the value the process started with.
        /// </summary>
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");

        public override void Dispose()
        {
            // Restored before base cleanup because HOME is process-wide, and a test folder left in
            // it would redirect exports in later tests.
            Environment.SetEnvironmentVariable("HOME", _home);
            base.Dispose();
        }

        [Fact]
        public void ReportsListOrdersScenariosByPlayCountAndKeepsTheMode()
        {
            // The list is ordered by how often each scenario was played, not by last entry, so the
            // last-entry labels checked below are not in date order.
            StartServer();
            Boot();
            // Sessions uploaded for patient id 2 are the ones the patient at list index 1 shows in
            // assessment mode.
            Upload("2", "1", "2025-01-11 10:00:00", Reaching(E(1), E(2), E(3), E(4)));
            Upload("2", "3", "2025-02-03 10:00:00", Tremor(1));
            OpenReports(1);
            Assert.Equal(new[] { "Snowball", "Whack-a-Mole", "Fruit Picker" }, GridLabels(Layout, "Name"));
            Assert.Equal(new[] { "24 Jan 2025", "14 Feb 2025", "07 Feb 2025" }, GridLabels(Layout, "LastEntry"));

            // Selecting mode 1 refetches the list, and WaitFor polls until the two assessment rows
            // have replaced the three therapy rows.
            Do("select " + Panel + "Mode 1");
            Assert.True(WaitFor(() => GridLabels(Layout, "Name").Count == 2));
            Assert.Equal(new[] { "Reaching", "Tremor" }, GridLabels(Layout, "Name"));
            Assert.Equal(new[] { "11 Jan 2025", "03 Feb 2025" }, GridLabels(Layout, "LastEntry"));

            // Switched back before the assessment reply is handled: that reply lands first, the therapy list still shows whole.
            Do("select " + Panel + "Mode 0");
            Do("select " + Panel + "Mode 1");
            Do("select " + Panel + "Mode 0");
            // The pause and the Loading wait let the replies to all three quick switches arrive
            // before the list is read.
            System.Threading.Thread.Sleep(500);
            Assert.True(WaitFor(() => EngineHost.Find(Panel + "Loading")?.activeSelf == false));
            Run(0.1f);
            Assert.Equal(new[] { "Snowball", "Whack-a-Mole", "Fruit Picker" }, GridLabels(Layout, "Name"));
            Do("select " + Panel + "Mode 1");
            Assert.True(WaitFor(() => GridLabels(Layout, "Name").Count == 2));

            // Leaving and reopening the panel keeps dropdown value 1 and shows the assessment list
            // without selecting the mode again.
            Do("click " + Panel + "Back");
            Run(1f);
            Do("click Canvas/Main/Navigation/Reports");
            Assert.True(WaitFor(() => EngineHost.Find(Panel + "Loading")?.activeSelf == false));
            Assert.Equal(1, EngineHost.Find(Panel + "Mode").GetComponent<TMP_Dropdown>().value);
            Assert.Equal(new[] { "Reaching", "Tremor" }, GridLabels(Layout, "Name"));
        }

        [Fact]
        public void ReportsListSkipsUnreadableResultsAndIsEmptyWithoutSessions()
        {
            StartServer();
            Boot();
            Upload("1", "3", "2025-01-12 11:00:00", Tremor(2));
            // Both raw posts store text that is not a result, for assessments 3 and 1 on patient
            // 1, and both are dated after the Tremor upload.
            PostRaw("3", "2025-03-01 11:00:00", "not-a-result");
            PostRaw("1", "2025-03-02 11:00:00", "not-a-result");
            OpenReports(0);
            Do("select " + Panel + "Mode 1");
            Assert.True(WaitFor(() => GridLabels(Layout, "Name").Count == 1));
            // Only Tremor is listed, and its last entry stays at the upload's date, so the
            // unreadable rows count neither as a scenario nor as a newer entry.
            Assert.Equal(new[] { "Tremor" }, GridLabels(Layout, "Name"));
            Assert.Equal(new[] { "12 Jan 2025" }, GridLabels(Layout, "LastEntry"));

            Do("click " + Panel + "Back");
            Do("click Canvas/Main/Navigation/ChangePatient");
            // The patient at index 4 has no sessions: the list stays empty in the mode the panel
            // reopens with and again after switching to mode 0.
            OpenReports(4);
            Assert.Empty(GridLabels(Layout, "Name"));
            Do("select " + Panel + "Mode 0");
            Assert.True(WaitFor(() => EngineHost.Find(Panel + "Loading")?.activeSelf == false));
            Assert.Empty(GridLabels(Layout, "Name"));
        }

        [Fact]
        public void ReportViewChartsPlayedModesReachingParametersAndTremorDates()
        {
            StartServer();
            Boot();
            Upload("1", "1", "2025-01-10 10:00:00", Reaching(E(1), E(2), E(3), E(4)));
            Upload("1", "1", "2025-02-10 10:00:00", Reaching(E(5), E(6), E(7), null));
            Upload("1", "3", "2025-01-12 11:00:00", Tremor(2));
            Upload("1", "3", "2025-02-12 11:00:00", Tremor(1));
            OpenReports(0);

            // The second therapy report lists two modes and three difficulties, fewer than the
            // first report's four difficulties.
            Do("click " + Buttons + "[1]");
            Assert.Equal(new[] { "Unimanual pad", "Unimanual vertical" }, Options(View + "ModeDropdown"));
            Assert.Equal(new[] { "All", "Easy", "Hard" }, Options(View + "DifficultyDropdown"));
            Run(0.1f);
            var chart = EngineHost.Find(View + "ChartView/Chart");
            // No therapy sessions are uploaded here, so these month-day categories come from data
            // the started server already holds.
            Assert.Equal(new[] { "01-08", "02-12" }, chart.GetComponent<ChartData>().categories);
            Assert.Equal(ChartType.Bar, chart.GetComponent<Chart>().chartType);
            Assert.False(chart.transform.GetChild(0).Find("DataRect").gameObject.activeSelf);
            // A normalized position of 1 means the chart's horizontal scroll starts at its right
            // end.
            Assert.Equal(1f, EngineHost.Find(View + "ChartView").GetComponent<ScrollRect>().horizontalNormalizedPosition);

            Do("select " + Panel + "Mode 1");
            Assert.True(WaitFor(() => GridLabels(Layout, "Name").Count == 2));
            Do("click " + Buttons);
            var graphs = EngineHost.Find(View + "Graphs").transform;
            // There is one graph per entry of the uploaded Reaching arrays, four here.
            Assert.Equal(4, graphs.childCount);
            Assert.True(graphs.GetChild(3).gameObject.activeInHierarchy);
            // Child i holds mode i's MQI across both sessions: E(1) gives 1 + 0.7 = 1.7 and E(5)
            // gives 5.7. The second session's null fourth mode reads as 0, so child 3 gives 4.7
            // then 0.
            Assert.Equal(new[] { 1.7f, 5.7f, 2.7f, 6.7f, 3.7f, 7.7f, 4.7f, 0f }, Enumerable.Range(0, 4).SelectMany(i => Values(graphs.GetChild(i).gameObject)));
            Assert.Equal(new[] { "01-10", "02-10" }, graphs.GetChild(0).GetComponent<ChartData>().categories);
            Do("select " + View + "ReachingModeDropdown 3");
            // After parameter index 3 is chosen, graph 0 shows the field that E sets to b + 0.2,
            // giving 1.2 and 5.2.
            Assert.Equal(new[] { 1.2f, 5.2f }, Values(graphs.GetChild(0).gameObject));

            Do("click " + Buttons + "[1]");
            // The tremor report hides the reaching selector and lists one date per tremor upload.
            Assert.False(EngineHost.Find(View + "ReachingModeDropdown").activeSelf);
            Assert.Equal(new[] { "12 Jan 2025", "12 Feb 2025" }, Options(View + "TremorDateDropdown"));
            Do("select " + View + "TremorDateDropdown 1");
            var tremor = EngineHost.Find(View + "Graphs/TremorChart(Clone)");
            Assert.Equal(ChartType.Scatter, tremor.GetComponent<Chart>().chartType);
            // Date index 1 picks the Tremor(1) upload, whose values are 1 / f for f = 1, 2, 3,
            // rounded by Values to 1, 0.5 and 0.333.
            Assert.Equal(new[] { 1f, 0.5f, 0.333f }, Values(tremor).Take(3));

            // Back to a therapy report: its chart and selectors show again, the assessment charts hide.
            Do("select " + Panel + "Mode 0");
            Assert.True(WaitFor(() => GridLabels(Layout, "Name").Count == 3));
            Do("click " + Buttons);
            Assert.True(chart.activeInHierarchy && EngineHost.Find(View + "DifficultyDropdown").activeSelf);
            Assert.False(graphs.gameObject.activeSelf);
        }

        [Fact]
        public void DifficultyFilterKeepsScoresOnTheirDates()
        {
            StartServer();
            Boot();
            OpenReports(0);
            Do("click " + Buttons);
            // With nothing uploaded, the report shows the server's existing scores as three dates
            // and three series. Each series shows its point only on its own date, written here as
            // _ where the point is hidden.
            Assert.Equal(new[] { "All", "Easy", "Medium", "Hard" }, Options(View + "DifficultyDropdown"));
            var data = EngineHost.Find(View + "ChartView/Chart").GetComponent<ChartData>();
            Assert.Equal(new[] { "01-08", "01-15", "02-05" }, data.categories);
            Assert.Equal(new[] { "42 _ _", "_ 55 _", "_ _ 66" },
                data.series.Select(s => string.Join(" ", s.data.Select(d => d.show ? d.value.ToString() : "_"))));

            // Difficulty 2 keeps only the date and series of the 55 score; that series still
            // carries colorIndex 1 although it is now the only one.
            Do("select " + View + "DifficultyDropdown 2");
            Assert.Equal(new[] { "01-15" }, data.categories);
            Assert.Equal((1, 55f), (data.series.Single().colorIndex, data.series[0].data.Single().value));
            Do("select " + View + "DifficultyDropdown 3");
            Assert.Equal(new[] { "02-05" }, data.categories);
            Assert.Equal(66f, data.series.Single().data.Single().value);
        }

        [Fact]
        public void ExportWritesFourPagesWithTrainingInfoAndTheChartsThatHaveData()
        {
            StartServer();
            Boot();
            // Mode 1 has every parameter but MQI, mode 3 only MQI: the PDF charts a mode by its MQI slot.
            var noMqi = new ReachingEstimation { performance = 5, optimality = 5, velocity = 5, deviation = 5, smoothness = 5, support = 5, movementTime = 5 };
            Upload("1", "1", "2025-01-10 10:00:00", Reaching(E(1), noMqi, null, new ReachingEstimation { MQI = 4 }));
            Upload("1", "3", "2025-01-12 11:00:00", Tremor(2));
            UseHome();
            // Creating Desktop under the test folder gives the export a desktop to write to; the
            // placeholder test creates none and finds its file in the test folder itself.
            string desktop = Directory.CreateDirectory(Path.Combine(DataPath, "Desktop")).FullName;
            OpenReports(0);

            Do("click " + Panel + "ExportPdf");
            string file = Path.Combine(desktop, "BimeoReport_Ivan Petrov.pdf");
            Assert.True(WaitFor(() => File.Exists(file)));
            // ImagesPerPage counts each page's XObject resources, so each of the four pages
            // carries exactly one image here.
            Assert.Equal(new[] { 1, 1, 1, 1 }, ImagesPerPage(file));
            var generator = EngineHost.Find(Panel + "ReportGenerator").GetComponent<ReportGenerator>();
            // The parsed fields are read by reflection; the last session value matches neither
            // upload, so these values cover the patient's sessions already on the server too.
            Assert.Equal(new[] { "1 h 32 min", "12 Feb 2025", "Fruit Picker" },
                new[] { "_parsedTotalPlaytime", "_parsedLastSession", "_parsedMostPlayed" }.Select(f => EngineHost.GetField<string>(generator, f)));
        }

        [Fact]
        public void ExportWithoutSessionsOrPatientWritesPlaceholders()
        {
            StartServer();
            Boot();
            UseHome();
            // The patient at index 4 has no sessions, so no page gets an image and the playtime
            // reads 0 h 0 min.
            OpenReports(4);
            Do("click " + Panel + "ExportPdf");
            string file = Path.Combine(DataPath, "BimeoReport_Luka Zupan.pdf");
            Assert.True(WaitFor(() => File.Exists(file)));
            Assert.Equal(new[] { 0, 0, 0, 0 }, ImagesPerPage(file));
            var generator = EngineHost.Find(Panel + "ReportGenerator").GetComponent<ReportGenerator>();
            Assert.Equal("0 h 0 min", EngineHost.GetField<string>(generator, "_parsedTotalPlaytime"));

            // With no current patient, the file name falls back to N_A and the parsed fields to
            // N/A, read again from the same generator object.
            LocationPointer.currentPatient = null;
            Do("click " + Panel + "ExportPdf");
            Assert.Equal(new[] { 0, 0, 0, 0 }, ImagesPerPage(Path.Combine(DataPath, "BimeoReport_N_A.pdf")));
            Assert.Equal("N/A", EngineHost.GetField<string>(generator, "_parsedTotalPlaytime"));
        }

        /// <summary>Logs in, opens the patient at that index of the list (columns of three) and its Report panel.</summary>
        private static void OpenReports(int patient)
        {
            // Logs in only when the Patients screen is absent, so a second call within one test
            // reuses the open session.
            if (EngineHost.Find("Canvas/Patients") == null)
            {
                LogIn();
            }
            SelectPatient(patient);
            // Gives the patient selection a second of frames before the Reports button is clicked.
            Run(1f);
            Do("click Canvas/Main/Navigation/Reports");
            // The ?. makes a missing Loading object compare as null rather than false, so the wait
            // only ends once the object exists and is inactive.
            Assert.True(WaitFor(() => EngineHost.Find(Panel + "Loading")?.activeSelf == false));
        }

        /// <summary>Stores a result as the assessments do, through the app's ConnectionTimeoutHandler.</summary>
        private static void Upload(string patient, string assessment, string date, string json)
        {
            string answer = null;
            // The callback stores the reply, and WaitFor blocks until it arrives, so the row
            // exists on the server before the next step.
            LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(patient, "1", assessment, date, json, null, a => answer = a, null);
            Assert.True(WaitFor(() => answer != null));
        }

        private static void PostRaw(string assessment, string date, string result)
        {
            // Posts straight to the server endpoint, bypassing the app, so the stored result text
            // can be anything; patient_id and clinician_id are fixed at 1.
            using var http = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["patient_id"] = "1", ["clinician_id"] = "1",
                ["assessment_id"] = assessment, ["date_time"] = date, ["result"] = result });
            // The test fails unless the reply body is exactly 0.
            Assert.Equal("0", http.PostAsync(Scenes.ServerUrl + "create_assessment_session.php", form).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Each field gets its own tenth offset from b, from +0 for performance to +0.7 for MQI, so
        /// a charted value shows which field and which b it came from; E(2), for example, gives MQI
        /// 2.7.
        /// </summary>
        private static ReachingEstimation E(float b) => new ReachingEstimation
        {
            performance = b, optimality = b + 0.1f, velocity = b + 0.2f, deviation = b + 0.3f,
            smoothness = b + 0.4f, support = b + 0.5f, movementTime = b + 0.6f, MQI = b + 0.7f
        };

        /// <summary>
        /// The JSON holds one entry per reaching mode in argument order, and a null argument stays
        /// a null entry in the array.
        /// </summary>
        private static string Reaching(params ReachingEstimation[] modes) => JsonConvert.SerializeObject(modes.ToList());

        /// <summary>An FFT series as TremorMain saves it: amplitude a / f at 1..8 Hz.</summary>
        private static string Tremor(float a) => JsonConvert.SerializeObject(new Series
        {
            name = "FFT", colorIndex = -1, data = Enumerable.Range(1, 8).Select(f => new Data { x = f, value = a / f }).ToList()
        });

        /// <summary>Points HOME, and so the desktop folder, at the test folder.</summary>
        private void UseHome() => Environment.SetEnvironmentVariable("HOME", DataPath);

        private static IEnumerable<string> Options(string path) =>
            EngineHost.Find(path).GetComponent<TMP_Dropdown>().options.Select(o => o.text);

        /// <summary>
        /// Reads the first series only and rounds to three places, so a value such as 1/3 compares
        /// as 0.333.
        /// </summary>
        private static IEnumerable<float> Values(GameObject chart) =>
            chart.GetComponent<ChartData>().series[0].data.Select(d => MathF.Round(d.value, 3));

        private static int[] ImagesPerPage(string file)
        {
            // A page whose resources have no /XObject dictionary counts as 0.
            using var pdf = PdfReader.Open(file, PdfDocumentOpenMode.Import);
            return pdf.Pages.Cast<PdfSharp.Pdf.PdfPage>()
                .Select(p => p.Resources.Elements.GetDictionary("/XObject")?.Elements.Count ?? 0).ToArray();
        }
    }
}
