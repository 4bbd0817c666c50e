/*
 * These tests check how the app shows sensor and initialization state, and how it exchanges device
 * packets. In DeviceTests, Store applies text commands to a DeviceController, hands the packet it
 * builds straight to the incoming data object, and steps one frame; the tests then read sprites,
 * texts and banner colours. Time passes only through simulated frames, so asserts at 0.9 s and 1.1
 * s pin a delay of about one second. DeviceLinkTests instead uses real loopback UDP sockets on
 * fixed ports, and runs in a collection of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Control;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// <summary>Sensor status, connection monitor, device initialization.</summary>
    public class DeviceTests : EngineTest
    {
        /// <summary>
        /// Red marks an off device or a mismatching arm, and Grey an uninitialized device, as the
        /// asserts below show.
        /// </summary>
        private static readonly Color Red = new Color32(186, 26, 26, 255), Grey = new Color32(86, 96, 102, 255);
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so every test starts with a fresh
        /// controller; commands still add up across the Store calls within one test.
        /// </summary>
        private readonly Controller.DeviceController _device = new Controller.DeviceController();

        [Fact]
        public void SensorIconsAndBannerFollowTheSensors()
        {
            // OpenPatient starts the backend, boots, logs in and opens the Main panel of the first
            // patient.
            OpenPatient();
            // Before any packet is stored, the master sensor shows NoSignal and its signal icon is
            // hidden.
            Assert.Equal(("NoSignal", false), Icons("Master"));
            Assert.Equal("Device off", TextOf("Canvas/Main/InitializationStatus/Text"));
            Assert.Equal(Red, Banner());

            // Index 0 is the master and index 1 the upper arm. Battery 50 shows as Battery4 and
            // battery 10 as Battery0; rssi 180 shows as Signal1 and rssi 206 as Signal3.
            Store("battery 0 50", "rssi 0 180", "battery 1 10", "rssi 1 206");
            Assert.Equal(("LoadingSignal", false), Icons("Master"));
            // The loading icon still shows after 0.9 s, and the real icons show after 1.1 s, so
            // the loading phase ends between the two.
            Run(0.9f);
            Assert.Equal(("LoadingSignal", false), Icons("Master"));
            Assert.Equal("Sensors syncing", TextOf("Canvas/Main/InitializationStatus/Text"));
            Run(0.2f);
            Assert.Equal(("Battery4", true), Icons("Master"));
            Assert.Equal("Signal1", Image("Master/Signal").sprite.name);
            Assert.Equal(("Battery0", true), Icons("UpperArm"));
            Assert.Equal("Signal3", Image("UpperArm/Signal").sprite.name);
            Assert.Equal("Device not initialized", TextOf("Canvas/Main/InitializationStatus/Text"));
            Assert.Equal(Grey, Banner());

            // Code 24 leaves out the upper arm; the pad alone does not turn the device off.
            Store("sensors 24 1");
            // The upper-arm icons reset within the very frame Store runs, while the banner below
            // changes only after further frames.
            Assert.Equal(("NoSignal", false), Icons("UpperArm"));
            Assert.Equal(("Battery4", true), Icons("Master"));
            Run(0.1f);
            Assert.Equal("Device off", TextOf("Canvas/Main/InitializationStatus/Text"));
            Assert.Equal(Red, Banner());
            // With code 16 and a second value of 0, the pad shows NoSignal, yet the banner goes
            // back to not initialized instead of Device off.
            Store("sensors 16 0");
            Run(1.1f);
            Assert.Equal(("NoSignal", false), Icons("Pad"));
            Assert.Equal("Device not initialized", TextOf("Canvas/Main/InitializationStatus/Text"));
        }

        [Fact]
        public void MonitorPausesOnArmSensorLossInAnAssessment()
        {
            // Boot stops at the Login panel, and Store with no commands stores the controller's
            // unchanged packet.
            Boot();
            Store();
            // Reaching is loaded additively, so its canvas sits alongside the booted scene; Run
            // lets the load finish before the first check.
            SceneManager.LoadSceneAsync(SceneNames.Reaching, LoadSceneMode.Additive);
            Run(0.1f);
            Assert.Null(EngineHost.Find("ReachingCanvas/SensorDisconnectPopup(Clone)"));

            // As in the first test, code 16 with 0 raises no popup.
            Store("sensors 16 0");
            Assert.Null(EngineHost.Find("ReachingCanvas/SensorDisconnectPopup(Clone)"));

            Store("sensors 24 1");
            // The popup appears within the single frame Store runs.
            var popup = EngineHost.Find("ReachingCanvas/SensorDisconnectPopup(Clone)");
            Assert.True(popup.activeSelf);
            Assert.Equal("Upper Arm", TextOf("ReachingCanvas/SensorDisconnectPopup(Clone)/SensorName"));
            Assert.Equal("UpperArm", popup.transform.Find("SensorIcon").GetComponent<Image>().sprite.name);
            Assert.True(popup.transform.Find("Exclamation").gameObject.activeSelf);

            // Paused: another drop is not reported, and the popup stays until all three are back.
            Store("sensors 20 1");
            Assert.True(popup.activeSelf);
            Assert.Equal("Upper Arm", TextOf("ReachingCanvas/SensorDisconnectPopup(Clone)/SensorName"));
            // Code 16 with 0 counts as all sensors being back here, even though the pad icon shows
            // NoSignal under the same code.
            Store("sensors 16 0");
            Assert.False(popup.activeSelf);

            // A later drop reuses the same popup object, which now names the master.
            Store("sensors 0 1");
            Assert.True(popup.activeSelf);
            Assert.Equal("Master", TextOf("ReachingCanvas/SensorDisconnectPopup(Clone)/SensorName"));
        }

        [Fact]
        public void InitializationShowsTheArmVideoSavesTheToggleAndInitializes()
        {
            OpenPatient();
            Store();
            // The 1.1 s of frames gets past the loading phase, so the Initialize button is live.
            Run(1.1f);
            // The arm is set before the click, because the clip is chosen from it: Left gives
            // LeftArmInitialization.
            LocationPointer.dataToMatlab.selectedArm = SelectedArm.Left;
            Do("click Canvas/Main/Navigation/Initialize");
            Assert.Equal("LeftArmInitialization", EngineHost.Find("Canvas/InitializationHand/Video").GetComponent<VideoPlayer>().clip.name);
            Assert.False(EngineHost.Find("Canvas/InitializationHand/DontShow").GetComponent<Toggle>().isOn);

            Do("toggle Canvas/InitializationHand/DontShow on");
            // The toggle is written to PlayerPrefs.json in this test's private DataPath as soon as
            // it is flipped.
            Assert.Contains("\"HandInitializationToggle\":1", File.ReadAllText(Path.Combine(DataPath, "PlayerPrefs.json")));
            Do("click Canvas/InitializationHand/Next");
            Do("click Canvas/InitializationMaster/Back");
            // Going back to the hand panel shows the toggle restored from the saved preference.
            Assert.True(EngineHost.Find("Canvas/InitializationHand/DontShow").GetComponent<Toggle>().isOn);
            Run(1f);
            Do("click Canvas/InitializationHand/Next");

            // Initialize sets the status to 1 and disables the button. The status is still 1 after
            // 2.9 s and is 2 after 3.1 s, so the step takes about 3 s and then returns to Main.
            Do("click Canvas/InitializationMaster/Initialize");
            Assert.Equal(1f, LocationPointer.dataToMatlab.initializationStatus);
            Assert.False(EngineHost.Find("Canvas/InitializationMaster/Initialize").GetComponent<Button>().interactable);
            Run(2.9f);
            Assert.Equal(1f, LocationPointer.dataToMatlab.initializationStatus);
            Run(0.2f);
            Assert.Equal(2f, LocationPointer.dataToMatlab.initializationStatus);
            Assert.True(EngineHost.Find("Canvas/Main").activeInHierarchy);
            Run(1.2f);
            // The patient's arm is the right one, so the left-arm banner is red.
            Assert.Equal("Initialized for the left arm", TextOf("Canvas/Main/InitializationStatus/Text"));
            Assert.Equal(Red, Banner());
        }

        /// <summary>Applies controller commands, stores its packet as the receiving thread would and runs a frame.</summary>
        private void Store(params string[] commands)
        {
            foreach (var command in commands)
            {
                // Asserting on Apply's result makes a rejected command fail the test, instead of
                // leaving the packet quietly unchanged.
                Assert.True(_device.Apply(command));
            }
            // StoreData is called on the test thread; the frame that follows lets the UI react to
            // the stored values.
            LocationPointer.dataFromMatlab.StoreData(_device.BuildPacket());
            EngineHost.Frame(1f / 60f);
        }

        /// <summary>
        /// Every path passed in is relative to the DeviceStatus object on the Main panel.
        /// </summary>
        private static Image Image(string path) => EngineHost.Find("Canvas/Main/DeviceStatus/" + path).GetComponent<Image>();

        /// <summary>The sensor's battery sprite and whether its signal icon shows.</summary>
        private static (string, bool) Icons(string sensor) => (Image(sensor + "/Battery").sprite.name, Image(sensor + "/Signal").enabled);

        /// <summary>
        /// The banner colour is the Image colour of the InitializationStatus object itself, not of
        /// its Text child.
        /// </summary>
        private static Color Banner() => EngineHost.Find("Canvas/Main/InitializationStatus").GetComponent<Image>().color;

    }

    /// <summary>
    /// Tests in this collection use the fixed ports 25106 and 25008, and this attribute stops them
    /// running alongside other collections.
    /// </summary>
    [CollectionDefinition("DeviceLink", DisableParallelization = true)]
    public class DeviceLinkCollection
    {
    }

    /// <summary>The device link over the real UDP ports, with the controller stand-in's device in-process.</summary>
    [Collection("DeviceLink")]
    public class DeviceLinkTests : EngineTest
    {
        [Fact]
        public void PacketsTravelBothWaysAndShortDatagramsReadZero()
        {
            // toApp is unbound and only sends. fromApp is bound to 25106 before Boot, so it can
            // catch the app's datagrams from the start.
            using var toApp = new UdpClient();
            using var fromApp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 25106));
            Boot();
            DataFromMatlab data = LocationPointer.dataFromMatlab;
            var device = new Controller.DeviceController();
            foreach (var command in new[] { "hand 0.1 -0.2 0.3", "ratio 0.4", "sensors 20 1", "battery 1 55", "rssi 2 180", "mac 1A2B8C3D4E5F" })
            {
                Assert.True(device.Apply(command));
            }
            float[] packet = device.BuildPacket();
            // These raw indexes set fields that no command covers. Index 4 is w = 0.5 and index 5
            // is x = 0.1, which reads back as Quaternion(0.1, 0, 0, 0.5) because Unity's
            // constructor takes x, y, z, w.
            packet[4] = 0.5f; // rotation w, x, y, z
            packet[5] = 0.1f;
            packet[13] = 7f; // local force z
            packet[25] = 30f; // shoulder angle z
            packet[26] = 45f; // elbow angle
            // Waiting on both the elbow angle and padStatus shows that this whole packet was
            // stored, not an earlier one.
            Assert.True(SendUntil(toApp, packet, () => data.elbowAngle == 45f && data.padStatus == 1f), "device packet not stored");
            Assert.Equal(new Vector3(0.1f, -0.2f, 0.3f), data.handPosition);
            Assert.Equal(new Quaternion(0.1f, 0f, 0f, 0.5f), data.handRotation);
            Assert.Equal(7f, data.localForce.z);
            Assert.Equal(30f, data.shoulderAngles.z);
            Assert.Equal(0.4f, data.armPowerRatio.x);
            Assert.Equal(20, data.sensorError);
            Assert.Equal(55f, data.upperArmSensor.batteryStatus);
            Assert.Equal(180f, data.forearmSensor.rssiStatus);
            // The master battery of 100 was never set by a command here, so it comes from the
            // packet as BuildPacket builds it.
            Assert.Equal(100f, data.masterSensor.batteryStatus);
            // The hex text of the mac command arrives as one 48-bit long, 0x1A2B8C3D4E5F.
            Assert.Equal(0x1A2B8C3D4E5FL, data.macAddress);

            // The app's packet: a tag in patientHeight tells ours from other senders.
            DataToMatlab toMatlab = LocationPointer.dataToMatlab;
            toMatlab.initializationStatus = 1f;
            toMatlab.deviceMode = DeviceMode.PadUnimanual;
            toMatlab.selectedArm = SelectedArm.Left;
            toMatlab.patientHeight = 181.5f;
            // The fields are checked as a subset, so the packet may carry more fields.
            // PadUnimanual and Left both read back as 2.
            var fields = device.ReadAppPacket(ReceiveTagged(fromApp), Controller.DeviceController.AppPacketFloats * 4);
            Assert.Subset(new HashSet<string>(fields), new HashSet<string>
            {
                "initializationStatus = 1", "manualMode = 0", "deviceMode = 2", "jointOfInterest = -1",
                "CurrentSceneID = 103", "unityStatus = 1", "selectedArm = 2", "TerminateSession = 0"
            });
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < 10; i++)
            {
                ReceiveTagged(fromApp);
            }
            // Ten tagged datagrams in 150–1000 ms means the app sends one roughly every 15 to 100
            // ms.
            Assert.InRange(clock.ElapsedMilliseconds, 150, 1000);

            // A datagram of only four floats: everything after them reads 0.
            float[] shortPacket = { 9999f, 0.7f, 0f, 0f };
            // The earlier packet had padStatus 1, so padStatus 0 shows that the fields past the
            // short datagram were zeroed rather than kept.
            Assert.True(SendUntil(toApp, shortPacket, () => data.matlabCounter == 9999f && data.padStatus == 0f), "short packet not stored");
            Assert.Equal(0.7f, data.handPosition.x);
            Assert.Equal(0, data.sensorError);
            Assert.Equal(0f, data.upperArmSensor.batteryStatus);
            Assert.Equal(0L, data.macAddress);
            Assert.Equal(0f, data.handRotation.w);

            // After quitting, the app sends no more packets.
            EngineHost.Quit();
            // The short sleep and the drain discard datagrams sent before the quit; then 0.3 s
            // must pass with no tagged datagram.
            System.Threading.Thread.Sleep(50);
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (fromApp.Available > 0)
            {
                fromApp.Receive(ref from);
            }
            Assert.Null(ReceiveTagged(fromApp, 0.3));
        }

        /// <summary>Sends the floats every 20 ms (the first datagram is not stored) until the condition holds.</summary>
        private static bool SendUntil(UdpClient client, float[] floats, Func<bool> until)
        {
            // BlockCopy copies the raw 4-byte floats in the machine's byte order, which is how the
            // app reads them back.
            var bytes = new byte[floats.Length * 4];
            Buffer.BlockCopy(floats, 0, bytes, 0, bytes.Length);
            var end = DateTime.UtcNow.AddSeconds(3);
            // The condition is checked before each send, so nothing is sent if it already holds;
            // after 3 s the loop gives up, and the final check gives the result.
            while (!until() && DateTime.UtcNow < end)
            {
                client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 25008));
                System.Threading.Thread.Sleep(20);
            }
            return until();
        }

        /// <summary>The next datagram of ours (tagged in patientHeight), or null after the given seconds.</summary>
        private static byte[] ReceiveTagged(UdpClient client, double seconds = 2)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                // Polling Available keeps Receive from blocking past the deadline.
                if (client.Available == 0)
                {
                    System.Threading.Thread.Sleep(1);
                    continue;
                }
                byte[] datagram = client.Receive(ref from);
                // A datagram needs 12 bytes for the float at byte 8 to be read. Untagged datagrams
                // are dropped and the wait goes on.
                if (datagram.Length >= 12 && BitConverter.ToSingle(datagram, 8) == 181.5f)
                {
                    return datagram;
                }
            }
            return null;
        }
    }
}
