/*
 * Builds the report screen in four parts. A ReportsList gets a mode dropdown, a layout object, a
 * loading text and two prefabs. A CurrentReport view gets dropdowns whose changes call its
 * methods, plus its charts. An export area has a button that runs
 * ReportGenerator.GenerateAndSaveReport and a ChartCaptureManager with its own chart. A back
 * button is added last. Charts come from ChartObject, which makes a child object, or a prefab when
 * the parent is null.
 */
using ChartUtil;
using LeanGUI;
using Main;
using Main.Reporting;
using UnityEngine;
using UnityEngine.UI;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>Report panel: reports list (ReportsList), report view (CurrentReport) and PDF export (ReportGenerator, ChartCaptureManager).</summary>
    public static class ReportPanel
    {
        public static GameObject Build(GameObject canvas)
        {
            var panel = Panel("Report");
            // The last two entries are prefabs made through EngineHost, not children of the panel.
            Add<ReportsList>(panel,
                ("reportMode", Dropdown("Mode", panel, "Therapy", "Assessment")),
                ("_verticalReportsLayout", Obj("ReportsLayout", panel)),
                ("loading", Text("Loading", panel, "Loading").gameObject),
                ("_report", ReportButtonPrefab()),
                ("_reportColumn", EngineHost.CreatePrefab("ReportColumn")));
            CurrentReportObject(panel);
            Export(panel);
            BackButton(panel);
            return panel;
        }

        private static void CurrentReportObject(GameObject panel)
        {
            var view = Obj("CurrentReport", panel);
            var report = view.AddComponent<CurrentReport>();
            var mode = LocalizedDropdown("ModeDropdown", view);
            var difficulty = LocalizedDropdown("DifficultyDropdown", view);
            var reachingMode = Dropdown("ReachingModeDropdown", view);
            var tremorDate = Dropdown("TremorDateDropdown", view);
            // The reaching-mode and tremor-date dropdowns start hidden, so only the mode and
            // difficulty dropdowns are visible at build time.
            reachingMode.gameObject.SetActive(false);
            tremorDate.gameObject.SetActive(false);
            // The four dropdowns are bound by method name: mode to CheckPlayedDifficulties,
            // difficulty to ShowReport, and the two hidden ones to ShowReachingReport and
            // ShowTremorReport.
            mode.onValueChanged.AddPersistentListener(report, nameof(CurrentReport.CheckPlayedDifficulties));
            difficulty.onValueChanged.AddPersistentListener(report, nameof(CurrentReport.ShowReport));
            reachingMode.onValueChanged.AddPersistentListener(report, nameof(CurrentReport.ShowReachingReport));
            tremorDate.onValueChanged.AddPersistentListener(report, nameof(CurrentReport.ShowTremorReport));

            var scroll = Obj("ChartView", view);
            scroll.AddComponent<ScrollRect>();
            // Only this chart sits under the ChartView that carries the ScrollRect. The tremor and
            // reaching charts below are passed a null parent, so ChartObject makes them as
            // prefabs.
            var chart = ChartObject("Chart", scroll).AddComponent<ScrollChart>();

            // Each options list is given as localization keys through Locs and sits next to the
            // dropdown it belongs to: six mode keys, four difficulty keys and nine reaching keys.
            Set(report,
                ("_chart", chart),
                ("_oldChart", ChartObject("TremorChart", null)),
                ("_oldGraph", Obj("Graphs", view)),
                ("_oldChartGrid", ChartObject("ReachingChart", null)),
                ("BimeoDropdownOptions", Locs("Bimeo_Mode_Bimanual_Pad", "Bimeo_Mode_Unimanual_Pad", "Bimeo_Mode_Bimanual_Vertical",
                    "Bimeo_Mode_Unimanual_Vertical", "Bimeo_Mode_Support_Sphere", "Bimeo_Mode_Joint")),
                ("BimeoDropdown", mode),
                ("DifficultyDropdownOptions", Locs("Difficulty_All", "Difficulty_Easy", "Difficulty_Medium", "Difficulty_Hard")),
                ("DifficultyDropdown", difficulty),
                ("ReachingModesDropdown", reachingMode),
                ("TremorDatesDropdown", tremorDate),
                ("ReachingModeDropdownOptions", Locs("Reaching_Overview", "Parameter_Performance", "Parameter_Optimality",
                    "Parameter_Velocity", "Parameter_Deviation", "Parameter_Smoothness", "Parameter_Support",
                    "Parameter_MovementTime", "Parameter_MQI")));
        }

        /// <summary>PDF export button, its generator with a loading text, and the capture chart.</summary>
        private static void Export(GameObject panel)
        {
            // The generator and its loading text share one object under the panel. The text starts
            // inactive with a LoadingTextController and is handed to ReportGenerator as
            // loadingIndicator.
            var generatorObject = Obj("ReportGenerator", panel);
            var loading = Text("Loading", generatorObject, "Generating report");
            loading.gameObject.AddComponent<LoadingTextController>();
            loading.gameObject.SetActive(false);
            var generator = Add<ReportGenerator>(generatorObject, ("loadingIndicator", loading.gameObject));
            // The export button hangs on the panel, not on the generator object, yet it calls
            // GenerateAndSaveReport on the generator.
            Button("ExportPdf", panel, generator, nameof(ReportGenerator.GenerateAndSaveReport));

            // The capture chart has the same 800 by 400 size as ChartObject's charts. It is built
            // here rather than through ChartObject, so it gets no PostChartGeneration.
            var capture = Obj("ChartCapture", panel);
            var captureChart = Obj("CaptureChart", capture);
            ((RectTransform)captureChart.transform).sizeDelta = new Vector2(800, 400);
            captureChart.AddComponent<ChartData>();
            captureChart.AddComponent<ChartOptions>();
            Add<ChartCaptureManager>(capture, ("ezChartForCapture", captureChart.AddComponent<Chart>()));
        }

        /// <summary>A chart (a prefab when parent is null) whose drawn DataRect is hidden and that scrolls to its end.</summary>
        private static GameObject ChartObject(string name, GameObject parent)
        {
            var go = parent == null ? EngineHost.CreatePrefab(name) : Obj(name, parent);
            ((RectTransform)go.transform).sizeDelta = new Vector2(800, 400);
            go.AddComponent<Chart>();
            go.AddComponent<ChartData>();
            go.AddComponent<ChartOptions>();
            // Both flags are true for every chart made through this method.
            Add<PostChartGeneration>(go, ("_enableDataRectDeactivation", true), ("_enableScrollTillEnd", true));
            return go;
        }

        private static GameObject ReportButtonPrefab()
        {
            // This is a single prefab for report entries. Its Button click calls SelectReport on
            // the ReportButton, whose name, last-entry and initial texts are children of the
            // prefab.
            var prefab = EngineHost.CreatePrefab("ReportButton");
            prefab.AddComponent<Image>();
            var button = prefab.AddComponent<Button>();
            var reportButton = Add<ReportButton>(prefab,
                ("_reportName", Text("Name", prefab)),
                ("_lastEntry", Text("LastEntry", prefab)),
                ("_anagram", Text("Initial", prefab)));
            button.onClick.AddPersistentListener(reportButton, nameof(ReportButton.SelectReport));
            return prefab;
        }
    }
}
