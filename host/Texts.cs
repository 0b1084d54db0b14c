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
            for (int i = 0; i < SceneManager.sceneCount; i++)
                foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects().Where(g => g.activeInHierarchy))
                    foreach (var c in root.GetComponentsInChildren<Component>())
                        if (TextOf(c) is string s && s.Trim() != "") yield return (PathOf(c.transform), s.Replace("\n", " "));
        }

        /// <summary>The text of an enabled UI text component (Text, TMP_Text), or null.</summary>
        public static string TextOf(Component c) => c switch
        {
            TMPro.TMP_Text t when t.enabled => t.text,
            UnityEngine.UI.Text t when t.enabled => t.text,
            _ => null
        };
    }
}
