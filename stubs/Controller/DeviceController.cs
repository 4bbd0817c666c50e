// Stand-in for the device controller program: its state, the packet it sends and the packet it reads; see README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Controller
{
    /// <summary>
    /// Device state set by typed commands. BuildPacket gives the 54 floats DataFromMatlab.StoreData
    /// reads; ReadAppPacket decodes the 35 floats of DataToMatlab.GetDataArray.
    /// </summary>
    public class DeviceController
    {
        public const int PacketFloats = 54;
        public const int AppPacketFloats = 35;

        /// <summary>Names of the app's packet fields, in GetDataArray order.</summary>
        public static readonly string[] AppFieldNames =
        {
            "initializationStatus", "RndNameTag", "patientHeight", "patientWeight",
            "CenterPointPositionOffsetX", "CenterPointPositionOffsetY", "CenterPointPositionOffsetZ",
            "TargetPositionX", "TargetPositionY", "TargetPositionZ",
            "manualMode", "deviceMode", "jointOfInterest", "CenterPointOrientationOffset",
            "ControlSignal1", "ControlSignal2", "ControlSignal3", "ScaleFactorX", "ScaleFactorY", "CurrentSceneID",
            "ControlSignal4", "ControlSignal5",
            "GameVariable1", "GameVariable2", "GameVariable3", "GameVariable4", "GameVariable5",
            "LoggingEnabled", "GameState", "GameScore", "unityStatus", "selectedArm",
            "Reserve1", "Reserve2", "TerminateSession"
        };

        /// <summary>
        /// Packet slot of each sensor's battery, by the app's sensor index (0 master, 1 upper arm,
        /// 2 forearm, 3 pad); the packet itself orders them upper arm, forearm, master, pad.
        /// The RSSI slot is 5 floats later.
        /// </summary>
        private static readonly int[] BatterySlot = { 40, 38, 39, 41 };

        private readonly object _lock = new object();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly float[] _state = new float[PacketFloats];
        private float[] _lastAppPacket;

        private float _moveFromX, _moveFromY, _moveToX, _moveToY;
        private double _moveStart, _moveSeconds;
        private bool _moving;

        /// <summary>A healthy device: all arm sensors and the pad on, batteries full, strong signal.</summary>
        public DeviceController()
        {
            _state[4] = 1f; // rotation w (identity)
            _state[42] = 16f; // sensorError 16: all three arm sensors detected
            _state[49] = 1f; // padStatus 1: pad detected
            for (int i = 0; i < 4; i++)
            {
                _state[BatterySlot[i]] = 100f;
                _state[BatterySlot[i] + 5] = 220f;
            }
        }

        /// <summary>The next 54-float packet; slot 0 counts packets, a move in progress advances the hand.</summary>
        public float[] BuildPacket()
        {
            lock (_lock)
            {
                AdvanceMove();
                _state[0]++;
                return (float[])_state.Clone();
            }
        }

        /// <summary>Applies one typed command; false when it is not understood.</summary>
        public bool Apply(string command)
        {
            string[] p = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0)
            {
                return false;
            }
            lock (_lock)
            {
                switch (p[0])
                {
                    case "hand" when p.Length == 4 && Floats(p, out float[] h):
                        _moving = false;
                        Array.Copy(h, 0, _state, 1, 3);
                        return true;
                    case "move" when p.Length == 4 && Floats(p, out float[] m):
                        AdvanceMove();
                        _moveFromX = _state[1];
                        _moveFromY = _state[2];
                        _moveToX = m[0];
                        _moveToY = m[1];
                        _moveSeconds = m[2];
                        _moveStart = _clock.Elapsed.TotalSeconds;
                        _moving = true;
                        return true;
                    case "ratio" when p.Length == 2 && Floats(p, out float[] r):
                        _state[20] = r[0];
                        return true;
                    case "sensors" when p.Length == 3 && Floats(p, out float[] s):
                        _state[42] = (int)s[0];
                        _state[49] = s[1];
                        return true;
                    case "battery" when p.Length == 3 && Floats(p, out float[] b) && Sensor(b[0]):
                        _state[BatterySlot[(int)b[0]]] = b[1];
                        return true;
                    case "rssi" when p.Length == 3 && Floats(p, out float[] q) && Sensor(q[0]):
                        _state[BatterySlot[(int)q[0]] + 5] = q[1];
                        return true;
                    case "mac" when p.Length == 2 && long.TryParse(p[1].Replace(":", "").Replace("-", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long mac):
                        // Raw bit patterns: high 32 bits in slot 47, low 32 bits in slot 48.
                        _state[47] = BitConverter.Int32BitsToSingle((int)(mac >> 32));
                        _state[48] = BitConverter.Int32BitsToSingle((int)mac);
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Decodes an app datagram (missing floats read 0) and returns "name = value" for each field
        /// that differs from the previous datagram; every field on the first one.
        /// </summary>
        public List<string> ReadAppPacket(byte[] datagram, int length)
        {
            float[] values = new float[AppPacketFloats];
            Buffer.BlockCopy(datagram, 0, values, 0, Math.Min(length, AppPacketFloats * 4));
            List<string> changed = new List<string>();
            for (int i = 0; i < AppPacketFloats; i++)
            {
                if (_lastAppPacket == null || !_lastAppPacket[i].Equals(values[i]))
                {
                    changed.Add(AppFieldNames[i] + " = " + values[i].ToString(CultureInfo.InvariantCulture));
                }
            }
            _lastAppPacket = values;
            return changed;
        }

        /// <summary>Brings the hand to where a move in progress has it now.</summary>
        private void AdvanceMove()
        {
            if (_moving)
            {
                double t = _moveSeconds <= 0 ? 1 : Math.Min(1, (_clock.Elapsed.TotalSeconds - _moveStart) / _moveSeconds);
                _state[1] = (float)(_moveFromX + (_moveToX - _moveFromX) * t);
                _state[2] = (float)(_moveFromY + (_moveToY - _moveFromY) * t);
                _moving = t < 1;
            }
        }

        private static bool Floats(string[] parts, out float[] values)
        {
            values = new float[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i - 1]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Sensor(float index)
        {
            return index == 0 || index == 1 || index == 2 || index == 3;
        }
    }
}
