using System;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace Control
{
    public class ScenarioInformation : MonoBehaviour
    {
        private const string UnknownScenario = "Scenario_Unknown";

        void Awake()
        {
            LocationPointer.scenarioInformation = this;
        }

        /// <summary>
        /// Returns the table text of "Scenario_" plus the member name. A value that is not a member,
        /// or a member without an entry, gives the key "Scenario_Unknown" itself.
        /// </summary>
        public static string GetLocalizedScenarioName(TherapyScenarios scenario)
        {
            if (!Enum.IsDefined(typeof(TherapyScenarios), scenario))
                return UnknownScenario;
            string name = LocalizationSettings.StringDatabase.GetTable("BimeoLanguagesTable")
                ?.GetEntry("Scenario_" + scenario)?.GetLocalizedString();
            return name ?? UnknownScenario;
        }
    }
}
