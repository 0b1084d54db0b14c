// Stand-in for Cloud Firestore (Firebase.Firestore): one document store for the process, kept in a JSON file, with listeners and a JSON seed loader: only what src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Firestore
{
    public sealed class FirebaseFirestoreSettings
    {
        /// <summary>Kept for the caller; reads go to the store either way.</summary>
        public bool PersistenceEnabled { get; set; } = true;
    }

    public sealed class FirebaseFirestore
    {
        static readonly Dictionary<FirebaseApp, FirebaseFirestore> instances = new Dictionary<FirebaseApp, FirebaseFirestore>();
        // Document path -> fields. A stored map is never changed in place (writes store a new one), so snapshots can share it.
        static readonly SortedDictionary<string, Dictionary<string, object>> documents = new SortedDictionary<string, Dictionary<string, object>>(StringComparer.Ordinal);
        static readonly List<ListenerRegistration> listeners = new List<ListenerRegistration>();
        static string file;

        public static FirebaseFirestore GetInstance(FirebaseApp app)
        {
            lock (instances)
            {
                if (!instances.TryGetValue(app, out FirebaseFirestore db)) instances[app] = db = new FirebaseFirestore();
                return db;
            }
        }

        public FirebaseFirestoreSettings Settings { get; } = new FirebaseFirestoreSettings();

        public CollectionReference Collection(string path) => new CollectionReference(path);

        /// <summary>Every collection with this id, at any depth.</summary>
        public Query CollectionGroup(string collectionId) => new Query(null, collectionId);

        /// <summary>Runs the callback, then stores its writes together unless a document it read has changed since; then it runs
        /// again, up to 5 times in all.</summary>
        public Task<T> RunTransactionAsync<T>(Func<Transaction, Task<T>> callback) => Task.Run(async () =>
        {
            for (int attempt = 1; ; attempt++)
            {
                var transaction = new Transaction();
                T result = await callback(transaction);
                lock (documents)
                {
                    if (transaction.Reads.All(read => documents.GetValueOrDefault(read.Key) == read.Value))
                    {
                        foreach (var write in transaction.Writes) Write(write.Key, write.Value, false);
                        return result;
                    }
                }
                if (attempt == 5) throw new InvalidOperationException("The transaction's documents kept changing.");
            }
        });

        /// <summary>Host side: the store is kept in this file from now on (a map of document paths to their fields, saved at each
        /// write): loaded from it when it exists, else from the seed.</summary>
        public static void Open(string path, string seedPath)
        {
            lock (documents)
            {
                file = null;
                documents.Clear();
                if (!File.Exists(path)) LoadSeed(seedPath);
                else foreach (JProperty document in ReadJson(path).Properties()) documents[document.Name] = (Dictionary<string, object>)FromJson(document.Value);
                file = path;
            }
        }

        static JObject ReadJson(string path)
        {
            using var reader = new JsonTextReader(File.OpenText(path)) { DateParseHandling = DateParseHandling.DateTime };
            return (JObject)JToken.ReadFrom(reader);
        }

        /// <summary>A stored value as JSON writes it: a Timestamp as its ISO-8601 date, which the loader reads back as one.</summary>
        static object ToJson(object value) => value switch
        {
            Timestamp t => t.ToDateTime(),
            Dictionary<string, object> map => map.ToDictionary(e => e.Key, e => ToJson(e.Value)),
            List<object> list => list.Select(ToJson).ToList(),
            _ => value,
        };

        /// <summary>
        /// Host side: loads a JSON file into the store. Its top level maps collection ids to collections; a collection maps
        /// document ids to documents; a document maps field names to values, and may hold its subcollections under the key
        /// "__collections__" (shaped as the top level). Integers are stored as long, other numbers as double, ISO-8601 date
        /// strings as Timestamp. A document holding only "__collections__" is not created itself.
        /// </summary>
        public static void LoadSeed(string jsonPath) => SeedCollections("", ReadJson(jsonPath));

        static void SeedCollections(string parent, JObject collections)
        {
            foreach (JProperty collection in collections.Properties())
            {
                foreach (JProperty document in ((JObject)collection.Value).Properties())
                {
                    string path = parent + collection.Name + "/" + document.Name;
                    var fields = (JObject)document.Value;
                    if (fields["__collections__"] is JObject sub) SeedCollections(path + "/", sub);
                    var data = fields.Properties().Where(p => p.Name != "__collections__").ToDictionary(p => p.Name, p => FromJson(p.Value));
                    if (data.Count > 0 || !fields.ContainsKey("__collections__")) Write(path, data, false);
                }
            }
        }

        static object FromJson(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JTokenType.Array: return token.Select(FromJson).ToList();
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Date: return Timestamp.FromDateTime(token.Value<DateTime>());
                case JTokenType.Null: return null;
                default: return ((JValue)token).Value;
            }
        }

        /// <summary>The document's stored map (null when missing), which a write replaces and never changes.</summary>
        internal static Dictionary<string, object> Stored(string path)
        {
            lock (documents) return documents.GetValueOrDefault(path);
        }

        internal static DocumentSnapshot Read(string path)
        {
            lock (documents) return new DocumentSnapshot(new DocumentReference(path), documents.GetValueOrDefault(path));
        }

        internal static List<DocumentSnapshot> Read(Func<string, bool> matches)
        {
            lock (documents) return documents.Where(d => matches(d.Key)).Select(d => new DocumentSnapshot(new DocumentReference(d.Key), d.Value)).ToList();
        }

        /// <summary>Stores (data), merges into (merge) or deletes (null data) a document, then tells the listeners that watch it.</summary>
        internal static void Write(string path, Dictionary<string, object> data, bool merge)
        {
            ListenerRegistration[] watching;
            lock (documents)
            {
                if (data == null) documents.Remove(path);
                else documents[path] = merge && documents.TryGetValue(path, out var old) ? FirestoreConvert.Merge(old, data) : data;
                if (file != null) File.WriteAllText(file, JsonConvert.SerializeObject(documents.ToDictionary(d => d.Key, d => ToJson(d.Value))));
                watching = listeners.ToArray();
            }
            foreach (ListenerRegistration listener in watching) listener.Changed(path);
        }

        internal static void Watch(ListenerRegistration listener, bool on)
        {
            lock (documents) { if (on) listeners.Add(listener); else listeners.Remove(listener); }
        }
    }

    /// <summary>A transaction's reads (the stored maps it saw) and its writes, stored when it commits.</summary>
    public sealed class Transaction
    {
        internal readonly Dictionary<string, Dictionary<string, object>> Reads = new Dictionary<string, Dictionary<string, object>>();
        internal readonly Dictionary<string, Dictionary<string, object>> Writes = new Dictionary<string, Dictionary<string, object>>();

        public Task<DocumentSnapshot> GetSnapshotAsync(DocumentReference document)
        {
            Dictionary<string, object> data = FirebaseFirestore.Stored(document.Path);
            Reads[document.Path] = data;
            return Task.FromResult(new DocumentSnapshot(document, data));
        }

        public void Set(DocumentReference document, object documentData) => Writes[document.Path] = FirestoreConvert.ToDocument(documentData);
    }
}
