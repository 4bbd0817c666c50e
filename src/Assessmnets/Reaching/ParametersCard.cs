/*
 * Fills a results card for a reaching stage through localized string events. The caller picks a
 * title key for the stage and a key that labels the values as current or averaged. SetValues then
 * pushes the eight scores of a ReachingEstimation into their own text fields. Each value is passed
 * as the single format argument of its string, followed by a refresh.
 */
using UnityEngine;
using UnityEngine.Localization.Components;

namespace Assessmnets.Reaching
{
    public class ParametersCard : MonoBehaviour
    {
        [SerializeField] 
        private LocalizeStringEvent _stageName;
        [SerializeField] 
        private LocalizeStringEvent _valueType;

        [SerializeField] 
        private LocalizeStringEvent _performanceValue;
        [SerializeField] 
        private LocalizeStringEvent _optimalityValue;
        [SerializeField] 
        private LocalizeStringEvent _velocityValue;
        [SerializeField] 
        private LocalizeStringEvent _deviationValue;
        [SerializeField] 
        private LocalizeStringEvent _smoothnessValue;
        [SerializeField] 
        private LocalizeStringEvent _supportValue;
        [SerializeField] 
        private LocalizeStringEvent _movementTimeValue;
        [SerializeField] 
        private LocalizeStringEvent _mqiValue;

        [SerializeField]
        private GameObject[] _valueTexts = new GameObject[] {};
        
        private const string VALUE_TYPE_CURRENT_KEY = "Reaching_Values_Current";
        private const string VALUE_TYPE_AVERAGE_KEY = "Reaching_Values_Average";

        public void SetValueType(bool setCurrentStage)
        {
            // True selects the current-stage label, and false selects the average label.
            var key = setCurrentStage ? VALUE_TYPE_CURRENT_KEY : VALUE_TYPE_AVERAGE_KEY;
            _valueType.SetEntry(key);
        }

        public void SetStageName(ReachingStages mode)
        {
            string nameKey = "";

            switch (mode)
            {
                case ReachingStages.BimanualPad: 
                    nameKey = "Bimeo_Mode_Bimanual_Pad";
                    break;
                case ReachingStages.UnimanualPad: 
                    nameKey = "Bimeo_Mode_Unimanual_Pad";
                    break;
                case ReachingStages.BimanualVertical: 
                    nameKey = "Bimeo_Mode_Bimanual_Vertical";
                    break;
                case ReachingStages.UnimanualVertical: 
                    nameKey = "Bimeo_Mode_Unimanual_Vertical";
                    break;
                // Any stage not listed logs a warning and builds a key from the enum name. That
                // key shows only if the string table has a matching entry.
                default:
                    Debug.LogWarning($"Reaching stage '{mode}' not localized. Using enum name as fallback key.");
                    nameKey = $"Reaching_Stage_Fallback_{mode}"; // Fallback
                    break;
            }
            _stageName.SetEntry(nameKey);
        }

        public void SetValues(ReachingEstimation estimation)
        {
            // Each score goes to its own field, and movement time and MQI are included beside the
            // six component scores.
            SetValue(_performanceValue, estimation.performance);
            SetValue(_optimalityValue, estimation.optimality);
            SetValue(_velocityValue, estimation.velocity);
            SetValue(_deviationValue, estimation.deviation);
            SetValue(_smoothnessValue, estimation.smoothness);
            SetValue(_supportValue, estimation.support);
            SetValue(_movementTimeValue, estimation.movementTime);
            SetValue(_mqiValue, estimation.MQI);
        }

        private static void SetValue(LocalizeStringEvent valueText, float value)
        {
            // Replaces any earlier arguments with just this value. RefreshString makes the text
            // re-render with it instead of waiting for a locale change.
            valueText.StringReference.Arguments = new object[] { value };
            valueText.RefreshString();
        }
    }
}
