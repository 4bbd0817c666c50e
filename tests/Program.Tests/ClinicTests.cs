/*
 * Drives the clinic app through the engine host by typing, pressing keys and clicking scene paths,
 * then checks the shown texts, the static session fields of DBManager and LocationPointer, and the
 * rows a local BackendServer holds. Most tests start a server, boot and log in, then poll with
 * WaitFor, because server answers arrive over later frames. Two tests first point Scenes.ServerUrl
 * at a listener that never replies or at a port nobody serves, to reach the timeout, offline and
 * retry paths. The last test checks Encryption on its own, without the app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Control;
using Host;
using Main;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Log in, register, log out, patients, patient information, navigation and the server calls under them.</summary>
    public class ClinicTests : EngineTest
    {
        /// <summary>
        /// Passed to Encryption.Decrypt to read back stored results; AssessmentTests uses the same
        /// literal.
        /// </summary>
        private const string Key = "ENCRYPTION_KEY_PLACEHOLDER";
        private const string Layout = "Canvas/Patients/PatientsLayout";
        private const string Info = "Canvas/Main/PatientInformation/";
        /// <summary>
        /// The clinician overview read after log in; the tests use its NameSurname, Institution,
        /// Initial and LogOut children.
        /// </summary>
        private const string Overview = "Canvas/ClinicianOverview(Clone)";
        private const string Nav = "Canvas/Main/Navigation/";

        [Fact]
        public void LogInChecksInputThenFillsSessionAndShowsPatients()
        {
            StartServer();
            Boot();
            // Cleared so that the wait further down proves the institution data is fetched by this
            // log in, not left over from an earlier test in these static fields.
            DBManager.completeInstitutionData = null;
            Do("type Canvas/Login/Username anna");
            Do("type Canvas/Login/Password anna1234");
            // Submit is not interactable here, so the empty-field case below is reached through
            // the return key.
            Assert.False(Find("Canvas/Login/Submit").GetComponent<UnityEngine.UI.Button>().interactable);
            // Typing with no text leaves the password empty, which return then reports as a
            // missing field.
            Do("type Canvas/Login/Password");
            Do("key return");
            Assert.Equal("Please fill all fields.", TextOf("Canvas/Login/Feedback"));
            Do("type Canvas/Login/Username anna.novak");
            Do("type Canvas/Login/Password wrongpass");
            Do("click Canvas/Login/Submit");
            // A wrong password is rejected by the server, so the feedback arrives over later
            // frames and is polled.
            Assert.True(WaitFor(() => TextOf("Canvas/Login/Feedback") == "Invalid credentials."));

            LogIn();
            // Comparing one tuple makes a mismatch report all six session fields together.
            Assert.Equal(("anna.novak", "1", "Anna", "Novak", "1", "Riverside Rehabilitation Centre"),
                (DBManager.username, DBManager.clinicianID, DBManager.name, DBManager.surname, DBManager.institutionID, DBManager.institution));
            // Both the institution data and the overview text are awaited, because they are filled
            // by separate answers.
            Assert.True(WaitFor(() => DBManager.completeInstitutionData != null && TextOf(Overview + "/NameSurname") != ""));
            Assert.Equal("Riverside Rehabilitation Centre", DBManager.completeInstitutionData.name);
            Assert.Equal(new[] { "Anna Novak", "Riverside Rehabilitation Centre", "A" },
                new[] { TextOf(Overview + "/NameSurname"), TextOf(Overview + "/Institution"), TextOf(Overview + "/Initial") });
        }

        [Fact]
        public void RegisterStoresTheClinicianWhoCanThenLogIn()
        {
            var server = StartServer();
            Boot();
            LogIn("marko.horvat", "marko1234");
            Do("click Canvas/Patients/AddClinician");
            Do("type Canvas/Register/Name Nina");
            Do("click Canvas/Register/Submit");
            // Only the name is filled, so this first submit gets the empty-field message.
            Assert.Equal("Please fill all fields.", TextOf("Canvas/Register/Feedback"));
            Do("type Canvas/Register/Surname Kos");
            Do("type Canvas/Register/Username anna.novak");
            Do("type Canvas/Register/Password nina12345");
            // Picks option index 2 of the Title dropdown, which the stored row below shows as OT.
            Do("select Canvas/Register/Title 2");
            Do("click Canvas/Register/Submit");
            // anna.novak already exists on the server, so this submit is refused; changing only
            // the username lets the next one through.
            Assert.True(WaitFor(() => TextOf("Canvas/Register/Feedback") == "User already exists."));
            Do("type Canvas/Register/Username nina.kos");
            Do("click Canvas/Register/Submit");
            Assert.True(WaitFor(() => Find("Canvas/Patients") != null));

            // Read from the server's rows rather than from the app, so this proves the
            // registration reached the server.
            var nina = server.Clinicians().Find(c => c.username == "nina.kos");
            Assert.Equal(("Nina", "Kos", "OT", "1"), (nina.name, nina.surname, nina.title, nina.institution_id));
            // Logging out and in again with the new credentials shows that the stored password
            // works.
            Do("click " + Overview + "/LogOut");
            LogIn("nina.kos", "nina12345");
            Assert.True(WaitFor(() => TextOf(Overview + "/NameSurname") == "Nina Kos"));
        }

        [Fact]
        public void LogOutClearsTheSessionAndShowsLogin()
        {
            StartServer();
            Boot();
            LogIn();
            SelectPatient("Ivan");
            Do("click " + Overview + "/LogOut");

            Assert.False(DBManager.loggedIn);
            // The ?? chain gives null only when all three fields are null.
            Assert.Null(DBManager.clinicianID ?? DBManager.institutionID ?? DBManager.name);
            Assert.Null(LocationPointer.currentPatient);
            Assert.NotNull(Find("Canvas/Login"));
            Assert.Null(Find("Canvas/Main"));
            Assert.Null(Find(Overview));
        }

        [Fact]
        public void PatientListFillsColumnsFiltersAndSelects()
        {
            StartServer();
            Boot();
            LogIn();
            Assert.True(WaitFor(() => Find(Layout + "/PatientColumn(Clone)") != null));
            var columns = Find(Layout).transform;
            // The institution's five patients are laid out as three in the first column and two in
            // the second.
            Assert.Equal(new[] { 3, 2 }, new[] { columns.GetChild(0).childCount, columns.GetChild(1).childCount });

            // The search ignores case and matches inside names: RO finds Petrov and Rossi.
            Do("type Canvas/Patients/Search RO");
            Assert.Equal(new[] { "Ivan Petrov", "Elena Rossi" }, GridLabels(Layout, "Name"));
            Do("type Canvas/Patients/Search xyz");
            Assert.Empty(GridLabels(Layout, "Name"));
            // A search without matches empties the grid but does not show NoPatients; that panel
            // is for an institution without patients, checked at the end.
            Assert.False(Find("Canvas/Patients/NoPatients").activeSelf);
            Do("type Canvas/Patients/Search luka");
            Do("click " + Layout + "/PatientColumn(Clone)/PatientButton(Clone)");
            var patient = LocationPointer.currentPatient;
            // Selecting copies the row into LocationPointer.currentPatient, with the date of birth
            // as yyyy-MM-dd text.
            Assert.Equal(("5", "Luka Zupan", "2001-09-09", "Right"), (patient.id, patient.nameSurname, patient.dateOfBirth, patient.arm));
            Assert.NotNull(Find("Canvas/Main"));

            // An institution without patients.
            Do("click " + Overview + "/LogOut");
            LogIn("petra.zorn", "petra1234");
            Assert.True(WaitFor(() => Find("Canvas/Patients/NoPatients").activeSelf));
            Assert.Empty(GridLabels(Layout, "Name"));
        }

        [Fact]
        public void PatientInformationSumsSessionsOrShowsPlaceholders()
        {
            StartServer();
            Boot();
            LogIn();
            SelectPatient("Ivan");
            // Values in InfoTexts order: name, arm, summed session time, last played date, most
            // played game and notes.
            Assert.Equal(new[] { "Ivan Petrov", "Right", "1h 32min", "12 Feb 2025", "Fruit Picker", "Right arm weakness after stroke in 2023." }, InfoTexts());

            Do("click " + Nav + "ChangePatient");
            SelectPatient("Luka");
            // A patient without sessions shows 0h 0min and N/A for the date and the game.
            Assert.Equal(new[] { "Luka Zupan", "Right", "0h 0min", "N/A", "N/A", "New patient." }, InfoTexts());

            // The flag is set directly; the information is read again after going to Assessments
            // and back.
            DBManager.IsOfflineModeActive = true;
            Do("click " + Nav + "Assessments");
            Do("click Canvas/Assessments/Back");
            Assert.Equal(new[] { "Offline mode", "N/A", "N/A", "N/A", "N/A", "Patient data is not available offline." }, InfoTexts());
        }

        [Fact]
        public void NavigationDebouncesKeepsTheSessionAndRedirectsOffline()
        {
            StartServer();
            Boot();
            LogIn();
            SelectPatient("Ivan");
            Do("click " + Nav + "Assessments");
            Assert.NotNull(Find("Canvas/Assessments"));
            Do("click Canvas/Assessments/Back");
            // Clicked right after Back, so the debounce ignores it; after one second of frames the
            // same click opens the panel.
            Do("click " + Nav + "Assessments");
            Assert.Null(Find("Canvas/Assessments"));
            Run(1f);
            Do("click " + Nav + "Assessments");
            Assert.NotNull(Find("Canvas/Assessments"));

            Do("click Canvas/Assessments/Back");
            // Changing patient keeps the log in, so the username and the overview stay.
            Do("click " + Nav + "ChangePatient");
            Assert.NotNull(Find("Canvas/Patients"));
            Assert.Equal("anna.novak", DBManager.username);
            Assert.NotNull(Find(Overview));

            SelectPatient("Ivan");
            DBManager.IsOfflineModeActive = true;
            // Offline, TherapyPrograms leads to a TherapyScenarios panel this scene lacks; that is
            // logged and the main panel stays open.
            Assert.Contains("no panel for TherapyScenarios", CaptureLog(() => Do("click " + Nav + "TherapyPrograms")));
            Assert.NotNull(Find("Canvas/Main"));
        }

        [Fact]
        public void NoAnswerSwitchesToOfflineAndAnyAnswerBack()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0); // takes connections, never answers
            silent.Start();
            try
            {
                // Port 0 lets the operating system pick a free port, so requests connect but never
                // get a reply.
                Scenes.ServerUrl = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/";
                Boot();
                // Shortened so the timeout comes within the polling below.
                EngineHost.SetField(LocationPointer.connectionTimeoutHandler, "timeoutSeconds", 1f);
                Do("type Canvas/Login/Username anna.novak");
                Do("type Canvas/Login/Password anna1234");
                Do("click Canvas/Login/Submit");
                var overlay = Find("Controller/LoadingOverlay");
                // The overlay is up while the request is pending and goes down once it times out.
                Assert.True(overlay.activeSelf);
                Assert.True(WaitFor(() => TextOf("Canvas/Login/Feedback") == "Server connection error."));
                Assert.False(overlay.activeSelf);
                Assert.True(DBManager.IsOfflineModeActive && !DBManager.HasInternetConnection);

                var server = StartServer();
                // The database connection keeps the URL it was booted with, so it is pointed at
                // Scenes.ServerUrl by hand.
                EngineHost.SetField(LocationPointer.databaseConnection, "serverUrl", Scenes.ServerUrl);
                LogIn();
                // One answered request leaves offline mode again.
                Assert.True(!DBManager.IsOfflineModeActive && DBManager.HasInternetConnection);

                // The server goes down before the patient list is asked for: an empty list.
                server.Dispose();
                // The patient list request now fails, which gives an empty list with NoPatients
                // and switches back to offline.
                Assert.True(WaitFor(() => Find("Canvas/Patients/NoPatients").activeSelf));
                Assert.True(DBManager.IsOfflineModeActive && !DBManager.HasInternetConnection);
            }
            finally
            {
                // Stopped in finally so the listener is released even when an assertion fails.
                silent.Stop();
            }
        }

        [Fact]
        public void FailedAssessmentUploadOffersDiscardAndRetry()
        {
            // Nothing listens here yet, so the upload fails and the timeout popup appears.
            Scenes.ServerUrl = $"http://127.0.0.1:{FreePort()}/";
            Boot();
            const string popup = "Canvas/TimeoutPopup(Clone)";
            string answer = null;
            int discarded = 0;
            // Both attempts send the same session; the callbacks record the server's answer and
            // count discards.
            void Upload() => LocationPointer.connectionTimeoutHandler.CreateAssessmentSession("5", "1", "3", "2025-03-01 10:00:00", "[1.5,2.5]",
                Find("Canvas").transform, a => answer = a, () => discarded++);

            Upload();
            Assert.True(WaitFor(() => Find(popup) != null));
            Do("click " + popup + "/Discard");
            // Discard calls the discard callback once and closes the popup without giving an
            // answer.
            Assert.Equal(1, discarded);
            Assert.Null(Find(popup));

            Upload();
            Assert.True(WaitFor(() => Find(popup) != null));
            // The server is started on the same URL only after the popup is up, so Retry resends
            // to a server that now answers; using disposes it at the end of the test.
            using var server = new BackendServer(Scenes.ServerUrl, Path.Combine(AppContext.BaseDirectory, "seed.json"));
            server.Start();
            Do("click " + popup + "/Retry");
            Assert.True(WaitFor(() => answer != null));
            // Retry hands the server's answer, here "0", to the answer callback.
            Assert.Equal("0", answer);
            Assert.Null(Find(popup));
            var row = Assert.Single(server.AssessmentSessions("5"));
            // The result is stored encrypted; decrypting with Key gives back exactly the text that
            // was sent.
            Assert.Equal("[1.5,2.5]", Encryption.Decrypt(row.result, Key));
        }

        [Fact]
        public void EncryptionRoundTripsAndRejectsTamperedText()
        {
            Assert.Equal("Žana {\"a\":[1,2]}", Encryption.Decrypt(Encryption.Encrypt("Žana {\"a\":[1,2]}", Key), Key));
            string cipher = Encryption.Encrypt("0123456789abcdef", Key);
            // Two encryptions of the same text differ, so each call draws a new IV.
            Assert.NotEqual(cipher, Encryption.Encrypt("0123456789abcdef", Key));

            // IV, the text's block, a full padding block. Flipping the first block's last bit makes the padding 17.
            byte[] bytes = Convert.FromBase64String(cipher);
            // 16 bytes of IV, 16 for the 16-character text and 16 of padding: 48.
            Assert.Equal(48, bytes.Length);
            // Index 31 is the last byte of the text's cipher block; CBC XORs it into the last
            // decrypted byte of the padding block, so 16 becomes 17, which PKCS7 rejects.
            bytes[31] ^= 1;
            Assert.ThrowsAny<CryptographicException>(() => Encryption.Decrypt(Convert.ToBase64String(bytes), Key));
            // 47 bytes is not a whole number of 16-byte blocks, so decryption fails.
            Assert.ThrowsAny<CryptographicException>(() => Encryption.Decrypt(Convert.ToBase64String(bytes, 0, 47), Key));
            // Text that is not Base64 fails while decoding, with FormatException rather than a
            // cryptographic error.
            Assert.Throws<FormatException>(() => Encryption.Decrypt("not base64!", Key));
        }

        /// <summary>Filters the loaded patient list by name, opens the first match and waits for its information.</summary>
        private static void SelectPatient(string name)
        {
            // Waits until the list is built, since without it there is no button to click.
            Assert.True(WaitFor(() => Find(Layout + "/PatientColumn(Clone)") != null));
            Do("type Canvas/Patients/Search " + name);
            Do("click " + Layout + "/PatientColumn(Clone)/PatientButton(Clone)");
            // TotalTime stays empty until the patient's information has arrived, so a non-empty
            // value marks the panel as filled.
            Assert.True(WaitFor(() => TextOf(Info + "TotalTime") != ""));
        }

        private static GameObject Find(string path) => EngineHost.Find(path);

        private static string[] InfoTexts()
        {
            // The order matches the arrays asserted in
            // PatientInformationSumsSessionsOrShowsPlaceholders.
            return Array.ConvertAll(new[] { "NameSurname", "Arm", "TotalTime", "LastPlayed", "MostPlayed", "Notes" }, n => TextOf(Info + n));
        }
    }
}
