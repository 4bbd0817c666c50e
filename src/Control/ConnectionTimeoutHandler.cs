using System;
using System.Collections;
using System.Collections.Generic;
using Main;
using UnityEngine;
using UnityEngine.UI;

namespace Control
{
    /// <summary>
    /// The server calls the screens make. Each call runs in a coroutine on this object with a
    /// timeout of timeoutSeconds. While own calls run the loading overlay is shown, unless an
    /// external loading context (a caller showing its own loading UI) is open. No answer switches
    /// DBManager to offline mode; any answer switches it back.
    /// </summary>
    public class ConnectionTimeoutHandler : MonoBehaviour
    {
        private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER"; // the key the report readers decrypt with

        [SerializeField] float timeoutSeconds = 10;
        [SerializeField] GameObject loadingOverlay;
        /// <summary>
        /// Root with direct children "Retry" and "Discard", each holding a Button.
        /// </summary>
        [SerializeField] GameObject timeoutPopupPrefab;

        private int _runningCalls;
        private bool _externalLoading;

        void Awake()
        {
            LocationPointer.connectionTimeoutHandler = this;
        }

        /// <summary>
        /// Calls back with null after DBManager was filled, otherwise with the server's answer or a
        /// connection error text.
        /// </summary>
        public void AuthenticateClinician(Clinician clinician, Action<string> onResult)
        {
            WWWForm form = new WWWForm();
            form.AddField("username", clinician.username);
            form.AddField("password", clinician.password);
            Send("authenticate_clinician", form, true,
                answer => onResult(DatabaseConnection.ReadClinician(answer, clinician.username) ? null : answer),
                error => onResult("Connection error: " + error));
        }

        public void GetInstitutionInformation(string institutionID, Action<Institution> onResult)
        {
            WWWForm form = new WWWForm();
            form.AddField("institution_id", institutionID);
            Action<Institution> done = institution =>
            {
                DBManager.completeInstitutionData = institution;
                onResult(institution);
            };
            Send("get_institution", form, true, answer => done(DatabaseConnection.ReadInstitution(answer)), error => done(null));
        }

        public void ListPatients(string institutionID, Action<List<Patient>> onResult, string deviceId)
        {
            WWWForm form = new WWWForm();
            form.AddField("institution_id", institutionID);
            form.AddField("device_id", deviceId);
            Send("list_patients", form, true, answer => onResult(DatabaseConnection.ReadPatients(answer)), error => onResult(new List<Patient>()));
        }

        public void ListTherapySessions(string patientId, Action<string> onResult)
        {
            ListSessions("list_therapy_sessions", patientId, onResult);
        }

        public void ListAssessmentSessions(string patientId, Action<string> onResult)
        {
            ListSessions("list_assessment_sessions", patientId, onResult);
        }

        /// <summary>
        /// Opens the external loading context, which the caller closes with EndExternalLoadingContext.
        /// </summary>
        public void CreateClinician(Clinician clinician, string institutionID, Action<string> onResult, Action onFailure)
        {
            _externalLoading = true;
            UpdateOverlay();
            WWWForm form = new WWWForm();
            form.AddField("name", clinician.name);
            form.AddField("surname", clinician.surname);
            form.AddField("title", clinician.title);
            form.AddField("institution", clinician.institution);
            form.AddField("username", clinician.username);
            form.AddField("password", clinician.password);
            form.AddField("institution_id", institutionID ?? "");
            Send("create_clinician", form, false, onResult, error => onFailure());
        }

        public void EndExternalLoadingContext()
        {
            _externalLoading = false;
            UpdateOverlay();
        }

        /// <summary>
        /// Stores data encrypted. Without an answer a timeout popup opens under parent: Retry sends
        /// again, Discard closes it and calls onDiscard.
        /// </summary>
        public void CreateAssessmentSession(string patientId, string clinicianId, string assessmentId, string dateTime, string data, Transform parent, Action<string> onResult, Action onDiscard)
        {
            WWWForm form = new WWWForm();
            form.AddField("patient_id", patientId);
            form.AddField("clinician_id", clinicianId);
            form.AddField("assessment_id", assessmentId);
            form.AddField("date_time", dateTime);
            form.AddField("result", Encryption.Encrypt(data, EncryptionKey));
            SendAssessment(form, parent, onResult, onDiscard);
        }

        private void SendAssessment(WWWForm form, Transform parent, Action<string> onResult, Action onDiscard)
        {
            Send("create_assessment_session", form, true, onResult, error =>
            {
                GameObject popup = Instantiate(timeoutPopupPrefab, parent);
                popup.transform.Find("Retry").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Destroy(popup);
                    SendAssessment(form, parent, onResult, onDiscard);
                });
                popup.transform.Find("Discard").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Destroy(popup);
                    onDiscard();
                });
            });
        }

        /// <summary>
        /// Without an answer the caller gets "Error: " and the reason, which the readers skip.
        /// </summary>
        private void ListSessions(string endpoint, string patientId, Action<string> onResult)
        {
            WWWForm form = new WWWForm();
            form.AddField("patient_id", patientId);
            Send(endpoint, form, true, onResult, error => onResult("Error: " + error));
        }

        private void Send(string endpoint, WWWForm form, bool ownLoading, Action<string> onAnswer, Action<string> onFailure)
        {
            StartCoroutine(SendRoutine(endpoint, form, ownLoading, onAnswer, onFailure));
        }

        private IEnumerator SendRoutine(string endpoint, WWWForm form, bool ownLoading, Action<string> onAnswer, Action<string> onFailure)
        {
            if (ownLoading)
            {
                _runningCalls++;
                UpdateOverlay();
            }
            bool answered = false;
            string text = null;
            yield return StartCoroutine(LocationPointer.databaseConnection.Post(endpoint, form, (int)Math.Ceiling(timeoutSeconds),
                answer => { answered = true; text = answer; }, error => text = error));
            if (ownLoading)
            {
                _runningCalls--;
                UpdateOverlay();
            }
            DBManager.HasInternetConnection = answered;
            DBManager.IsOfflineModeActive = !answered;
            if (answered)
            {
                onAnswer(text);
            }
            else
            {
                onFailure(text);
            }
        }

        private void UpdateOverlay()
        {
            if (loadingOverlay != null)
            {
                loadingOverlay.SetActive(_runningCalls > 0 && !_externalLoading);
            }
        }
    }
}
