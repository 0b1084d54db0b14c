using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>The texts a player would see: each active text component, with its hierarchy path.</summary>
    public static class Texts
    {
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        public static IEnumerable<(string path, string text)> Visible()
        {
            // The loaded scenes' objects, then those kept across scenes (DontDestroyOnLoad), which no scene lists.
            var roots = Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
                .Concat(Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.scene.name == "DontDestroyOnLoad").Select(t => t.gameObject));
            foreach (var root in roots.Where(g => g.activeInHierarchy))
                foreach (var c in root.GetComponentsInChildren<Component>())
                    if (TextOf(c) is string s && s.Trim() != "") yield return (PathOf(c.transform), s.Replace("\n", " "));
        }

        /// <summary>The text of an enabled UI text component (Text, TMP_Text), or an input field's shown text (masked, one * a
        /// character, where it is a password field), or null.</summary>
        public static string TextOf(Component c) => c switch
        {
            TMPro.TMP_Text t when t.enabled => t.text,
            UnityEngine.UI.Text t when t.enabled => t.text,
            TMPro.TMP_InputField f when f.enabled => f.contentType == TMPro.TMP_InputField.ContentType.Password || f.inputType == TMPro.TMP_InputField.InputType.Password ? new string('*', f.text.Length) : f.text,
            UnityEngine.UI.InputField f when f.enabled => f.text,
            _ => null
        };
    }
}
