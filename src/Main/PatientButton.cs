/*
 * Shows a patient's full name in a list entry and, when that entry is chosen, makes the patient
 * current and moves the menu on to Main.
 */
using Control;
using TMPro;
using UnityEngine;

namespace Main
{
    /// <summary>
    /// One entry of the patient list. Its button calls SelectPatient.
    /// </summary>
    public class PatientButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameSurname;

        private Patient _patient;

        /// <summary>
        /// Must run before SelectPatient, which reads the Patient stored here.
        /// </summary>
        public void SetData(Patient patient)
        {
            _patient = patient;
            nameSurname.text = patient.name + " " + patient.surname;
        }

        public void SelectPatient()
        {
            LocationPointer.currentPatient = new CurrentPatient(_patient);
            LocationPointer.menuController.ButtonNextMenu(MenusList.Main);
        }
    }
}
