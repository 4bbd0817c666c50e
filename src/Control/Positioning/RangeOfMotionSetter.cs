using System;
using UnityEngine;
using UnityEngine.UI;

namespace Control.Positioning
{
    /// <summary>
    /// While active, records the smallest and largest hand x and y. Forward stores that range for
    /// the current device mode; back leaves the stored range as it was.
    /// </summary>
    public class RangeOfMotionSetter : MonoBehaviour
    {
        [SerializeField] private Button backButton;
        [SerializeField] private Button forwardButton;

        private Vector2 _min;
        private Vector2 _max;

        /// <summary>
        /// Replaces earlier listeners, so calling it again only changes the callbacks.
        /// </summary>
        public void SetupObject(Action back, Action forward)
        {
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(() => back());
            forwardButton.onClick.RemoveAllListeners();
            forwardButton.onClick.AddListener(() => Forward(forward));
        }

        void OnEnable()
        {
            _min = new Vector2(float.MaxValue, float.MaxValue);
            _max = new Vector2(float.MinValue, float.MinValue);
        }

        void Update()
        {
            Vector3 hand = LocationPointer.dataFromMatlab.handPosition;
            _min = new Vector2(Mathf.Min(_min.x, hand.x), Mathf.Min(_min.y, hand.y));
            _max = new Vector2(Mathf.Max(_max.x, hand.x), Mathf.Max(_max.y, hand.y));
        }

        /// <summary>
        /// A range without extent on either axis (no movement recorded) is not stored.
        /// </summary>
        private void Forward(Action forward)
        {
            if (_max.x - _min.x > 0 && _max.y - _min.y > 0)
                LocationPointer.handMovementScript.SetRange(_min, _max);
            forward();
        }
    }
}
