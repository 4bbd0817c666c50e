/*
 * Builds the register screen as a panel holding a Register component, whose named members are set
 * to the name, surname, username and password fields, the institution input, a title dropdown, the
 * submit button, a feedback text, three localized messages and a loading text. The Submit button
 * calls Register.CallRegister. A back button is added last.
 */
using LeanGUI;
using Main;
using UnityEngine;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>Register panel: a new clinician of the logged-in clinician's institution.</summary>
    public static class RegisterPanel
    {
        public static GameObject Build(GameObject canvas)
        {
            var panel = Panel("Register");
            var register = panel.AddComponent<Register>();
            // The loading text is made before Set so it can be passed as loadingIndicator; it
            // carries a LoadingTextController and is inactive at build time.
            var loading = Text("Loading", panel, "Saving");
            loading.gameObject.AddComponent<LoadingTextController>();
            loading.gameObject.SetActive(false);
            Set(register,
                ("nameField", Field("Name", panel)),
                ("surnameField", Field("Surname", panel)),
                ("titleDropdown", Dropdown("Title", panel, "Dr.", "PT", "OT")),
                ("usernameField", Field("Username", panel)),
                ("passwordField", Field("Password", panel)),
                ("institutionField", Input("Institution", panel)),
                ("submitButton", Button("Submit", panel, register, nameof(Register.CallRegister))),
                ("feedback", Text("Feedback", panel)),
                ("fillAllFields", Loc("Login_Fill_All_Fields")),
                ("userAlreadyExists", Loc("Register_User_Exists")),
                ("serverRegistrationError", Loc("Register_Server_Error")),
                ("loadingIndicator", loading.gameObject));
            BackButton(panel);
            return panel;
        }
    }
}
