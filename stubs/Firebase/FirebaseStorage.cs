// Stand-in for Cloud Storage for Firebase (Firebase.Storage): files kept by their URL in a JSON file: only what src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static readonly Dictionary<FirebaseApp, FirebaseStorage> instances = new Dictionary<FirebaseApp, FirebaseStorage>();
        internal static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        internal static string SaveFile;

        /// <summary>Host side: the files are kept in this JSON file from now on (URL to base64 bytes, saved at each upload), loaded from it when it exists.</summary>
        public static void Open(string path)
        {
            lock (Files)
            {
                Files.Clear();
                if (File.Exists(path)) foreach (var f in JsonConvert.DeserializeObject<Dictionary<string, byte[]>>(File.ReadAllText(path))) Files[f.Key] = f.Value;
                SaveFile = path;
            }
        }

        public static FirebaseStorage GetInstance(FirebaseApp app)
        {
            lock (instances)
            {
                if (!instances.TryGetValue(app, out FirebaseStorage storage)) instances[app] = storage = new FirebaseStorage();
                return storage;
            }
        }

        /// <summary>Any URL (gs:// or http) names a folder or file; nothing is fetched from it.</summary>
        public StorageReference GetReferenceFromUrl(string url) => new StorageReference(url.TrimEnd('/'));
    }

    public sealed class StorageReference
    {
        readonly string url;

        internal StorageReference(string url) { this.url = url; }

        public StorageReference Child(string path) => new StorageReference(url + "/" + path.Trim('/'));

        /// <summary>Faults with FirebaseException 404 when no file is there, 413 when it is larger than maxDownloadSizeBytes.</summary>
        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes) => FirebaseCall.Run(() =>
        {
            byte[] bytes;
            lock (FirebaseStorage.Files)
            {
                if (!FirebaseStorage.Files.TryGetValue(url, out bytes)) throw new FirebaseException(404, "Object does not exist at location: " + url);
            }
            if (bytes.Length > maxDownloadSizeBytes) throw new FirebaseException(413, "Object is larger than " + maxDownloadSizeBytes + " bytes.");
            return (byte[])bytes.Clone();
        });

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata) => FirebaseCall.Run(() =>
        {
            lock (FirebaseStorage.Files)
            {
                FirebaseStorage.Files[url] = (byte[])bytes.Clone();
                File.WriteAllText(FirebaseStorage.SaveFile, JsonConvert.SerializeObject(FirebaseStorage.Files));
            }
            return new StorageMetadata { Md5Hash = Convert.ToBase64String(MD5.HashData(bytes)) };
        });
    }

    public sealed class MetadataChange
    {
        public string ContentType { get; set; }
    }

    public sealed class StorageMetadata
    {
        /// <summary>Base64 of the MD5 of the stored bytes.</summary>
        public string Md5Hash { get; internal set; }
    }
}
