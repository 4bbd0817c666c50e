using System; // Required for StringComparison
using System.Collections.Generic;
using UnityEngine;
using TMPro; // Required for TMP_InputField

namespace Main
{
    /// <summary>
    /// Lays out patient buttons in columns of three under verticalPatientsLayout and filters the
    /// cached list by name or surname.
    /// </summary>
    public class PatientList : MonoBehaviour
    {
        [SerializeField] private GameObject patient, patientColumn, _noPatientsText, verticalPatientsLayout;
        [SerializeField] private TMP_InputField searchField;
        [SerializeField] private GameObject loading;

        private List<GameObject> _column;
        private List<Patient> currentPatientList; // Cache the full list for filtering
        private int _columnCounter = -1;

        /// <summary>
        /// The list request is delayed by 0.5 s instead of starting on the first frame.
        /// </summary>
        void Start()
        {
            // Invoke FillPatients after a short delay to allow that UI elements are ready
            Invoke(nameof(FillPatients), 0.5f); 
        }

        private void FillPatients()
        {
            Control.LocationPointer.connectionTimeoutHandler.ListPatients(DBManager.institutionID, ResultHandlerListPatients, "KNBM0001"); 
        }

        private void ResultHandlerListPatients(List<Patient> patientList)
        {
            loading.SetActive(false);
            currentPatientList = patientList; // Cache the full list
            _column = new List<GameObject>();
            _columnCounter = -1; // Reset counter for new rendering

            // A new column starts every third patient. _columnCounter starts at -1, so the first
            // column is index 0. Seven patients give columns of 3, 3 and 1.
            for (int i = 0; i < patientList.Count; i++)
            {
                if (i % 3 == 0)
                {
                    _columnCounter++;
                    _column.Add(Instantiate(patientColumn, verticalPatientsLayout.transform));
                }

                GameObject newPatient = Instantiate(patient, _column[_columnCounter].transform);
                newPatient.GetComponent<PatientButton>().SetData(patientList[i]);
            }

            _noPatientsText.SetActive(patientList.Count <= 0);
        }

        public void CallSearch()
        {
            // Nothing to filter until the delayed list request has returned.
            if (currentPatientList == null) return;
            // Destroy current patient buttons
            foreach (Transform child in verticalPatientsLayout.transform)
            {
                // Destroy takes effect at the end of the frame, so the old columns are still
                // children while the new ones are added.
                Destroy(child.gameObject);
            }
            _column = new List<GameObject>(); // Reset column tracking for search results
            _columnCounter = -1; // Reset counter for search results rendering

            int displayedCount = 0;
            for (int i = 0; i < currentPatientList.Count; i++)
            {
                // Basic search logic (case-insensitive IndexOf > -1 check)
                if (currentPatientList[i].name.IndexOf(searchField.text, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    currentPatientList[i].surname.IndexOf(searchField.text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (displayedCount % 3 == 0)
                    {
                        _columnCounter++;
                        _column.Add(Instantiate(patientColumn, verticalPatientsLayout.transform));
                    }
                    GameObject newPatientButton = Instantiate(patient, _column[_columnCounter].transform);
                    newPatientButton.GetComponent<PatientButton>().SetData(currentPatientList[i]);
                    displayedCount++;
                }
            }
            _noPatientsText.SetActive(currentPatientList.Count <= 0);
        }
    }
}
