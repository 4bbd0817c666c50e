/*
 * Builds the Boot scene. A Controller root carries the device-link, backend, loading and scenario
 * components, and a separate ConnectionMonitor root is added beside it. Both popups are made as
 * prefabs and passed as field values rather than placed in the scene. The backend address is read
 * from Scenes.ServerUrl, so Scenes.Configure must run before Boot loads, as Program does.
 */
using System.Collections.Generic;
using Control;
using Main;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Boot: the Controller object (device link, backend, scenario registry, hand movement) and the ConnectionMonitor.
    /// </summary>
    public static class BootScene
    {
        public static void Build()
        {
            var controller = Obj("Controller");
            controller.AddComponent<Controller>();
            controller.AddComponent<DataFromMatlab>();
            controller.AddComponent<DataToMatlab>();
            controller.AddComponent<MatlabCommunication>();
            controller.AddComponent<ResourceLoader>();
            Add<DatabaseConnection>(controller, ("serverUrl", Scenes.ServerUrl));
            // The overlay starts inactive under Controller, and only its Loading... label is
            // built.
            var overlay = Obj("LoadingOverlay", controller, false);
            Text("Text", overlay, "Loading...");
            Add<ConnectionTimeoutHandler>(controller, ("loadingOverlay", overlay), ("timeoutPopupPrefab", TimeoutPopup()));
            controller.AddComponent<ScenarioInformation>();
            controller.AddComponent<ScenarioLoader>();
            controller.AddComponent<HandMovementScript>();

            Add<ConnectionMonitor>(Obj("ConnectionMonitor"), ("disconnectionPopupPrefab", SensorPopup()));
        }

        /// <summary>The popup a failed assessment upload shows: Retry sends again, Discard closes it.</summary>
        static GameObject TimeoutPopup()
        {
            var popup = EngineHost.CreatePrefab("TimeoutPopup");
            Text("Message", popup, "The server could not be reached.");
            Button("Retry", popup);
            Button("Discard", popup);
            return popup;
        }

        static GameObject SensorPopup()
        {
            var popup = EngineHost.CreatePrefab("SensorDisconnectPopup");
            Text("Title", popup, "Sensor disconnected");
            var icon = Image("SensorIcon", popup);
            var name = Text("SensorName", popup);
            var exclamation = Image("Exclamation", popup).gameObject;
            // The exclamation icon starts hidden.
            exclamation.SetActive(false);
            // Icon order Master, UpperArm, Forearm, Pad matches the sensor order MainPanel uses
            // for DeviceStatus.
            var icons = new List<Sprite> { Sprite("Master"), Sprite("UpperArm"), Sprite("Forearm"), Sprite("Pad") };
            Add<SensorDisconnectPopup>(popup, ("sensorIconDisplay", icon), ("sensorNameText", name),
                ("exclamationIcon", exclamation), ("sensorIcons", icons));
            return popup;
        }
    }
}
