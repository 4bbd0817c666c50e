using System;
using System.IO;
using Control;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The host's settings and the scene builders it registers with the engine stand-in.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The backend address BootScene gives DatabaseConnection (SERVER_URL, default http://127.0.0.1:8090/).</summary>
        public static string ServerUrl = "http://127.0.0.1:8090/";

        /// <summary>Sets the application version, the data folder (default ~/.armrehab) and the server URL.</summary>
        public static void Configure(string persistentDataPath = null)
        {
            Application.version = "1.0.0";
            Application.persistentDataPath = persistentDataPath
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".armrehab");
            Directory.CreateDirectory(Application.persistentDataPath);
            ServerUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://127.0.0.1:8090/";
        }

        public static void RegisterAll()
        {
            EngineHost.RegisterScene("Boot", BootScene.Build);
            EngineHost.RegisterScene("MainMenu", MainMenuScene.Build);
            EngineHost.RegisterScene(SceneNames.Reaching, ReachingScene.Build);
            EngineHost.RegisterScene(SceneNames.Tremor, TremorScene.Build);
        }
    }
}
