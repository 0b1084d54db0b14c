// Stand-in for UnityEngine.AssetBundle and Caching (Unity engine): a bundle is a JSON file naming its scenes and assets.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>A bundle file is a JSON array of scene paths, or {"scenes": [...], "assets": [...]}. Scenes load through
    /// SceneManager by path (the host registers them with SceneManager.AddScene); assets are looked up by name in
    /// Resources.Assets (host-registered).</summary>
    public class AssetBundle : Object
    {
        string[] scenes = Array.Empty<string>(), assets = Array.Empty<string>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = File.Exists(path) ? Read(File.ReadAllBytes(path), Path.GetFileName(path)) : null;
            if (bundle == null) Debug.LogError($"Unable to read header from archive file: {path}");
            return bundle;
        }

        internal static AssetBundle Read(byte[] data, string name)
        {
            try
            {
                var token = JToken.Parse(Encoding.UTF8.GetString(data));
                var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(name) };
                if (token is JArray list) bundle.scenes = list.ToObject<string[]>();
                else if (token is JObject o)
                {
                    bundle.scenes = o["scenes"]?.ToObject<string[]>() ?? bundle.scenes;
                    bundle.assets = o["assets"]?.ToObject<string[]>() ?? bundle.assets;
                }
                else return null;
                return bundle;
            }
            catch (Exception e) when (e is Newtonsoft.Json.JsonException || e is ArgumentException) { return null; }
        }

        public string[] GetAllScenePaths() => (string[])scenes.Clone();
        /// <summary>Asset names in lower case, as Unity gives them.</summary>
        public string[] GetAllAssetNames() => assets.Select(a => a.ToLowerInvariant()).ToArray();

        /// <summary>Finds an asset by its full name or its file name without extension, in any case.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            var key = assets.FirstOrDefault(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(a), name, StringComparison.OrdinalIgnoreCase));
            return key == null ? null : Resources.Load<T>(key);
        }
        public Object[] LoadAllAssets() => assets.Select(Resources.Load).Where(o => o != null).ToArray();

        /// <summary>Frees the bundle: the bundle object itself becomes null, as in Unity. Assets come from the shared
        /// Resources registry, so those are kept either way.</summary>
        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    /// <summary>The versioned bundle cache used by UnityWebRequestAssetBundle, under Application.temporaryCachePath.</summary>
    public static class Caching
    {
        static string Folder => Path.Combine(Application.temporaryCachePath, "AssetBundleCache");
        internal static string PathFor(string url, uint version) =>
            Path.Combine(Folder, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url.Split('?')[0]))), version.ToString());
        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
