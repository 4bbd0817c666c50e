using System;
using UnityEngine;

namespace Control
{
    /// <summary>
    /// Records what kind of scene is loaded on top of the menu.
    /// </summary>
    public class ScenarioLoader : MonoBehaviour
    {
        [NonSerialized] public TherapyScenarios currentScenario;
        [NonSerialized] public bool isAssessment;

        void Awake()
        {
            LocationPointer.scenarioLoader = this;
        }

        /// <summary>
        /// Marks the loaded scene as an assessment, so no therapy scenario is current.
        /// </summary>
        public void SetAssessment()
        {
            isAssessment = true;
            currentScenario = TherapyScenarios.None;
        }
    }
}
