using System;
using System.Collections;
using System.Collections.Generic;
using Main;
using UnityEngine;
using UnityEngine.Networking;

namespace Control
{
    /// <summary>
    /// Posts forms to serverUrl + endpoint + ".php" and reads the plain-text answers, whose rows
    /// end with a tab and whose fields are separated by '|'.
    /// </summary>
    public class DatabaseConnection : MonoBehaviour
    {
        [SerializeField] string serverUrl = "http://127.0.0.1:8090/";

        void Awake()
        {
            LocationPointer.databaseConnection = this;
        }

        /// <summary>
        /// Calls onAnswer with the answer text, or onFailure with the error when the server gave
        /// no answer within timeout seconds.
        /// </summary>
        public IEnumerator Post(string endpoint, WWWForm form, int timeout, Action<string> onAnswer, Action<string> onFailure)
        {
            using (UnityWebRequest request = UnityWebRequest.Post(serverUrl + endpoint + ".php", form))
            {
                request.timeout = timeout;
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    onAnswer(request.downloadHandler.text);
                }
                else
                {
                    onFailure(request.error);
                }
            }
        }

        /// <summary>
        /// "0|id|name|surname|institution_id|institution_name" fills DBManager and returns true.
        /// Any other answer returns false and leaves DBManager as it was.
        /// </summary>
        public static bool ReadClinician(string answer, string username)
        {
            string[] fields = answer.Split('|');
            if (fields.Length < 6 || fields[0] != "0")
            {
                return false;
            }
            DBManager.username = username;
            DBManager.clinicianID = fields[1];
            DBManager.name = fields[2];
            DBManager.surname = fields[3];
            DBManager.institutionID = fields[4];
            DBManager.institution = fields[5];
            return true;
        }

        /// <summary>
        /// "id|name", or null for an error answer.
        /// </summary>
        public static Institution ReadInstitution(string answer)
        {
            string[] fields = answer.Split('|');
            if (answer.StartsWith("Error") || fields.Length < 2)
            {
                return null;
            }
            return new Institution(fields[0], fields[1]);
        }

        /// <summary>
        /// Rows "id|name|surname|date|gender|height|injury|arm|notes"; shorter rows (an error
        /// answer, the empty text after the last tab) are skipped.
        /// </summary>
        public static List<Patient> ReadPatients(string answer)
        {
            List<Patient> patients = new List<Patient>();
            foreach (string row in answer.Split('\t'))
            {
                string[] f = row.Split('|');
                if (f.Length >= 9)
                {
                    patients.Add(new Patient(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], string.Join("|", f, 8, f.Length - 8)));
                }
            }
            return patients;
        }
    }
}
