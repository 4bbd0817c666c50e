using System;
using UnityEngine;

namespace Control
{
    /// <summary>
    /// Maps the hand position from the range of motion of the current device mode to -1..1 on both
    /// axes. The range is kept per mode in PlayerPrefs.
    /// </summary>
    public class HandMovementScript : MonoBehaviour
    {
        private const float DefaultMin = -0.3f;
        private const float DefaultMax = 0.3f;

        /// <summary>
        /// Time constant in seconds of the low-pass filter behind filteredPosition.
        /// </summary>
        [SerializeField] private float _filterTime = 0.05f;

        [NonSerialized] public Vector2 normalizedPosition;
        [NonSerialized] public Vector3 filteredPosition;

        private Vector2 _min = new Vector2(DefaultMin, DefaultMin);
        private Vector2 _max = new Vector2(DefaultMax, DefaultMax);

        void Awake()
        {
            LocationPointer.handMovementScript = this;
        }

        void Start()
        {
            UpdateValues();
        }

        void Update()
        {
            Vector3 hand = LocationPointer.dataFromMatlab.handPosition;
            normalizedPosition = new Vector2(Normalize(hand.x, _min.x, _max.x), Normalize(hand.y, _min.y, _max.y));
            // First-order low-pass: each frame moves the output a share 1 - e^(-dt / T) of the way.
            float share = 1f - Mathf.Exp(-Time.deltaTime / _filterTime);
            filteredPosition += ((Vector3)normalizedPosition - filteredPosition) * share;
        }

        /// <summary>
        /// Loads the range stored for LocationPointer.dataToMatlab.deviceMode, or the default.
        /// </summary>
        public void UpdateValues()
        {
            string prefix = KeyPrefix();
            _min = new Vector2(PlayerPrefs.GetFloat(prefix + "MinX", DefaultMin), PlayerPrefs.GetFloat(prefix + "MinY", DefaultMin));
            _max = new Vector2(PlayerPrefs.GetFloat(prefix + "MaxX", DefaultMax), PlayerPrefs.GetFloat(prefix + "MaxY", DefaultMax));
        }

        /// <summary>
        /// Uses and stores the range for the current device mode.
        /// </summary>
        public void SetRange(Vector2 min, Vector2 max)
        {
            _min = min;
            _max = max;
            string prefix = KeyPrefix();
            PlayerPrefs.SetFloat(prefix + "MinX", min.x);
            PlayerPrefs.SetFloat(prefix + "MinY", min.y);
            PlayerPrefs.SetFloat(prefix + "MaxX", max.x);
            PlayerPrefs.SetFloat(prefix + "MaxY", max.y);
            PlayerPrefs.Save();
        }

        private static string KeyPrefix()
        {
            return "ROM_" + LocationPointer.dataToMatlab.deviceMode + "_";
        }

        private static float Normalize(float value, float min, float max)
        {
            return 2f * (value - min) / (max - min) - 1f;
        }
    }
}
