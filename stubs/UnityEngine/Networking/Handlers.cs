// Stand-in for Unity's download/upload handlers, multipart form sections, UnityWebRequestTexture and UnityWebRequestAssetBundle (Unity engine).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        /// <summary>Turns the received body into content on the loop thread; returns an error text or null.</summary>
        internal virtual string Process(string url) => null;
        public void Dispose() { }

        internal static T Checked<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.result == UnityWebRequest.Result.ConnectionError) throw new InvalidOperationException(www.error);
            return www.downloadHandler as T ?? throw new InvalidOperationException("Can't get content from downloadHandler");
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        public static Texture2D GetContent(UnityWebRequest www) => Checked<DownloadHandlerTexture>(www).texture;
        internal override string Process(string url)
        {
            var t = new Texture2D(2, 2);
            // Decoding goes through this stub's LoadImage, so only PNG bodies succeed; Unity also
            // decodes JPG data here.
            if (!t.LoadImage(bytes)) return "Failed to decode texture data";
            texture = t;
            return null;
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal string cachePath;
        public AssetBundle assetBundle { get; private set; }
        public static AssetBundle GetContent(UnityWebRequest www) => Checked<DownloadHandlerAssetBundle>(www).assetBundle;
        internal override string Process(string url)
        {
            assetBundle = AssetBundle.Read(bytes, Path.GetFileName(url.Split('?')[0]));
            if (assetBundle == null) return "Failed to decompress data for the AssetBundle";
            if (cachePath != null && !File.Exists(cachePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                File.WriteAllBytes(cachePath, bytes);
            }
            return null;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] body;
        public byte[] data => body;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => body = data;
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType ?? "application/octet-stream";
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>Downloads a bundle, or takes it from Caching when this version of it is stored there.</summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            // The crc argument is ignored. Unity checks the downloaded bundle against a nonzero
            // CRC and fails the request when it does not match.
            string path = Caching.PathFor(uri, version);
            var www = new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle { cachePath = path } };
            if (File.Exists(path)) www.cached = () => File.ReadAllBytes(path);
            return www;
        }
    }
}
