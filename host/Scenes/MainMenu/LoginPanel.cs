/*
 * Builds the login panel template. Two input fields, a submit button and a feedback text are
 * handed by field name to LogIn. The component also receives its localized messages and the
 * clinician overview prefab.
 */
using Main;
using UnityEngine;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>Login panel (LogIn) and the clinician overview prefab it instantiates.</summary>
    public static class LoginPanel
    {
        public static GameObject Build(GameObject canvas)
        {
            var panel = Panel("Login");
            var login = panel.AddComponent<LogIn>();
            var username = Field("Username", panel);
            var password = Field("Password", panel);
            var submit = Button("Submit", panel, login, nameof(LogIn.CallLogin));
            // Submit starts disabled; edits to either field call VerifyInput on LogIn.
            submit.interactable = false;
            username.onValueChanged.AddPersistentListener(login, nameof(LogIn.VerifyInput));
            password.onValueChanged.AddPersistentListener(login, nameof(LogIn.VerifyInput));
            Set(login,
                ("usernameField", username),
                ("passwordField", password),
                ("submitButton", submit),
                ("feedback", Text("Feedback", panel)),
                ("clinicianOverview", ClinicianOverviewPrefab()),
                ("fillAllFields", Loc("Login_Fill_All_Fields")),
                ("invalidCredentials", Loc("Login_Invalid_Credentials")),
                ("serverConnectionError", Loc("Login_Server_Connection_Error")));
            return panel;
        }

        private static GameObject ClinicianOverviewPrefab()
        {
            var prefab = EngineHost.CreatePrefab("ClinicianOverview");
            var overview = prefab.AddComponent<ClinicianOverview>();
            Set(overview,
                ("nameSurname", Text("NameSurname", prefab)),
                ("institution", Text("Institution", prefab)),
                ("anagram", Text("Initial", prefab)));
            // The log-out button is wired to ClinicianOverview.LogOut but not kept in any field.
            Button("LogOut", prefab, overview, nameof(ClinicianOverview.LogOut));
            return prefab;
        }
    }
}
