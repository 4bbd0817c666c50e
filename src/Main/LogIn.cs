/*
 * Handles the clinician login form. CallLogin checks that both fields are filled, then passes a
 * Clinician with the entered credentials to connectionTimeoutHandler; its callback receives null
 * on success or an error text otherwise. On success the form requests institution details, moves
 * to the Patients menu and creates the clinician header under the same parent. VerifyInput enables
 * the submit button based on field lengths, and pressing Return fires the button's click.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Control;
using UnityEngine.Localization;

namespace Main
{
    public class LogIn : MonoBehaviour
    {
        public TMP_InputField usernameField;
        public TMP_InputField passwordField;
        public Button submitButton;
        public TextMeshProUGUI feedback;
        public GameObject clinicianOverview;

        public LocalizedString fillAllFields;
        public LocalizedString invalidCredentials;
        public LocalizedString serverConnectionError;

        public void CallLogin()
        {
            // Empty fields are caught locally, so no request is sent and the fill-all-fields
            // message is shown.
            if (usernameField.text == "" || passwordField.text == "")
            {
                feedback.text = fillAllFields.GetLocalizedString();
                return;
            }

            Clinician clinician = new Clinician();
            clinician.username = usernameField.text;
            clinician.password = passwordField.text;

            Control.LocationPointer.connectionTimeoutHandler.AuthenticateClinician(clinician, ResultHandlerAuthenticateClinician);
        }

        private void ResultHandlerAuthenticateClinician(string errorMessage)
        {
            // Map the server's error response to a feedback message
            if (errorMessage != null)
            {
                // Matching is by case-sensitive substring of the returned text, so the server's
                // message has to contain these exact phrases.
                if (errorMessage.Contains("Invalid username or password"))
                {
                     feedback.text = invalidCredentials.GetLocalizedString();
                }
                else if (errorMessage.Contains("Username and password are required"))
                {
                     feedback.text = fillAllFields.GetLocalizedString();
                }
                else
                {
                     // Any other error is treated as a server connection failure.
                     feedback.text = serverConnectionError.GetLocalizedString();
                     
                     Debug.LogError("Unhandled PHP Error: " + errorMessage);
                }
                return;
            }

            // If no error occurred, proceed with login
            Control.LocationPointer.connectionTimeoutHandler.GetInstitutionInformation(DBManager.institutionID, ResultHandlerGetInstitutionInformation);
            // The menu change and header creation do not wait for the institution callback, which
            // only logs a warning when it receives null.
            Control.LocationPointer.menuController.ButtonNextMenu(MenusList.Patients);
            // The header is stored in LocationPointer; ClinicianOverview.LogOut destroys it when
            // returning to the previous menu.
            Control.LocationPointer.clinicianOverview = GameObject.Instantiate(clinicianOverview, transform.parent).GetComponent<ClinicianOverview>();
        }


        private void ResultHandlerGetInstitutionInformation(Institution institution)
        {
            if (institution == null)
            {
                Debug.LogWarning("Something went wrong getting institution data.");
            }
        }

        public void VerifyInput()
        {
            // For example, a 5-character username with a 7-character password keeps the button
            // disabled, while an 8-character password enables it.
            submitButton.interactable = (usernameField.text.Length >= 5 && passwordField.text.Length >= 8);
        }

        private void Update()
        {
            // Checked every frame while this object is active, so Return submits from either
            // field.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                submitButton.onClick.Invoke();
            }
        }
    }
}
