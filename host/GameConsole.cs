using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>Stands for the screen, keyboard and mouse: one command a line, the player loop runs between them.</summary>
    public static class GameConsole
    {
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "") continue;
                try { Execute(line.Trim(), output); }
                catch (Exception e) { output.WriteLine($"! {e.Message}"); }
            }
            if (!EngineLoop.QuitRequested) Application.Quit();
        }

        /// <summary>Runs one command, then at least one frame.</summary>
        public static void Execute(string line, TextWriter output)
        {
            var parts = line.Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait": EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return;
                case "key": { var k = Key(arg); Input.Press(k); EngineLoop.Step(); Input.Release(k); break; }
                case "hold":
                {
                    var (name, seconds) = Last(arg);
                    var k = Key(name); Input.Press(k);
                    EngineLoop.Run(float.Parse(seconds, CultureInfo.InvariantCulture));
                    Input.Release(k); break;
                }
                case "enter": Contact(arg, "OnTriggerEnter"); break;
                case "leave": Contact(arg, "OnTriggerExit"); break;
                case "show": Show(output); return;
                default: output.WriteLine($"! unknown command: {parts[0]}"); return;
            }
            EngineLoop.Step();
        }

        static (string, string) Last(string arg)
        {
            int i = arg.LastIndexOf(' ');
            if (i < 0) throw new ArgumentException("expected: NAME VALUE");
            return (arg.Substring(0, i).Trim(), arg.Substring(i + 1));
        }

        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>Finds an active object by its hierarchy path.</summary>
        public static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException($"no active object at {path}");

        /// <summary>The player's collider enters or leaves the trigger at path: the engine's contact message.</summary>
        static void Contact(string path, string message)
        {
            var trigger = Find(path);
            var player = GameObject.FindWithTag("Player") ?? throw new ArgumentException("no object tagged Player");
            var collider = player.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name.EndsWith("Collider"));
            EngineLoop.SendToScripts(trigger, message, collider);
        }

        /// <summary>The active scene, then each active text with its path.</summary>
        static void Show(TextWriter output)
        {
            output.WriteLine($"Scene: {SceneManager.GetActiveScene().name}");
            foreach (var (path, text) in Texts.Visible()) output.WriteLine($"{path}: {text}");
        }
    }
}
