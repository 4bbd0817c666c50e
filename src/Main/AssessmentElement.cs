/*
 * Pairs an assessment kind with an icon index, and maps the kind to a display name and, for
 * Reaching only, to a scene name.
 */
using Control;
using UnityEngine;

namespace Main
{
    public class AssessmentElement
    {
        public Assessments assessment;
        public int imageIndex;
        public string GetName()
        {
            switch (assessment)
            {
                case Assessments.Reaching:
                    return "Reaching";
                case Assessments.Tracking:
                    return "Tracking";
                case Assessments.Tremor:
                    return "Tremor";
                default:
                    // Enum values not listed here log an error and fall back to "UNKNOWN" instead
                    // of throwing.
                    Debug.LogError($"Assessmnet was {assessment}.");
                    return "UNKNOWN";
            }
        }

        public string GetScene()
        {
            if (assessment == Assessments.Reaching)
                return SceneNames.Reaching;
            // Every kind except Reaching has no scene here, so Tracking and Tremor also log and
            // return "UNKNOWN".
            Debug.LogError($"Assessmnet was {assessment}.");
            return "UNKNOWN";
        }

        public AssessmentElement(Assessments assessment, int imageIndex)
        {
            this.assessment = assessment;
            this.imageIndex = imageIndex;
        }
    }
}
