/*
 * Builds the reaching assessment and wires it to one ReachingController on the game object. The
 * game side holds a hidden centre with its CenterScript, the player cursor, eight placeholders and
 * a target prefab. The canvas side holds a live parameters card, four hidden stage displays, a
 * hidden range-of-motion setter, a hidden final result with one card per stage, and a hidden save
 * popup. Buttons reach the controller by method name. Stages and StageKeys, and Parameters and
 * ValueFields, are read in pairs by index, so each pair must keep the same length and order.
 */
using System.Collections.Generic;
using Assessmnets.Reaching;
using Control.Positioning;
using Main;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Reaching: the game area (centre, cursor, eight placeholders on a circle of radius 4, North first,
    /// clockwise) and the overlay with the stage displays, range-of-motion setter, parameter cards and popups.
    /// </summary>
    public static class ReachingScene
    {
        /// <summary>
        /// This is the table name for every LocalizedString that Localized makes.
        /// </summary>
        public const string Table = "BimeoLanguagesTable";
        /// <summary>The cursor is the hand's normalized position (-1..1) times this, so 1 reaches a target.</summary>
        public const float Radius = 4f;

        /// <summary>
        /// The order sets the angle: entry i is placed i times 45 degrees clockwise from North.
        /// </summary>
        static readonly string[] Directions = { "North", "NorthEast", "East", "SouthEast", "South", "SouthWest", "West", "NorthWest" };
        static readonly string[] Stages = { "BimanualPad", "UnimanualPad", "BimanualVertical", "UnimanualVertical" };
        static readonly string[] StageKeys = { "Bimeo_Mode_Bimanual_Pad", "Bimeo_Mode_Unimanual_Pad", "Bimeo_Mode_Bimanual_Vertical", "Bimeo_Mode_Unimanual_Vertical" };
        /// <summary>
        /// Parameters[i] names the text object and its key "Reaching_Value_" plus that name, and
        /// ValueFields[i] is the ParametersCard field it fills.
        /// </summary>
        static readonly string[] Parameters = { "Performance", "Optimality", "Velocity", "Deviation", "Smoothness", "Support", "MovementTime", "MQI" };
        static readonly string[] ValueFields = { "_performanceValue", "_optimalityValue", "_velocityValue", "_deviationValue",
            "_smoothnessValue", "_supportValue", "_movementTimeValue", "_mqiValue" };

        public static void Build()
        {
            var camera = Obj("ReachingCamera");
            camera.AddComponent<Camera>();
            // The listener is kept so it can be handed to ReachingController as _audioListener.
            var listener = camera.AddComponent<AudioListener>();

            var game = Obj("ReachingGame");
            game.AddComponent<AudioSource>();
            // The centre starts hidden, and its collider radius of 0.5 is twice the player's 0.25.
            var center = Obj("Center", game, false);
            center.AddComponent<SpriteRenderer>();
            center.AddComponent<CircleCollider2D>().radius = 0.5f;
            var player = Obj("Player", game);
            player.AddComponent<SpriteRenderer>();
            player.AddComponent<CircleCollider2D>().radius = 0.25f;
            Add<PlayerController>(player, ("scaleModifier", Radius));
            var holders = Obj("PlaceHolders", game);
            var placeHolders = new GameObject[Directions.Length];
            for (int i = 0; i < Directions.Length; i++)
            {
                // North is 0 and each next direction is 45 degrees further clockwise.
                float angle = i * Mathf.PI / 4f;
                placeHolders[i] = Obj(Directions[i], holders);
                // For example, i = 2 gives an angle of π/2, so sin is 1 and cos is 0, which puts
                // East at (4, 0). i = 1 gives about (2.83, 2.83) for NorthEast.
                placeHolders[i].transform.localPosition = new Vector3(Radius * Mathf.Sin(angle), Radius * Mathf.Cos(angle), 0);
            }

            var canvas = Obj("ReachingCanvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GameOverlaySensorStatus>();
            // The live card starts with the bimanual pad key, while each final card below gets its
            // own stage key.
            var card = Card("ParametersCard", canvas, "Bimeo_Mode_Bimanual_Pad");
            var displays = new GameObject[4];
            var rom = RangeOfMotion(canvas);
            var finalResult = Obj("FinalResult", canvas, false);
            var finalCards = new List<ParametersCard>();
            // Stages and StageKeys are read at the same index, so each of the four cards is named
            // and titled for the same stage.
            for (int i = 0; i < 4; i++)
            {
                finalCards.Add(Card(Stages[i] + "Card", finalResult, StageKeys[i]));
            }
            var popup = Obj("SavePopup", canvas, false);
            // The popup's own SaveButton calls ButtonSaveAssessment. The SaveButtons on the canvas
            // and the final result call ButtonStartSavingAssessment instead.
            Text("Message", popup, "Save now? The remaining stages will not be run.");

            // The controller is added after the cards, setter, popup and target so they can be
            // passed in. The stage displays and buttons come after it because they need the
            // controller.
            var reaching = Add<ReachingController>(game,
                ("_rangeOfMotionSetter", rom), ("_parametersCard", card), ("_player", player), ("_targetPrefab", Target()),
                ("_centerObject", center), ("_placeHolders", placeHolders), ("_finalParametersList", finalCards),
                ("_finalResult", finalResult), ("_popup", popup), ("_audioListener", listener));
            // CenterScript gets a second AudioSource on the centre itself, separate from the one
            // on the game object.
            Add<CenterScript>(center, ("_parentScript", reaching), ("_hitSource", center.AddComponent<AudioSource>()));

            // Display index i matches Stages[i], so displays 0 to 3 become the four stage fields
            // set below. Every Next button calls ButtonShowROM.
            for (int i = 0; i < 4; i++)
            {
                displays[i] = Obj(Stages[i], canvas, false);
                Localized("Title", displays[i], StageKeys[i]);
                Button("Next", displays[i], reaching, nameof(ReachingController.ButtonShowROM));
            }
            // Only the unimanual vertical display, at index 3, gets the arm image.
            var armImage = Image("ArmImage", displays[3]).gameObject;
            Set(reaching, ("_bimanualPad", displays[0]), ("_unimanualPad", displays[1]), ("_bimanualVertical", displays[2]),
                ("_unimanualVertical", displays[3]), ("_unimanualVerticalImage", armImage));

            Set(reaching, ("_startButton", Button("StartButton", canvas, reaching, nameof(ReachingController.ButtonStartStage))));
            Button("BackButton", canvas, reaching, nameof(ReachingController.ButtonBack));
            Button("SetupButton", canvas, reaching, nameof(ReachingController.ShowSetup));
            Button("RevertButton", canvas, reaching, nameof(ReachingController.ButtonRevertStage));
            Button("ValuesButton", canvas, reaching, nameof(ReachingController.ButtonChangeDisplayedDataValue));
            Button("SaveButton", canvas, reaching, nameof(ReachingController.ButtonStartSavingAssessment));
            // The continue button is also stored on the controller as _continueButton, while the
            // other buttons are only wired to methods.
            var next = Button("ContinueButton", finalResult, reaching, nameof(ReachingController.ButtonContinueAssessment));
            Set(reaching, ("_continueButton", next.gameObject));
            Button("SaveButton", finalResult, reaching, nameof(ReachingController.ButtonStartSavingAssessment));
            Button("SaveButton", popup, reaching, nameof(ReachingController.ButtonSaveAssessment));
            Button("CancelButton", popup, reaching, nameof(ReachingController.ButtonClosePopup));
        }

        /// <summary>A text whose content comes from a table entry, as a LocalizeStringEvent wired to the label.</summary>
        public static LocalizeStringEvent Localized(string name, GameObject parent, string key)
        {
            var label = Text(name, parent);
            var text = label.gameObject.AddComponent<LocalizeStringEvent>();
            text.StringReference = new LocalizedString(Table, key);
            // Binds the string event to the label's text setter by name, so each resolved string
            // is written into the label.
            text.OnUpdateString.AddPersistentListener(label, "set_text");
            return text;
        }

        static ParametersCard Card(string name, GameObject parent, string stageKey)
        {
            var card = Obj(name, parent);
            // The list starts with the stage title and the value-type text. It then gains one
            // entry per parameter, and finally _valueTexts, holding the same eight objects in
            // order.
            var fields = new List<(string, object)>
            {
                ("_stageName", Localized("StageName", card, stageKey)),
                ("_valueType", Localized("ValueType", card, "Reaching_Values_Average")),
            };
            var texts = new List<GameObject>();
            for (int i = 0; i < Parameters.Length; i++)
            {
                var value = Localized(Parameters[i], card, "Reaching_Value_" + Parameters[i]);
                // Each value starts with one float argument of 0 before any result is known.
                value.StringReference.Arguments = new object[] { 0f };
                texts.Add(value.gameObject);
                fields.Add((ValueFields[i], value));
            }
            fields.Add(("_valueTexts", texts.ToArray()));
            return Add<ParametersCard>(card, fields.ToArray());
        }

        /// <summary>Hidden until shown; ReachingController wires its Back/Forward buttons.</summary>
        static RangeOfMotionSetter RangeOfMotion(GameObject parent)
        {
            var rom = Obj("RangeOfMotion", parent, false);
            Text("Title", rom, "Move the hand to the edges of its range, then press Forward.");
            return Add<RangeOfMotionSetter>(rom, ("backButton", Button("Back", rom)), ("forwardButton", Button("Forward", rom)));
        }

        static GameObject Target()
        {
            var target = EngineHost.CreatePrefab("Target");
            target.AddComponent<SpriteRenderer>();
            target.AddComponent<AudioSource>();
            target.AddComponent<CircleCollider2D>().radius = 0.5f;
            // A reached target shows the TargetReached sprite in green. _exitingColliderRadious is
            // 0.75, larger than the target's own 0.5 collider.
            Add<TargetScript>(target, ("_successSprite", Sprite("TargetReached")), ("_sucessColor", Color.green),
                ("_exitingColliderRadious", 0.75f));
            return target;
        }
    }
}
