using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>Starts the program as Unity's player does: folders, services, the build's scenes, then the first scene.</summary>
    public static class Game
    {
        /// <summary>The data folder shipped beside the build (StreamingAssets, seed data).</summary>
        public static string DataFolder => Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>The game's backend stand-in on this machine, started once for the process.</summary>
        public static Backend.BackendServer Backend { get; private set; }

        /// <summary>Resets the engine, points the folders at userFolder, starts the services with the data they keep in
        /// serversFolder (by default userFolder's servers/), registers the scenes and opens the first one.</summary>
        public static void Boot(string userFolder, string serversFolder = null)
        {
            Backend ??= global::Backend.BackendServer.Start();
            PublishBundles();
            EngineLoop.Reset();
            Input.Reset();
            // The player's window opens at the display's resolution with a free cursor, whatever an earlier run set.
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            Cursor.lockState = CursorLockMode.None;
            Application.version = "1.0";
            Application.persistentDataPath = Path.Combine(userFolder, "persistent");
            Application.temporaryCachePath = Path.Combine(userFolder, "cache");
            Application.dataPath = Path.Combine(userFolder, "data");
            Application.streamingAssetsPath = Path.Combine(DataFolder, "StreamingAssets");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
            Directory.CreateDirectory(Application.dataPath);
            // The user folder stands for this machine: Windows paths the game names (C:\Program Files (x86)) resolve under it.
            Directory.SetCurrentDirectory(userFolder);
            // The seed documents point at this machine: the backend stand-in's address stands in for theirs. So do the servers'
            // saved data, written at an earlier start whose backend had another port.
            var seed = Path.Combine(Application.temporaryCachePath, "firestore-seed.json");
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(DataFolder, "firestore-seed.json")).Replace("http://127.0.0.1:5080/", Backend.BaseUrl));
            var servers = Directory.CreateDirectory(serversFolder ?? Path.Combine(userFolder, "servers")).FullName;
            foreach (var file in Directory.GetFiles(servers))
                File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), @"http://127\.0\.0\.1:\d+/", Backend.BaseUrl));
            Firebase.Firestore.FirebaseFirestore.Open(Path.Combine(servers, "firestore.json"), seed);
            Firebase.Storage.FirebaseStorage.Open(Path.Combine(servers, "storage.json"));
            Firebase.Auth.FirebaseAuth.Open(Path.Combine(servers, "auth.json"), Path.Combine(userFolder, "firebase-session.json"));
            Backend.Open(Path.Combine(servers, "backend.json"));
            UnityEngine.UI.UIStandIns.Register();
            UnityEngine.Localization.Settings.LocalizationSettings.LoadTables(Path.Combine(DataFolder, "Localization", "strings.json"));
            UnityEngine.Localization.Settings.LocalizationSettings.LoadVariables(Path.Combine(DataFolder, "Localization", "variables.json"));
            Scenes.Register();
            SceneManager.LoadScene(0);
            EngineLoop.Step();
        }

        /// <summary>The asset bundles the seed's AssetBundles/BundleDataWindows URLs name: each a list of the scenes
        /// it holds and its assets' names (the engine stand-in's bundle format); and the game library's one game.</summary>
        static void PublishBundles()
        {
            void Bundle(string name, string json) => Backend.Files["bundles/" + name] = System.Text.Encoding.UTF8.GetBytes(json);
            Bundle("golf0", $"{{\"scenes\":[\"{Scenes.GolfTargetScene}\"]}}");
            Bundle("golf1", $"{{\"scenes\":[\"{Scenes.HighHillScene}\"]}}");
            Bundle("golf2", $"{{\"scenes\":[\"{Scenes.HereticScene}\"]}}");
            Bundle("pool0", $"{{\"scenes\":[\"{Scenes.PoolScene}\"]}}");
            for (int i = 0; i < 4; i++) Bundle("apparel" + i, "{\"scenes\":[],\"assets\":[]}");
            Backend.Files["games/tinyquest.zip"] = TinyQuestZip();
        }

        /// <summary>Tiny Quest's download (Home's library lists it): a zip holding a shell script that leaves a mark where it runs.</summary>
        static byte[] TinyQuestZip()
        {
            using var memory = new MemoryStream();
            using (var zip = new System.IO.Compression.ZipArchive(memory, System.IO.Compression.ZipArchiveMode.Create))
            {
                var entry = zip.CreateEntry("bin/tinyquest.sh");
                entry.ExternalAttributes = Convert.ToInt32("100755", 8) << 16;
                using var writer = new StreamWriter(entry.Open());
                writer.Write("#!/bin/sh\necho played > played.txt\n");
            }
            return memory.ToArray();
        }

        public static int Main(string[] args)
        {
            var userFolder = Environment.GetEnvironmentVariable("PROGRAM_USER_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
            Boot(userFolder);
            GameConsole.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
