/*
 * Assembles the outgoing 35-float packet for the external program. Most slots are constants, while
 * device mode, arm, joint, patient size and status come from public fields that other code sets.
 * MatlabCommunication's sending thread calls GetByteDataArray about every 20 ms, so changes made
 * through SetMovement or the public fields appear in the next packet. Each DeviceMode is
 * translated into two separate codes by GetCorrectManualMode and GetCorrectDeviceMode. In Awake
 * the component stores itself on LocationPointer.
 */
using UnityEngine;
using System.Text;
using System;
using Control.ROM;
using Assessmnets.Reaching;


namespace Control
{
    public class DataToMatlab : MonoBehaviour
    {
        /// <summary>
        /// Must equal the number of entries in GetDataArray, currently 35. The byte buffer is sized
        /// from this value, so a longer array would overrun it and a shorter one would leave zero
        /// bytes at the end.
        /// </summary>
        private const int NumSendFloats = 35;
        private const float RndNameTag = 0f;
        private const float TerminateSession = 0f;
        [NonSerialized] public DeviceMode deviceMode = DeviceMode.None;
        [NonSerialized] public SelectedArm selectedArm;
        [NonSerialized] public JointType jointOfInterest = JointType.None;

        /// <summary>
        /// Starts at 1 and is sent in slot 31 of every packet.
        /// </summary>
        [NonSerialized] public float unityStatus = 1;
        [NonSerialized] public float initializationStatus;
        [NonSerialized] public float patientHeight;
        [NonSerialized] public float patientWeight;

        private const float ScaleFactorX = 0.001f;
        private const float ScaleFactorY = 0.001f;
        private const float CurrentSceneID = 103;
        private const float CenterPointPositionOffsetX = 0;
        private const float CenterPointPositionOffsetY = 0;
        private const float CenterPointPositionOffsetZ = 0;
        private const float CenterPointOrientationOffset = 0;
        private const float TargetPositionX = 0;
        private const float TargetPositionY = 0;
        private const float TargetPositionZ = 0;
        private const float ControlSignal1 = 0;
        private const float ControlSignal2 = 0;
        private const float ControlSignal3 = 0;
        private const float ControlSignal4 = 0;
        private const float ControlSignal5 = 0;
        private const float GameVariable1 = 0;
        private const float GameVariable2 = 0;
        private const float GameVariable3 = 0;
        private const float GameVariable4 = 0;
        private const float GameVariable5 = 0;
        private const float LoggingEnabled = 0;
        private const float GameState = 0;
        private const float GameScore = 0;
        private const float Reserve1 = 0;
        private const float Reserve2 = 0;

        void Awake()
        {
            LocationPointer.dataToMatlab = this;
        }
        /// <summary>
        /// True only for VerticalBimanual. Every other mode, including PadBimanual, returns false.
        /// </summary>
        public bool IsForceUsed()
        {
            return deviceMode == DeviceMode.VerticalBimanual;
        }

        /// <summary>
        /// Returns 140 bytes, four per float, in the order of GetDataArray. BitConverter uses this
        /// machine's byte order, so the receiver must read the floats in that same order.
        /// </summary>
        public byte[] GetByteDataArray()
        {
            /* Convert binary data into a byte array and return */

            // Get data as floats in an arrya format
            float[] dataArray = GetDataArray();

            // Allocate bytes for byte array of the floats from data array
            byte[] buffer = new byte[4 * NumSendFloats];

            for (int i = 0; i < dataArray.Length; i++)
            {
                byte[] tempBuffer = BitConverter.GetBytes(dataArray[i]);

                for (int j = 0; j < 4; j++)
                {
                    // Float i fills bytes 4i to 4i+3. For example, patientHeight at i = 2 occupies
                    // bytes 8 to 11.
                    buffer[(i) * 4 + j] = tempBuffer[j];
                }
            }
            return buffer;
        }

        /// <summary>
        /// Each entry's position in this array is its slot in the packet, so moving an entry
        /// changes which value the receiver reads there. Enum and int entries are converted to
        /// float implicitly, so a code of -1 arrives as -1.0f.
        /// </summary>
        float[] GetDataArray()
        {
            float[] returnData = {
                initializationStatus,
                RndNameTag,
                patientHeight,
                patientWeight,
                CenterPointPositionOffsetX,
                CenterPointPositionOffsetY,
                CenterPointPositionOffsetZ,
                TargetPositionX,
                TargetPositionY,
                TargetPositionZ,
                GetCorrectManualMode(deviceMode),
                GetCorrectDeviceMode(deviceMode),
                (int)jointOfInterest,
                CenterPointOrientationOffset,
                ControlSignal1,
                ControlSignal2,
                ControlSignal3,
                ScaleFactorX,
                ScaleFactorY,
                CurrentSceneID,
                ControlSignal4,
                ControlSignal5,
                GameVariable1,
                GameVariable2,
                GameVariable3,
                GameVariable4,
                GameVariable5,
                LoggingEnabled,
                GameState,
                GameScore,
                unityStatus,
                (int)selectedArm,
                Reserve1,
                Reserve2,
                TerminateSession
            };

            return returnData;
        }
        /// <summary>
        /// Copies the three selections from the settings. The sending thread picks them up on its
        /// next pass.
        /// </summary>
        public void SetMovement(MovementSettings movementSettings)
        {
            deviceMode = movementSettings.deviceModeValue;
            selectedArm = movementSettings.selectedArmValue;
            jointOfInterest = movementSettings.jointTypeValue;
        }

        /// <summary>
        /// Maps a mode to a hand-count code: -1 for None, 0 for the unimanual, joint and support
        /// modes, and 1 for the two bimanual modes. Combined with GetCorrectDeviceMode, PadBimanual
        /// is sent as manual 1 and device 2.
        /// </summary>
        int GetCorrectManualMode(DeviceMode mode)
        {

            switch (mode)
            {
                case DeviceMode.None:
                    return -1;
                case DeviceMode.PadUnimanual:
                    return 0;
                case DeviceMode.VerticalUnimanual:
                    return 0;
                case DeviceMode.JointMode:
                    return 0;
                case DeviceMode.SupportSphere:
                    return 0;
                case DeviceMode.PadBimanual:
                    return 1;
                case DeviceMode.VerticalBimanual:
                    return 1;
                default:
                    // Any unlisted value is logged and sent as 0, the same code the unimanual
                    // modes use.
                    Debug.LogError(string.Format("{0} is not a valid mode", mode));
                    return 0;
            }
        }
        /// <summary>
        /// Maps a mode to a device code that ignores hand count: the vertical modes give 0, the pad
        /// modes 2, SupportSphere 3, JointMode 4 and None -1.
        /// </summary>
        int GetCorrectDeviceMode(DeviceMode mode)
        {
            switch (mode)
            {
                case DeviceMode.None:
                    return -1;
                case DeviceMode.VerticalUnimanual:
                    return 0;
                case DeviceMode.VerticalBimanual:
                    return 0;
                case DeviceMode.PadUnimanual:
                    return 2;
                case DeviceMode.PadBimanual:
                    return 2;
                case DeviceMode.SupportSphere:
                    return 3;

                case DeviceMode.JointMode:
                    return 4;

                default:
                    Debug.LogError(string.Format("{0} is not a valid mode", mode));
                    return 0;
            }
        }
    }
}
