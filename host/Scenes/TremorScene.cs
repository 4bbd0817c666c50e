/*
 * Builds the tremor assessment around a TremorMain on the cursor and a DrawReference on the game
 * object. TremorMain gets both spirals, the start and end points, both cursors, a bar-chart
 * prefab, the hidden report card and countdown, and the start button. DrawReference gets the
 * reference spiral, the range-of-motion setter and the setup screen, whose Next button calls
 * OpenROM. Exit buttons on both the canvas and the report card call DrawReference.ExitTremor.
 */
using Assessmnets.Tremor;
using ChartUtil;
using Control.Positioning;
using Main;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Tremor: the reference spiral (2193 points, centre "Start" at the origin), the drawn spiral, the cursor that
    /// follows the hand (normalized position times 7) and the overlay with setup, range of motion, countdown and report card.
    /// </summary>
    public static class TremorScene
    {
        public const int SpiralPoints = 2193;

        public static void Build()
        {
            var camera = Obj("TremorCamera");
            camera.AddComponent<Camera>();
            var listener = camera.AddComponent<AudioListener>();

            var game = Obj("TremorGame");
            var reference = Obj("ReferenceSpiral", game).AddComponent<LineRenderer>();
            // The reference line is sized to SpiralPoints up front, while the drawn line starts
            // with no points.
            reference.positionCount = SpiralPoints;
            var drawn = Obj("DrawnSpiral", game).AddComponent<LineRenderer>();
            drawn.positionCount = 0;
            var start = Obj("Start", game);
            start.AddComponent<CircleCollider2D>().radius = 0.3f;
            var end = Obj("End", game);
            // End sits at (7, 0), while Start stays at the origin.
            end.transform.localPosition = new Vector3(7, 0, 0);
            var referenceCursor = Obj("ReferenceCursor", game);
            referenceCursor.AddComponent<SpriteRenderer>();
            var cursor = Obj("Cursor", game);
            cursor.AddComponent<SpriteRenderer>();
            var collider = cursor.AddComponent<CircleCollider2D>();
            // The cursor collider is smaller than Start's 0.3 and is off at build time.
            collider.radius = 0.2f;
            collider.enabled = false;

            var canvas = Obj("TremorCanvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GameOverlaySensorStatus>();
            var countdown = Text("Countdown", canvas);
            countdown.gameObject.SetActive(false);
            var reportCard = Obj("ReportCard", canvas, false);
            Obj("ChartHolder", reportCard);
            // TremorMain sits on the cursor object and also receives that same object as its
            // cursor field.
            var tremor = Add<TremorMain>(cursor, ("referenceSpiral", reference), ("drawnSpiral", drawn), ("cursor", cursor),
                ("start", start), ("end", end), ("referenceCursor", referenceCursor), ("chart", Chart()),
                ("reportCard", reportCard), ("countdownText", countdown), ("_audioListener", listener));
            Set(tremor, ("startButton", Button("StartButton", canvas, tremor, nameof(TremorMain.StartAssessmnet))));
            Button("FinishButton", reportCard, tremor, nameof(TremorMain.FinishAssessment));

            var setup = Obj("SetupImage", canvas);
            Text("Title", setup, "Place the hand on the pad, then press Next.");
            var rom = Obj("RangeOfMotion", canvas, false);
            Text("Title", rom, "Move the hand to the edges of its range, then press Forward.");
            // The setter is built after TremorMain because DrawReference needs both the controller
            // and this setter.
            var setter = Add<RangeOfMotionSetter>(rom, ("backButton", Button("Back", rom)), ("forwardButton", Button("Forward", rom)));
            var draw = Add<DrawReference>(game, ("_tremorMain", tremor), ("referenceSpiral", reference), ("motionSetter", setter),
                ("_setupImage", setup), ("_romSet", rom));
            Button("Next", setup, draw, nameof(DrawReference.OpenROM));
            Button("ExitButton", canvas, draw, nameof(DrawReference.ExitTremor));
            Button("ExitButton", reportCard, draw, nameof(DrawReference.ExitTremor));
        }

        static GameObject Chart()
        {
            var chart = EngineHost.CreatePrefab("FrequencyChart");
            // The chart is a prefab rather than a scene child, and it is set to a bar chart.
            chart.AddComponent<Chart>().chartType = ChartType.BarChart;
            chart.AddComponent<ChartData>();
            chart.AddComponent<ChartOptions>();
            return chart;
        }
    }
}
