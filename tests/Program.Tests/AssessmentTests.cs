using System;
using System.Collections.Generic;
using System.Linq;
using Assessmnets.Reaching;
using ChartUtil;
using Control;
using Host;
using Newtonsoft.Json;
using Server;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The assessment list, the reaching and the tremor assessment, and the rules of the scores.</summary>
    public class AssessmentTests : EngineTest
    {
        const string Layout = "Canvas/Assessments/AssessmentsLayout";
        const string Card = Layout + "/AssessmentsColumn(Clone)/AssessmentCard(Clone)";
        const float Rom = 0.15f;
        const float Speed = 0.6f;
        static Vector2 _hand;

        [Fact]
        public void AssessmentListShowsSearchesInformsAndOpensTheScene()
        {
            OpenAssessments();
            Assert.Equal(new[] { "Reaching|Mixed mode|ReachingIcon", "Tremor|Bimanual pad|TremorIcon" }, Cards());
            Do("type Canvas/Assessments/Search TREM");
            Assert.Equal("Tremor", Assert.Single(Cards()).Split('|')[0]);
            Do("type Canvas/Assessments/Search walking");
            Assert.Empty(Cards());
            Do("click Canvas/Assessments/Search/Clear");
            Assert.Equal(2, Cards().Count);

            Do($"click {Card}[0]/Info");
            Assert.True(WaitFor(() => TextOf("Canvas/AssessmentInfoPopup(Clone)/Text").Contains("eight directions")));
            Assert.StartsWith("Reaching\n\n", TextOf("Canvas/AssessmentInfoPopup(Clone)/Text"));
            Do("click Canvas/AssessmentInfoPopup(Clone)/Close");
            Assert.Null(EngineHost.Find("Canvas/AssessmentInfoPopup(Clone)"));

            Do($"click {Card}[1]");
            Assert.Equal(new[] { "MainMenu", "Tremor" }, EngineHost.LoadedScenes());
            Assert.False(MenuCamera.enabled);
        }

        [Fact]
        public void ReachingRunsFourStagesScoresReachesAndSavesTheAverages()
        {
            var server = OpenAssessments();
            // Two sequences in the first stage (the second starts from the reached centre), one in the others.
            OpenCard(0, r => SceneKit.Set(r, ("_bimanualPadTrials", 2), ("_unimanualPadTrials", 1), ("_bimanualVerticalTrials", 1), ("_unimanualVerticalTrials", 1)));
            string[] stages = { "BimanualPad", "UnimanualPad", "BimanualVertical", "UnimanualVertical" };
            var modes = new[] { DeviceMode.PadBimanual, DeviceMode.PadUnimanual, DeviceMode.VerticalBimanual, DeviceMode.VerticalUnimanual };
            for (int s = 0; s < 4; s++)
            {
                Assert.Equal(modes[s], LocationPointer.dataToMatlab.deviceMode);
                Do($"click ReachingCanvas/{stages[s]}/Next");
                SetRangeOfMotion();
                Do("click ReachingCanvas/StartButton");
                if (s == 0)
                {
                    // Mistake: the hand stays in the centre, so the first target is missed after the full wait.
                    Follow(1.2f, stay: true);
                    var target = EngineHost.Find("ReachingGame/Target(Clone)");
                    Assert.Equal(ReachingScene.Radius, target.transform.position.magnitude, 3);
                    Follow(10.8f, stay: true);
                    Assert.Equal("Movement time: 10.0 s", TextOf("ReachingCanvas/ParametersCard/MovementTime"));
                    Assert.Equal("Performance: 0.0", TextOf("ReachingCanvas/ParametersCard/Performance"));
                }
                Follow(200f, ratio: s == 2 ? -50f : 0f);
                Assert.True(Shown("ReachingCanvas/FinalResult"), stages[s] + " did not end");
                Assert.NotEqual("MQI: 0.0", TextOf($"ReachingCanvas/FinalResult/{stages[s]}Card/MQI"));
                if (s < 3)
                {
                    Do("click ReachingCanvas/FinalResult/ContinueButton");
                }
            }
            Assert.False(EngineHost.Find("ReachingCanvas/FinalResult/ContinueButton").GetComponent<Button>().interactable);
            string lastCard = TextOf("ReachingCanvas/FinalResult/UnimanualVerticalCard/MQI");
            Do("click ReachingCanvas/FinalResult/SaveButton");
            Assert.True(WaitFor(() => EngineHost.LoadedScenes().Count == 1));
            var averages = Stored<List<ReachingEstimation>>(server, "1");
            Assert.Equal(new[] { 10f, 10f, 5f, 10f }, averages.Select(a => a.support));
            foreach (var a in averages)
            {
                Assert.Equal((a.performance + a.optimality + a.velocity + a.deviation + a.smoothness + a.support) / 6, a.MQI, 4);
                Assert.InRange(a.velocity, 0.1f, 9.9f);
            }
            // Stage 1: the missed reach (performance 0, 10 s) and fifteen reaches like those of stage 2.
            Assert.Equal(averages[1].performance * 15 / 16, averages[0].performance, 3);
            Assert.Equal((10 + averages[1].movementTime * 15) / 16, averages[0].movementTime, 3);
            Assert.Equal($"MQI: {averages[3].MQI:0.0}", lastCard);
            Assert.True(MenuCamera.enabled);
        }

        [Fact]
        public void TremorTracksFromStartChartsWholeHertzAndStoresOnlyOnFinish()
        {
            var server = OpenAssessments();
            Do($"click {Card}[1]");
            // The reference spiral: three turns from the centre out to radius 7.
            var reference = EngineHost.Find("TremorGame/ReferenceSpiral").GetComponent<LineRenderer>();
            Assert.Equal(7f, reference.GetPosition(TremorScene.SpiralPoints - 1).magnitude, 1);
            Do("click TremorCanvas/SetupImage/Next");
            Do("click TremorCanvas/RangeOfMotion/Forward");
            Hand(0.15f, 0);
            Do("click TremorCanvas/StartButton");
            Run(5f);
            // Away from Start after the countdown: nothing is tracked; from Start on, 2193 samples at 50 Hz.
            Assert.Equal(0, EngineHost.Find("TremorGame/DrawnSpiral").GetComponent<LineRenderer>().positionCount);
            Hand(0, 0);
            Run(43.5f);
            Assert.False(Shown("TremorCanvas/ReportCard"));
            Run(0.5f);
            var chart = EngineHost.Find("TremorCanvas/ReportCard/ChartHolder/FrequencyChart(Clone)").GetComponent<ChartData>();
            Assert.Equal(Enumerable.Range(0, 26).Select(i => i.ToString()), chart.categories);

            Do("click TremorCanvas/ReportCard/FinishButton");
            Assert.True(WaitFor(() => EngineHost.LoadedScenes().Count == 1));
            Assert.Equal(chart.series[0].data.Select(d => d.value), Stored<Series>(server, "3").data.Select(d => d.value));
            Assert.True(MenuCamera.enabled);

            // Mistake: exit closes the scene and stores nothing.
            Do($"click {Card}[1]");
            Do("click TremorCanvas/ExitButton");
            Assert.Equal(new[] { "MainMenu" }, EngineHost.LoadedScenes());
            Assert.Single(server.AssessmentSessions("1"));
            Assert.True(MenuCamera.enabled);
        }

        [Fact]
        public void ReachingSavedBeforeTheLastStageAsksFirstAndStoresTheStagesRun()
        {
            var server = OpenAssessments();
            OpenCard(0);
            Do("click ReachingCanvas/SaveButton");
            Assert.True(Shown("ReachingCanvas/SavePopup"));
            Do("click ReachingCanvas/SavePopup/CancelButton");
            Assert.False(Shown("ReachingCanvas/SavePopup"));
            Assert.Empty(server.AssessmentSessions("1"));

            Do("click ReachingCanvas/SaveButton");
            Do("click ReachingCanvas/SavePopup/SaveButton");
            Assert.True(WaitFor(() => EngineHost.LoadedScenes().Count == 1));
            // The first stage without reaches averages to zeros; the stages not run stay null.
            var averages = Stored<List<ReachingEstimation>>(server, "1");
            Assert.Equal(0f, averages[0].MQI);
            Assert.Equal(new ReachingEstimation[3], averages.Skip(1));
        }

        [Fact]
        public void ReachingEstimationRulesSampleThePathCapTheScoresAndCountSupport()
        {
            var e = new ReachingEstimation();
            // The path uses every 10th sample: 26 samples along x with a zigzag between give 2 (0..1..2), the rest dropped.
            var path = Enumerable.Range(0, 26).Select(i => new Vector2(i * 0.1f, i % 2 * 0.05f)).ToList();
            Assert.Equal(3 * 2f / (10 - 1), e.GetVelocity(path, 10, 2), 4);
            Assert.Equal(0f, e.GetVelocity(path.Take(10).ToList(), 10, 2));

            // Each score is capped at 10.
            Assert.Equal(10f, e.GetVelocity(path, 1.05f, 2));
            Assert.Equal(10f, e.GetPerformance(path, Vector2.zero, new Vector2(2, 0), 1, 0.5f));
            Assert.Equal(10f, e.GetOptimality(path, Vector2.zero, new Vector2(2, 0)));
            Assert.Equal(10f, e.GetDeviation(path, Vector2.zero, new Vector2(2, 0)));
            // Deviation: the distance from the straight path, whatever the reach's length (1.99 gives 1000 / 200).
            Assert.Equal(5f, e.GetDeviation(new List<Vector2> { new(0, 1.99f), new(2, 1.99f) }, Vector2.zero, new Vector2(4, 0)), 3);

            // Support: the ratios come in percent; 1 + the mean of those below -10 %, clamped to 0..1, times 10.
            Assert.Equal(6f, e.GetSupport(new List<float> { -30f, -50f, 20f, -5f }), 4);
            Assert.Equal(10f, e.GetSupport(new List<float> { 0f, -10f }));
            Assert.Equal(0f, e.GetSupport(new List<float> { -150f }));

            // Smoothness: 2 / arc length of the spectrum clamped to 0..1; a hand that does not move (NaN) scores 0.
            List<Vector2> Moves(Func<int, float> x) => Enumerable.Range(0, 60).Select(i => new Vector2(x(i), 0)).ToList();
            Assert.Equal(0f, e.GetSmoothnes(Moves(i => 1), 1));
            Assert.InRange(e.GetSmoothnes(Moves(i => 2 * (1 - MathF.Cos(MathF.PI * i / 59))), 1), 9.9f, 10f);
            Assert.InRange(e.GetSmoothnes(Moves(i => i * 0.05f + (i % 6 < 3 ? 0.3f : 0)), 1), 1f, 9f);
            // The speed is the step length, also round the origin; 100 steps give 2 ^ ceil(log2(100) + 4) bins, so KC 410.
            var arc = Enumerable.Range(0, 101).Select(i => new Vector2(2 * MathF.Cos(i * 0.01f), 2 * MathF.Sin(i * 0.01f))).ToList();
            var line = Enumerable.Range(0, 101).Select(i => new Vector2(i * 0.02f, 0)).ToList();
            float onArc = 0;
            Assert.Contains("KC was 410", CaptureLog(() => onArc = e.GetSmoothnes(arc, 1)));
            Assert.Equal(e.GetSmoothnes(line, 1), onArc, 2);
        }

        /// <summary>The one assessment result stored for patient 1, of that assessment, decrypted as its readers do.</summary>
        static T Stored<T>(BackendServer server, string assessmentId)
        {
            var row = Assert.Single(server.AssessmentSessions("1"));
            Assert.Equal(assessmentId, row.assessment_id);
            return JsonConvert.DeserializeObject<T>(Encryption.Decrypt(row.result, "ENCRYPTION_KEY_PLACEHOLDER"));
        }

        static bool Shown(string path) => EngineHost.Find(path).activeSelf;

        static Camera MenuCamera => EngineHost.Find("MenuCamera").GetComponent<Camera>();

        /// <summary>Boots, logs in, picks the first patient and opens the Assessments panel.</summary>
        BackendServer OpenAssessments()
        {
            var server = OpenPatient();
            Run(1.1f);
            Do("click Canvas/Main/Navigation/Assessments");
            Run(0.2f);
            return server;
        }

        /// <summary>Clicks the reaching card; configure sets serialized fields of its ReachingController before Start.</summary>
        static void OpenCard(int index, Action<ReachingController> configure = null)
        {
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (s, m) => configure?.Invoke(EngineHost.Find("ReachingGame").GetComponent<ReachingController>());
            SceneManager.sceneLoaded += loaded;
            Do($"click {Card}[{index}]");
            SceneManager.sceneLoaded -= loaded;
        }

        /// <summary>"name|mode|icon" of each card shown.</summary>
        static List<string> Cards() => GridEntries(Layout)
            .Select(c => $"{Label(c, "Name")}|{Label(c, "Mode")}|{c.Find("Icon").GetComponent<RawImage>().texture.name}").ToList();

        static string Label(Transform card, string child) => card.Find(child).GetComponent<TMP_Text>().text;

        static void SetRangeOfMotion()
        {
            Hand(-Rom, -Rom);
            Run(0.1f);
            Hand(Rom, Rom);
            Run(0.1f);
            _hand = Vector2.zero;
            Hand(0, 0);
            Do("click ReachingCanvas/RangeOfMotion/Forward");
        }

        /// <summary>Runs frames moving the hand steadily to the centre while shown, else to the newest target, until the stage ends.</summary>
        static void Follow(float seconds, bool stay = false, float ratio = 0f)
        {
            var game = EngineHost.Find("ReachingGame").transform;
            var center = game.Find("Center").gameObject;
            for (float t = 0; t < seconds && !Shown("ReachingCanvas/FinalResult"); t += 1f / 60f)
            {
                Vector2 goal = Vector2.zero;
                if (!center.activeSelf && !stay)
                {
                    goal = game.GetChild(game.childCount - 1).position * (1f / ReachingScene.Radius);
                }
                var way = goal - _hand;
                _hand = way.magnitude <= Speed / 60f ? goal : _hand + way * (Speed / 60f / way.magnitude);
                Hand(_hand.x * Rom, _hand.y * Rom, ratio);
                EngineHost.Frame(1f / 60f);
            }
        }

        static void Hand(float x, float y, float ratio = 0f)
        {
            var data = new float[54];
            // Hand x, y, arm power ratio x; all sensors and the pad connected.
            (data[1], data[2], data[20], data[42], data[49]) = (x, y, ratio, 16, 1);
            LocationPointer.dataFromMatlab.StoreData(data);
        }
    }
}
