using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Control;
using Host;
using Main;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests: a fresh engine, a private data folder and the host's scene builders.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "armrehab-tests-" + Guid.NewGuid().ToString("N"));

        private BackendServer _server;

        protected EngineTest()
        {
            Directory.CreateDirectory(DataPath);
            Scenes.Configure(DataPath);
            Scenes.RegisterAll();
            EngineHost.Reset();
            foreach (var field in typeof(LocationPointer).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                field.SetValue(null, null);
            }
            DBManager.LogOut();
            DBManager.IsOfflineModeActive = false;
            DBManager.HasInternetConnection = true;
        }

        public virtual void Dispose()
        {
            EngineHost.Quit();
            EngineHost.Reset();
            _server?.Dispose();
            Directory.Delete(DataPath, true);
        }

        /// <summary>Starts the backend stand-in on a free port with its seed and points the host at it.</summary>
        protected BackendServer StartServer()
        {
            Scenes.ServerUrl = $"http://127.0.0.1:{FreePort()}/";
            _server = new BackendServer(Scenes.ServerUrl, Path.Combine(AppContext.BaseDirectory, "seed.json"));
            _server.Start();
            return _server;
        }

        /// <summary>Loads Boot as the host does and runs frames until the MainMenu scene is up.</summary>
        protected static void Boot()
        {
            SceneManager.LoadScene("Boot");
            Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Canvas/Login") != null, 2f));
        }

        /// <summary>Runs a typed host command, then the frames it asks for (at least one).</summary>
        protected static void Do(string line)
        {
            float seconds = Commands.Execute(line, out _);
            EngineHost.Frame(1f / 60f);
            Run(seconds);
        }

        /// <summary>Waits in fixed frames, with a little real time for HTTP answers, until the condition holds.</summary>
        protected static bool WaitFor(Func<bool> until, float seconds = 5f)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!until())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(5);
                EngineHost.Frame(1f / 60f);
            }
            return true;
        }

        /// <summary>The entries of a list grid (columns of entries), column by column.</summary>
        protected static IEnumerable<Transform> GridEntries(string layout)
        {
            return EngineHost.Find(layout).transform.Cast<Transform>().SelectMany(column => column.Cast<Transform>());
        }

        /// <summary>The text of the named child of every entry of a list grid.</summary>
        protected static List<string> GridLabels(string layout, string label)
        {
            return GridEntries(layout).Select(entry => entry.Find(label).GetComponent<TMPro.TMP_Text>().text).ToList();
        }

        protected static string TextOf(string path)
        {
            var go = EngineHost.Find(path);
            Assert.True(go != null, "no object at " + path);
            return go.GetComponent<TMPro.TMP_Text>()?.text;
        }

        /// <summary>Starts the backend, boots, logs in and opens the Main panel of the patient at that place in the list (columns of three).</summary>
        protected BackendServer OpenPatient(int patient = 0)
        {
            var server = StartServer();
            Boot();
            LogIn();
            SelectPatient(patient);
            return server;
        }

        protected static void SelectPatient(int patient)
        {
            string button = $"Canvas/Patients/PatientsLayout/PatientColumn(Clone)[{patient / 3}]/PatientButton(Clone)[{patient % 3}]";
            Assert.True(WaitFor(() => EngineHost.Find(button) != null));
            Do("click " + button);
            Assert.True(WaitFor(() => EngineHost.Find("Canvas/Main") != null));
        }

        /// <summary>Logs in through the Login panel and waits for the Patients panel.</summary>
        protected static void LogIn(string username = "anna.novak", string password = "anna1234")
        {
            Do("type Canvas/Login/Username " + username);
            Do("type Canvas/Login/Password " + password);
            Do("click Canvas/Login/Submit");
            Assert.True(WaitFor(() => EngineHost.Find("Canvas/Patients") != null));
        }

        /// <summary>Runs fixed frames of 1/60 s for the given time.</summary>
        protected static void Run(float seconds)
        {
            EngineHost.RunUntil(() => false, seconds);
        }

        protected static string CaptureLog(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return writer.ToString();
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
