using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
                catch (Exception e) { output.WriteLine($"! {e}"); }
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
                case "realwait": RealWait(double.Parse(arg, CultureInfo.InvariantCulture)); return;
                case "key": { var k = Key(arg); Input.Press(k); EngineLoop.Step(); Input.Release(k); break; }
                case "hold":
                {
                    var (name, seconds) = Last(arg);
                    var k = Key(name); Input.Press(k);
                    EngineLoop.Run(float.Parse(seconds, CultureInfo.InvariantCulture));
                    Input.Release(k); break;
                }
                case "press": Input.Press(Key(arg)); break;
                case "release": Input.Release(Key(arg)); break;
                case "mouse": { var (x, y) = Last(arg); Input.mousePosition = new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0f); break; }
                case "click": EngineLoop.RunStarts(); Click(Find(arg)); break;
                case "type": { var (path, text) = First(arg); Type(Find(path), text); break; }
                case "pick": { var (path, index) = Last(arg); Pick(Find(path), int.Parse(index)); break; }
                case "slide": { var (path, value) = Last(arg); Find(path).GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture); break; }
                case "enter": Contact(arg, "OnTriggerEnter"); break;
                case "leave": Contact(arg, "OnTriggerExit"); break;
                case "show": Show(output); return;
                case "where": Where(arg, output); return;
                case "load": SceneManager.LoadScene(arg); break;
                case "confirm": output.WriteLine(Firebase.Auth.FirebaseAuth.ConfirmEmail(arg) ? $"confirmed {arg}" : $"! no verification mail for {arg}"); break;
                case "reset": { var (email, password) = First(arg); output.WriteLine(Firebase.Auth.FirebaseAuth.ResetPassword(email, password) ? $"reset {email}" : $"! no reset mail for {email}, or a weak password"); break; }
                case "receive": RemotePlayers.Receive(arg, output); break;
                case "remote": RemotePlayers.Execute(arg, output); break;
                case "start": RemotePlayers.StartTournament(arg, output); break;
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

        static (string, string) First(string arg)
        {
            int i = arg.IndexOf(' ');
            return i < 0 ? (arg, "") : (arg.Substring(0, i), arg.Substring(i + 1));
        }

        /// <summary>A pointer click: down, up and click on the object's active handlers, as the event system sends them.</summary>
        public static void Click(GameObject target)
        {
            var raycaster = target.GetComponentInParent<BaseRaycaster>();
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerCurrentRaycast = new RaycastResult { gameObject = target, module = raycaster } };
            foreach (var h in target.GetComponents<IPointerDownHandler>().Where(Live)) h.OnPointerDown(data);
            foreach (var h in target.GetComponents<IPointerUpHandler>().Where(Live)) h.OnPointerUp(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>().Where(Live)) h.OnPointerClick(data);
        }
        static bool Live(object handler) => !(handler is Behaviour b) || b.isActiveAndEnabled;

        /// <summary>Types into an input field as a player does: its text changes, then editing ends.</summary>
        public static void Type(GameObject target, string text)
        {
            if (target.GetComponent<TMP_InputField>() is TMP_InputField tmp) { tmp.text = text; tmp.onEndEdit.Invoke(text); }
            else if (target.GetComponent<InputField>() is InputField field) { field.text = text; field.onEndEdit.Invoke(text); }
            else throw new ArgumentException($"{target.name} has no input field");
        }

        public static void Pick(GameObject target, int index)
        {
            if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) dropdown.value = index;
            else throw new ArgumentException($"{target.name} has no dropdown");
        }

        /// <summary>Runs the loop for that many real seconds, a frame each FrameTime of real time, for the game's real-time
        /// waits (Task.Delay), which simulated seconds don't wait for.</summary>
        static void RealWait(double seconds)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            for (int frame = 1; watch.Elapsed.TotalSeconds < seconds && !EngineLoop.QuitRequested; frame++)
            {
                EngineLoop.Step();
                System.Threading.Thread.Sleep(Math.Max(0, (int)(frame * EngineLoop.FrameTime * 1000 - watch.ElapsedMilliseconds)));
            }
        }

        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>Finds an active object by its hierarchy path; a part that ends in #N is the Nth (from 1) of the siblings of that name.</summary>
        public static GameObject Find(string path)
        {
            int mark = path.IndexOf('#');
            if (mark < 0) return GameObject.Find(path) is GameObject go && go.activeInHierarchy ? go : throw new ArgumentException($"no active object at {path}");
            int cut = path.LastIndexOf('/', mark);
            var found = cut < 0 ? null : Find(path.Substring(0, cut)).transform;
            foreach (var part in path.Substring(cut + 1).Split('/'))
            {
                var (name, n) = part.Contains('#') ? (part.Substring(0, part.IndexOf('#')), int.Parse(part.Substring(part.IndexOf('#') + 1))) : (part, 1);
                var siblings = found == null ? UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null)
                    : Enumerable.Range(0, found.childCount).Select(found.GetChild);
                found = siblings.Where(t => t.name == name).Skip(n - 1).FirstOrDefault() ?? throw new ArgumentException($"no object at {path}");
            }
            return found.gameObject.activeInHierarchy ? found.gameObject : throw new ArgumentException($"no active object at {path}");
        }

        /// <summary>The player's collider enters or leaves the trigger at path, and both sides are told as the engine tells
        /// them: the trigger's object, and (where the trigger has a collider) the player collider's object and its body's
        /// object (where different).</summary>
        static void Contact(string path, string message)
        {
            var trigger = Find(path);
            var player = GameObject.FindWithTag("Player") ?? throw new ArgumentException("no object tagged Player");
            var collider = player.GetComponent<Collider>();
            EngineLoop.SendToScripts(trigger, message, collider);
            var triggerCollider = trigger.GetComponent<Collider>();
            if (!triggerCollider) return;
            EngineLoop.SendToScripts(player, message, triggerCollider);
            var body = collider ? collider.attachedRigidbody : null;
            if (body && body.gameObject != player) EngineLoop.SendToScripts(body.gameObject, message, triggerCollider);
        }

        /// <summary>Where an object is on the screen: its position through the main camera in pixels, as `mouse` takes them,
        /// and whether it is in view (in front of the camera and within the screen).</summary>
        static void Where(string path, TextWriter output)
        {
            var p = Camera.main.WorldToScreenPoint(Find(path).transform.position);
            bool seen = p.z > 0f && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
            output.WriteLine(FormattableString.Invariant($"{path}: {p.x:0} {p.y:0} {(seen ? "in view" : "out of view")}"));
        }

        /// <summary>The active scene, then each active text and input field with its path.</summary>
        static void Show(TextWriter output)
        {
            output.WriteLine($"Scene: {SceneManager.GetActiveScene().name}");
            foreach (var (path, text) in Texts.Visible()) output.WriteLine($"{path}: {text}");
        }
    }
}
