/*
 * Registers a new clinician from a form. CallRegister checks that name, surname, username and
 * password are filled, shows a loading indicator, and sends a Clinician built from the fields to
 * the connection timeout handler. The handler then calls either ResultHandlerCreateClinician with
 * the reply or EndLoading on failure, and both paths end the loading state. A reply of exactly "0"
 * returns to the previous menu; other replies are matched by substring to localized feedback.
 */
using System;
using LeanGUI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI; // Required for Button
using Control; // Required for LocationPointer

namespace Main
{
    public class Register : MonoBehaviour
    {
        public TMP_InputField nameField;
        public TMP_InputField surnameField;
        public TMP_Dropdown titleDropdown;
        public TMP_InputField usernameField;
        public TMP_InputField passwordField;
        public TMP_InputField institutionField;
        public Button submitButton;
        public TextMeshProUGUI feedback;
        public LocalizedString fillAllFields;
        public LocalizedString userAlreadyExists;
        public LocalizedString serverRegistrationError;
        public GameObject loadingIndicator; // For connection loading UI

        void Start()
        {
            // The prefilled institution can still be edited. The edited text goes into the
            // Clinician, while the request sends DBManager.institutionID separately.
            institutionField.text = DBManager.institution;
        }

        public void CallRegister()
        {
            // Only these four fields are required; the institution field is not checked.
            if (nameField.text == "" || surnameField.text == "" || usernameField.text == "" || passwordField.text == "")
            {
                feedback.text = fillAllFields.GetLocalizedString();
                return;
            }
            
            if (loadingIndicator != null)
            {
                loadingIndicator.SetActive(true);
                loadingIndicator.GetComponent<LoadingTextController>().BeginSequence(true);
            }

            // The ID is sent as "-1", and the title is the text of the dropdown option selected at
            // this moment.
            Clinician newClinician = new Clinician("-1", nameField.text, surnameField.text, titleDropdown.options[titleDropdown.value].text, institutionField.text, usernameField.text, passwordField.text);
            
            LocationPointer.connectionTimeoutHandler.CreateClinician(
                newClinician, 
                DBManager.institutionID, 
                ResultHandlerCreateClinician,
                EndLoading // onFailureCallback
            );
        }

        private void ResultHandlerCreateClinician(string result)
        {
            // Runs before the reply is inspected, so the loading state ends on success and on
            // every error branch.
            EndLoading(); // Server responded, end loading

            // Success scenario
            if (result == "0")
            {
                Debug.Log("User created successfully!");
                LocationPointer.menuController.ButtonPrevousMenu(false);
                return;
            }

            // Replies are matched by substring, so surrounding text does not matter. A null reply
            // skips both checks and gets the generic error.
            if (result != null && result.Contains("User already exists!"))
            {
                feedback.text = userAlreadyExists.GetLocalizedString();
            }
            else if (result != null && result.Contains("Username, password, and institution ID are required"))
            {
                feedback.text = fillAllFields.GetLocalizedString(); // General message
            }
            // Any other server-side response or unexpected error string
            else
            {
                feedback.text = serverRegistrationError.GetLocalizedString();
                if (!string.IsNullOrEmpty(result)) // Log unexpected server response
                {
                    Debug.LogError("Unhandled PHP Registration Error: " + result);
                }
                else
                {
                    Debug.LogError("Unhandled PHP Registration Error: Null result");
                }
            }
        }

        private void EndLoading()
        {
            if (loadingIndicator != null) loadingIndicator.SetActive(false);
            LocationPointer.connectionTimeoutHandler.EndExternalLoadingContext();
        }

        void Update()
        {
            // GetKeyDown is true only in the frame the key goes down, so holding Return produces
            // one click, which runs the button's click listeners.
            if (Input.GetKeyDown(KeyCode.Return))
                submitButton.onClick.Invoke();
        }
    }
}
