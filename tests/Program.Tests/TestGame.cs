using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Boots the program as the host does, in a fresh user folder, and plays it through the console's commands.</summary>
    public abstract class TestGame : IDisposable
    {
        protected readonly string UserFolder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        readonly StringWriter output = new StringWriter();
        static int accounts;

        /// <summary>Whether the welcome and control-map popups show on each scene change; otherwise the player has ticked
        /// "never show again" on this device before.</summary>
        protected bool ShowNotices;

        protected void Boot()
        {
            Game.Boot(UserFolder);
            if (!ShowNotices) for (int i = 0; i < 20; i++) { PlayerPrefs.SetInt("NeverShowAgain" + i, 1); PlayerPrefs.SetInt("NeverShowNotification" + i, 1); }
        }

        /// <summary>Runs console commands, one a line, as a player types them.</summary>
        protected void Play(params string[] commands)
        {
            foreach (var line in commands) GameConsole.Execute(line, output);
        }

        /// <summary>What `show` prints now: the active scene, then each active text with its path.</summary>
        protected string Screen()
        {
            var screen = new StringWriter();
            GameConsole.Execute("show", screen);
            return screen.ToString();
        }

        /// <summary>Runs frames until the condition holds, for up to the given real seconds: the scripts' Task.Delay waits
        /// count real time, which the loop's simulated seconds don't wait for.</summary>
        protected static bool RunUntilReal(Func<bool> condition, double seconds = 10)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition()) { if (watch.Elapsed.TotalSeconds > seconds) return false; EngineLoop.Step(); System.Threading.Thread.Sleep(2); }
            return true;
        }

        /// <summary>From the home menu through its Metaverse button to the hub, until the player has spawned and a second has passed.</summary>
        protected void EnterHub()
        {
            Play("click UI/MainCanvas/HomeMenu/MetaverseButton");
            Assert.True(EngineLoop.RunUntil(() => HubMultiplayerManager.playerSpawned, 10), "the hub player didn't spawn");
            Play("wait 1");
        }

        /// <summary>A new email address for this test run.</summary>
        protected static string NewEmail() => $"player{++accounts}-{Guid.NewGuid().ToString("N").Substring(0, 6)}@example.com";

        /// <summary>From the start: accepts the download, signs up, confirms the mail (the link's click), logs in,
        /// and waits until the profile is loaded. Returns the email; the password is Secret123x.</summary>
        protected string SignUpAndLogIn(string userName = "ann")
        {
            var email = NewEmail();
            Boot();
            Play("wait 6", "click UI/LoadingPanel/DownloadAssetsPanel/DownloadButton", "wait 1",
                "click AuthManager/LogInScreen/SignUpButton",
                $"type AuthManager/SignUpScreen/Email {email}", $"type AuthManager/SignUpScreen/UserName {userName}",
                "type AuthManager/SignUpScreen/Password Secret123x", "type AuthManager/SignUpScreen/ConfirmPassword Secret123x",
                "click AuthManager/SignUpScreen/LegalAgeToggle", "click AuthManager/SignUpScreen/CreateAccountButton", "wait 5",
                $"confirm {email}",
                $"type AuthManager/SignInScreen/Email {email}", "type AuthManager/SignInScreen/Password Secret123x",
                "click AuthManager/SignInScreen/LoginButton");
            Assert.True(EngineLoop.RunUntil(() => AccountProfile.instance && AccountProfile.instance.IsInit, 30), "the profile didn't load");
            return email;
        }

        public virtual void Dispose()
        {
            // A new machine for the next test (its own user folder holds no saved session): no objects, no Photon rooms.
            EngineLoop.Reset();
            NewProcess();
            try { Directory.Delete(UserFolder, true); } catch (IOException) { }
        }

        /// <summary>Quits as the end of the console's input does, then starts again in the same user folder.</summary>
        protected void Restart()
        {
            GameConsole.Run(new StringReader(""), TextWriter.Null);
            NewProcess();
            Boot();
        }

        /// <summary>As a new process would: no Photon connection or rooms, and the game's static events lose the handlers of the
        /// objects destroyed.</summary>
        static void NewProcess()
        {
            Photon.Pun.PhotonCloud.Reset();
            foreach (var type in typeof(AuthManager).Assembly.GetTypes())
                if (!type.ContainsGenericParameters)
                    foreach (var f in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
        }
    }
}
