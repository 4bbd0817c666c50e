/*
 * These tests build the model and signal classes directly, without going through scenes, and check
 * parsing, defaults, write-back formats and numeric behaviour. Logged messages are read through
 * CaptureLog, which swaps Console.Out while an action runs. PostAndCapture sends a WWWForm with
 * UnityWebRequest to a local HttpListener and returns the decoded body, so the tests can see the
 * scaled values a form carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Assessmnets.Reaching;
using Control;
using Games;
using Main;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    /// <summary>The plain model and signal code a caller uses directly.</summary>
    public class ModelTests : EngineTest
    {
        [Fact]
        public void ResourceLoaderNamesFollowItsNumbering()
        {
            var loader = new GameObject("Loader").AddComponent<ResourceLoader>();

            // The base constructor clears every static field of LocationPointer, so this shows
            // that adding the component is what registers it.
            Assert.Same(loader, LocationPointer.resourceLoader);
            Assert.Equal(new[] { 10, 12, 8, 9 }, new[] { loader.FolkSongNames.Count, loader.JazzSongNames.Count, loader.LatinSongNames.Count, loader.RockSongNames.Count });
            Assert.Equal("Folk_0", loader.FolkSongNames[0]);
            Assert.Equal("Rock_8", loader.RockSongNames[^1]);
            Assert.Equal(25, loader.SportsImages.Count);
            // Food names carry a 0 before the one-based number: index 9 is Food_010 and index 24
            // is Food_025.
            Assert.Equal(new[] { "Food_01", "Food_010", "Food_025" }, new[] { loader.FoodImages[0], loader.FoodImages[9], loader.FoodImages[24] });
            Assert.Equal("Machines_01", loader.MachineImages[0]);
        }

        [Fact]
        public void TherapyProgramReadsColumnsWithDefaultsAndWritesThemBack()
        {
            new GameObject("Device").AddComponent<DataToMatlab>();
            // Given "3,,5", the empty entry is skipped, leaving two scenarios. Only the first has
            // a time (10 min, so 600 s) and a difficulty (2, Hard); the second gets 300 s, Medium,
            // no joint and a second setting of -1.
            var program = new TherapyProgram("7", "Morning", "3,,5", "2", "10", "", "", "1", "1", "0");

            Assert.Equal(2, program.scenarios.Count);
            GameElement first = program.scenarios[0], second = program.scenarios[1];
            Assert.Equal((TherapyScenarios)3, first.scenario);
            Assert.Equal(600, first.duration);
            Assert.Equal(Difficulty.Hard, first.difficulty);
            Assert.Equal((TherapyScenarios)5, second.scenario);
            Assert.Equal(300, second.duration);
            Assert.Equal(Difficulty.Medium, second.difficulty);
            Assert.Equal(JointType.None, second.jointType);
            Assert.Equal(-1, second.secondSetting);
            Assert.Equal(DeviceMode.PadUnimanual, program.settings.deviceModeValue);
            Assert.True(program.random);
            Assert.False(program.pause);

            // The clone holds a separate list of the same GameElement objects, so reversing it
            // leaves the original order alone but shares the elements.
            var clone = program.Clone();
            clone.scenarios.Reverse();
            Assert.Equal((TherapyScenarios)3, program.scenarios[0].scenario);
            Assert.Same(program.scenarios[0], clone.scenarios[1]);

            // Writing back fills in the defaults: Medium is written as 1, 300 s as 5 minutes, and
            // JointType.None as 8.
            Assert.Equal("3,5", program.GetScenariosAsString());
            Assert.Equal("2,1", program.GetDifficultiesAsString());
            Assert.Equal("10,5", program.GetTimesAsString());
            Assert.Equal("-1,-1", program.GetSecondarySettingsAsString());
            Assert.Equal("8,8", program.GetJointsAsString());
            // A part minute keeps its fraction: 90 s is written as 1.5.
            second.duration = 90;
            // 90 s divided by 60 is 1.5.
            Assert.Equal("10,1.5", program.GetTimesAsString());
            // An assessment entry keeps its joints column too.
            Assert.Equal("8", new AssessmentProgram("1", "Reaching", "", "", "", "8", "0").joints);
        }

        [Fact]
        public void TherapyProgramWithUnknownModeHasNoSettingsAndLogsAnError()
        {
            new GameObject("Device").AddComponent<DataToMatlab>();
            string log = CaptureLog(() =>
            {
                // Mode 9 matches no device mode, so there are no settings, the scenario list is
                // empty, and an error goes to the console.
                var program = new TherapyProgram("1", "Bad", "", "", "", "", "", "9", "0", "0");
                Assert.Null(program.settings);
                Assert.Empty(program.scenarios);
            });
            Assert.Contains("bimeoMode 9 was not defined.", log);
        }

        [Fact]
        public void SessionResultParsesScaledFieldsAndPostsThemScaledBack()
        {
            // The record has 17 pipe-separated fields. A force of 123 reads as 12.3. A ROM of 2864
            // is 28.64°, about 0.4999 rad, and 45 is 0.45°, about 0.0079 rad.
            var result = new SessionResult("11|4|2|3|2026-01-05 10:00:00|1|120|300|50|5|2|1|123|2864|45|1|0");

            Assert.Equal(3, result.scenario);
            Assert.Equal(12.3f, result.force, 3);
            // Joint-mode ROM travels in hundredths of a degree and reads back in radians, as posted below.
            Assert.Equal(0.5f, result.romX, 3);
            Assert.Equal(0.0079f, result.romY, 4);
            Assert.Equal("1", result.institution_id);

            // Posting scales and truncates. A force of 12.37 becomes 123. A ROM of 0.5 rad is
            // 28.648°, sent as 2864, and 1.9 rad is 108.86°, sent as 10886.
            var posted = PostAndCapture(new SessionResult("4", "1", "2", "now", 3, 1, 0, 120, 300, 50, 5, 2, 1, 12.37f, 0.5f, 1.9f, 0).GetForm());
            Assert.Contains("force=123", posted);
            Assert.Contains("rom_x=2864", posted);
            Assert.Contains("rom_y=10886&second_setting=0", posted);

            var other = PostAndCapture(new SessionResult("4", "1", "2", "now", 3, 1, 0, 120, 300, 50, 1, 2, 1, 0f, 45.7f, 0f, 0).GetForm());
            // With that argument 1 instead of 5, rom_x is posted unscaled and truncated: 45.7
            // becomes 45.
            Assert.Contains("rom_x=45&", other);
        }

        [Fact]
        public void SessionResultWithShortRecordThrows()
        {
            // A four-field record has fewer fields than the constructor indexes.
            Assert.Throws<IndexOutOfRangeException>(() => new SessionResult("11|4|2|3"));
        }

        [Fact]
        public void ButterworthSmoothsWithoutPhaseShiftAndZeroCutoffReturnsInput()
        {
            // 400 samples at a 0.01 s step: a 1 Hz sine plus ±0.3 alternating at 50 Hz.
            var signal = new double[400];
            for (int i = 0; i < signal.Length; i++)
            {
                signal[i] = Math.Sin(2 * Math.PI * 1 * i / 100.0) + (i % 2 == 0 ? 0.3 : -0.3);
            }
            var untouched = (double[])signal.Clone();
            Assert.Same(untouched, ButterworthFilter.Butterworth(untouched, 0.01, 0));
            Assert.Null(ButterworthFilter.Butterworth(null, 0.01, 5));

            // A copy is passed, so signal stays unchanged whatever Butterworth does with its
            // input.
            var filtered = ButterworthFilter.Butterworth((double[])signal.Clone(), 0.01, 5);
            // The 50 Hz alternation is gone and the 1 Hz wave keeps its phase (peak at sample 25).
            for (int i = 50; i < 350; i++)
            {
                Assert.InRange(filtered[i] - Math.Sin(2 * Math.PI * i / 100.0), -0.05, 0.05);
            }
        }

        [Fact]
        public void AssessmentParametersReadTheArrayAndCompareWithTolerance()
        {
            var parameters = new AssessmentParameters();
            var data = new float[17];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = i * 1.5f;
            }
            // ReadData reads indexes 0, 1, 8, 9 and 16 (0, 1.5, 12, 13.5 and 24); capturedTime is
            // the second argument.
            parameters.ReadData(data, 42f);
            Assert.Equal(new[] { 0f, 1.5f, 12f, 13.5f, 24f, 42f }, new[] { parameters.simulinkCounter, parameters.mqi, parameters.timeEx, parameters.mqiMean, parameters.timeExMean, parameters.capturedTime });

            // The tolerance is inclusive: a gap of 0.5 passes and 0.6 fails. NaN fails whatever
            // the tolerance.
            Assert.True(AssessmentParameters.CompareValue(2f, 2.5f, 0.5f));
            Assert.False(AssessmentParameters.CompareValue(2f, 2.6f, 0.5f));
            Assert.False(AssessmentParameters.CompareValue(float.NaN, 2f, 10f));
            // 1.6 is 0.1 away from the stored mqi of 1.5, and that is reported as too different.
            Assert.Contains("MQI was too different", CaptureLog(() => parameters.CompareMQI(1.6f)));
            Assert.Contains("MQI is same.", CaptureLog(() => parameters.CompareMQI(1.5f)));
            // Sixteen floats are too few, because index 16 is read.
            Assert.Throws<IndexOutOfRangeException>(() => parameters.ReadData(new float[16], 0f));
        }

        /// <summary>Posts the form with the engine's web request to a local listener and returns the body it got.</summary>
        private static string PostAndCapture(WWWForm form)
        {
            int port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The context request is started before sending, and Result blocks until the post
            // arrives.
            var received = listener.GetContextAsync();
            using var request = UnityWebRequest.Post($"http://127.0.0.1:{port}/session.php", form);
            var operation = request.SendWebRequest();
            var context = received.Result;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            // Closing the response lets the engine request finish, and the frames then run until
            // it is done.
            context.Response.Close();
            EngineHost.RunUntil(() => operation.isDone, 5f);
            // The body is URL-decoded so the asserts can match plain "name=value" text.
            return WebUtility.UrlDecode(body);
        }
    }
}
