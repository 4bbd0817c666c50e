/*
 * Builds the patient list panel template and gives its parts to PatientList by field name. The
 * parts are a search field whose edits call CallSearch, a hidden "No patients" text, a visible
 * "Loading" text, a layout object, and the button and column prefabs.
 */
using Main;
using UnityEngine.UI;
using UnityEngine;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>Patients panel (PatientList) with the patient button and column prefabs.</summary>
    public static class PatientsPanel
    {
        public static GameObject Build(GameObject canvas)
        {
            var panel = Panel("Patients");
            var list = panel.AddComponent<PatientList>();
            var search = Field("Search", panel);
            search.onValueChanged.AddPersistentListener(list, nameof(PatientList.CallSearch));
            var noPatients = Text("NoPatients", panel, "No patients").gameObject;
            // Starts hidden; PatientList receives it as _noPatientsText.
            noPatients.SetActive(false);
            Set(list,
                ("patient", PatientButtonPrefab()),
                ("patientColumn", EngineHost.CreatePrefab("PatientColumn")),
                ("_noPatientsText", noPatients),
                ("verticalPatientsLayout", Obj("PatientsLayout", panel)),
                ("searchField", search),
                ("loading", Text("Loading", panel, "Loading").gameObject));
            // Adds another ButtonController to the canvas, this one opening Register.
            NavButton("AddClinician", panel, canvas, MenusList.Register);
            return panel;
        }

        private static GameObject PatientButtonPrefab()
        {
            var prefab = EngineHost.CreatePrefab("PatientButton");
            prefab.AddComponent<Image>();
            var button = prefab.AddComponent<Button>();
            var patientButton = Add<PatientButton>(prefab, ("nameSurname", Text("Name", prefab)));
            // The click listener targets the prefab's own PatientButton and its SelectPatient.
            button.onClick.AddPersistentListener(patientButton, nameof(PatientButton.SelectPatient));
            return prefab;
        }
    }
}
