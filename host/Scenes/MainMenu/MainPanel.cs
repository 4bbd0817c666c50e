/*
 * Builds the main panel template: patient information texts, navigation buttons, settings and
 * status cards, a device status block and an initialization banner. Each piece is handed to its
 * component by field name. Navigation buttons put their ButtonControllers on the canvas, while the
 * two cards are prefabs passed as values.
 */
using System.Collections.Generic;
using Main;
using UnityEngine;
using UnityEngine.UI;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>Main panel: patient information, navigation, settings/status cards, device status and its banner.</summary>
    public static class MainPanel
    {
        public static GameObject Build(GameObject canvas)
        {
            var panel = Panel("Main");

            var info = Obj("PatientInformation", panel);
            // Six texts for PatientInformation, all children of the same object.
            Add<PatientInformation>(info,
                ("nameSurname", Text("NameSurname", info)),
                ("arm", Text("Arm", info)),
                ("totalTime", Text("TotalTime", info)),
                ("lastPlayed", Text("LastPlayed", info)),
                ("mostPlayed", Text("MostPlayed", info)),
                ("notes", Text("Notes", info)));

            var navigation = Obj("Navigation", panel);
            // Each NavButton adds another ButtonController to the canvas, so the canvas carries
            // one per navigation button across all panels.
            NavButton("Initialize", navigation, canvas, MenusList.InitializationHand);
            NavButton("Assessments", navigation, canvas, MenusList.Assessments);
            NavButton("Reports", navigation, canvas, MenusList.Report);
            // No panel here; offline, ButtonController sends it to TherapyScenarios.
            NavButton("TherapyPrograms", navigation, canvas, MenusList.TherapyPrograms);
            // The back button on this panel is named ChangePatient.
            BackButton(navigation, "ChangePatient");

            var cards = Obj("Cards", panel);
            var settings = Button("SettingsButton", cards);
            // The card prefab is handed to SettingsButton, and the button's click opens it through
            // OpenSettingsCard; StatusButton below works the same way.
            var settingsButton = Add<SettingsButton>(settings.gameObject, ("_settingsCard", Card("SettingsCard", "Settings")));
            settings.onClick.AddPersistentListener(settingsButton, nameof(SettingsButton.OpenSettingsCard));
            var status = Button("StatusButton", cards);
            var statusButton = Add<StatusButton>(status.gameObject, ("statusCard", Card("StatusCard", "Status")));
            status.onClick.AddPersistentListener(statusButton, nameof(StatusButton.OpenStatusCard));

            DeviceStatusObject(panel);

            // The banner's Image serves as the text box, with its label as a child.
            var banner = Image("InitializationStatus", panel);
            // The six localized states are set to fields named like their keys.
            Add<InitializationStatusText>(banner.gameObject,
                ("_text", Text("Text", banner.gameObject)),
                ("_textBox", banner),
                ("Device_Status_Off", Loc("Device_Status_Off")),
                ("Device_Status_Sync", Loc("Device_Status_Sync")),
                ("Device_Status_Initialized_Right", Loc("Device_Status_Initialized_Right")),
                ("Device_Status_Initialized_Left", Loc("Device_Status_Initialized_Left")),
                ("Device_Status_Initialized", Loc("Device_Status_Initialized")),
                ("Device_Status_Not_Initialized", Loc("Device_Status_Not_Initialized")));
            return panel;
        }

        /// <summary>Battery and signal icons of the four sensors, in DeviceStatus order.</summary>
        private static void DeviceStatusObject(GameObject panel)
        {
            var deviceStatus = Obj("DeviceStatus", panel);
            var batteryIcons = new List<Image>();
            var signalIcons = new List<Image>();
            // Sensor order fixes the index shared by both icon lists: index 0 is Master and 3 is
            // Pad.
            foreach (var sensor in new[] { "Master", "UpperArm", "Forearm", "Pad" })
            {
                var sensorObject = Obj(sensor, deviceStatus);
                batteryIcons.Add(Image("Battery", sensorObject));
                signalIcons.Add(Image("Signal", sensorObject));
            }
            // Eight battery sprites, Battery0 to Battery7, and four signal sprites, Signal0 to
            // Signal3, are passed as lists.
            Add<DeviceStatus>(deviceStatus,
                ("BatteryIcons", batteryIcons),
                ("SignalIcons", signalIcons),
                ("battery", Sprites("Battery", 8)),
                ("signal", Sprites("Signal", 4)),
                ("noSignal", Sprite("NoSignal")),
                ("loadingSignal", Sprite("LoadingSignal")),
                ("emptyBattery", Sprite("EmptyBattery")));
        }

        private static GameObject Card(string name, string title)
        {
            // A card prefab with only an Image and a Title text.
            var prefab = EngineHost.CreatePrefab(name);
            prefab.AddComponent<Image>();
            Text("Title", prefab, title);
            return prefab;
        }
    }
}
