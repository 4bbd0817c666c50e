/*
 * Holds the latest values unpacked from one incoming 54-float packet and exposes them as public
 * fields for other code to read. MatlabCommunication's receiving thread calls StoreData after each
 * datagram, so every field is overwritten from that background thread while other code reads it.
 * In Awake the component stores itself on LocationPointer, which is how readers reach it.
 */
using UnityEngine;
using Assessmnets.Reaching;
using System;
using System.Text;

namespace Control
{
    public class DataFromMatlab : MonoBehaviour
    {
        [NonSerialized] public Vector3 handPosition = Vector3.zero;
        [NonSerialized] public Quaternion handRotation = Quaternion.identity;
        [NonSerialized] public Vector3 localForce = Vector3.zero;
        [NonSerialized] public Vector3 armPowerRatio = Vector3.zero;
        [NonSerialized] public Vector3 shoulderAngles = Vector3.zero;
        [NonSerialized] public Vector3 wristAngles = Vector3.zero;
        [NonSerialized] public Vector3 shoulderTorques = Vector3.zero;
        [NonSerialized] public Vector3 wristTorques = Vector3.zero;

        [NonSerialized] public AssessmentParameters assessmentParameters;

        /// <summary>
        /// Copied as received from data[0], the first slot of every packet.
        /// </summary>
        [NonSerialized] public float matlabCounter;
        [NonSerialized] public float elbowAngle;
        [NonSerialized] public float elbowTorque;
        [NonSerialized] public int sensorError;

        [NonSerialized] public SensorStatus masterSensor;
        [NonSerialized] public SensorStatus forearmSensor;
        [NonSerialized] public SensorStatus upperArmSensor;
        [NonSerialized] public SensorStatus padSensor;
        [NonSerialized] public long macAddress;
        [NonSerialized] public float padStatus;

        /// <summary>
        /// This property and the underscored fields below are filled by StoreData but not read
        /// anywhere in this class.
        /// </summary>
        int _reserve { get; set; }

        Vector3 _globalForce = Vector3.zero;
        Vector3 _globalScaledForce = Vector3.zero;
        Vector3 _localScaledForce = Vector3.zero;
        Vector2 _padPositionPoint1 = Vector2.zero;
        Vector2 _padPositionPoint2 = Vector2.zero;


        void Awake()
        {
            LocationPointer.dataFromMatlab = this;
        }

        /// <summary>
        /// Expects at least 54 values in the fixed order below. A shorter array throws
        /// IndexOutOfRangeException partway through, and the fields set before that point keep
        /// their new values. ReadData always passes exactly 54.
        /// </summary>
        public void StoreData(float[] data)
        {
            matlabCounter = data[0];
            handPosition = new Vector3(data[1], data[2], data[3]);
            // Unity's Quaternion constructor takes x, y, z, w. The packet carries w first at
            // data[4], then x, y and z in slots 5 to 7.
            handRotation = new Quaternion(data[5], data[6], data[7], data[4]);
            _globalForce = new Vector3(data[8], data[9], data[10]);
            localForce = new Vector3(data[11], data[12], data[13]);
            _globalScaledForce = new Vector3(data[14], data[15], data[16]);
            _localScaledForce = new Vector3(data[17], data[18], data[19]);
            armPowerRatio = new Vector3(data[20], data[21], data[22]);
            shoulderAngles = new Vector3(data[23], data[24], data[25]);
            elbowAngle = data[26];
            wristAngles = new Vector3(data[27], data[28], data[29]);
            shoulderTorques = new Vector3(data[30], data[31], data[32]);
            elbowTorque = data[33];
            wristTorques = new Vector3(data[34], data[35], data[36]);
            _reserve = (int)data[37];


            // Components 0 to 3 of the battery and RSSI vectors belong to the upper arm, forearm,
            // master and pad sensors, as assigned just below.
            Vector4 sensorBattery = new Vector4(data[38], data[39], data[40], data[41]);
            sensorError = (int)data[42];
            Vector4 sensorRssi = new Vector4(data[43], data[44], data[45], data[46]);

            upperArmSensor = new SensorStatus(sensorBattery[0], sensorRssi[0]);
            forearmSensor = new SensorStatus(sensorBattery[1], sensorRssi[1]);
            masterSensor = new SensorStatus(sensorBattery[2], sensorRssi[2]);
            padSensor = new SensorStatus(sensorBattery[3], sensorRssi[3]);

            // These two floats carry raw bits rather than numeric values. GetMacAddress
            // reinterprets them.
            macAddress = GetMacAddress(data[47], data[48]);

            padStatus = data[49];
            _padPositionPoint1 = new Vector2(data[50], data[51]);
            _padPositionPoint2 = new Vector2(data[52], data[53]);
        }
        /// <summary>
        /// Rebuilds a 64-bit value by reading each float's four bytes as an int instead of
        /// converting its numeric value. firstPart becomes the upper 32 bits and secondPart the
        /// lower 32.
        /// </summary>
        private long GetMacAddress(float firstPart, float secondPart)
        {
            byte[] highBytes = BitConverter.GetBytes(firstPart);
            byte[] lowBytes = BitConverter.GetBytes(secondPart);
            int lowWord = BitConverter.ToInt32(lowBytes, 0);
            int highWord = BitConverter.ToInt32(highBytes, 0);
            // The cast to uint stops sign extension. A lowWord of -1 becomes 0xFFFFFFFF in the low
            // half, instead of filling all 64 bits with ones and hiding the high word.
            return ((long)highWord << 32) | (uint)lowWord;
        }
    }
}
