using UnityEngine;
using UnityEngine.UI;

namespace Main.Reporting
{
    /// <summary>
    /// Allow more control of the chart generated at runtime by <see cref="CurrentReport"/>
    /// </summary>
    public class PostChartGeneration : MonoBehaviour
    {
        /// <summary>
        /// When set, the first child's DataRect is kept switched off.
        /// </summary>
        [SerializeField] private bool _enableDataRectDeactivation;
        [SerializeField] private bool _enableScrollTillEnd;
        /// <summary>
        /// Set only when deactivation is enabled. After that, Update re-checks every frame, so a
        /// DataRect that becomes active again is switched off again.
        /// </summary>
        private bool _disableDrawRect;  // To manipulate the Draw Rectangle on Awake

        /// <summary>
        /// Cached after the first successful lookup. It is searched again if it is null or
        /// destroyed.
        /// </summary>
        private GameObject _dataRectObject; // "DataRect" object below the first child

        private void Awake()
        {
            // Runs in Awake. If there are no children yet, Update repeats the lookup until the
            // chart exists.
            PostGenerationDelay();
        }

        /// <summary>
        /// Applies the configured changes to the generated chart
        /// </summary>
        public void PostGenerationDelay()
        {
            // Turn off the data rectangle
            if (_enableDataRectDeactivation)
            {
                _disableDrawRect = true;
                DrawRectDisabler();
            }

            if (_enableScrollTillEnd)
            {
                ScrollChartTillEnd();
            }
        }

        private void Update()
        {
            DrawRectDisabler();
        }
        
        private void DrawRectDisabler()
        {
            if (_disableDrawRect)
            {
                if(_dataRectObject == null || _dataRectObject.activeSelf)
                {
                    if (_dataRectObject == null && transform.childCount > 0)
                    {
                        // Once a child exists, the first child must contain a direct child named
                        // "DataRect". Otherwise Find returns null and .gameObject throws.
                        _dataRectObject = transform.GetChild(0).Find("DataRect").gameObject;
                    }

                    if (_dataRectObject != null && _dataRectObject.activeSelf)
                    {
                        _dataRectObject.SetActive(false);
                    }
                }
            }
        }
        
        private void ScrollChartTillEnd()
        {
            // Acts only when the direct parent has a ScrollRect. Without one, nothing changes.
            var scrollView = transform.parent.GetComponent<ScrollRect>();

            if (scrollView != null)
            {
                // The scroll position is set once, here, and is not kept at the end afterwards.
                scrollView.horizontalNormalizedPosition = 1; // Position cursor at the rightmost
            }
        }
        
    }
}
