// Stand-in for Firestore's DocumentSnapshot and QuerySnapshot (Firebase.Firestore): only what src/ calls.
using System.Collections;
using System.Collections.Generic;

namespace Firebase.Firestore
{
    public sealed class DocumentSnapshot
    {
        readonly Dictionary<string, object> data;

        internal DocumentSnapshot(DocumentReference reference, Dictionary<string, object> data) { Reference = reference; this.data = data; }

        /// <summary>Server timestamps are filled in when written here, so every behaviour reads the same.</summary>
        public enum ServerTimestampBehavior { None }

        public DocumentReference Reference { get; }
        public string Id => Reference.Id;
        public bool Exists => data != null;

        /// <summary>A copy of the fields (null when the document doesn't exist).</summary>
        public Dictionary<string, object> ToDictionary() => (Dictionary<string, object>)FirestoreConvert.Copy(data);

        /// <summary>The document as T: a [FirestoreData] class filled from its [FirestoreProperty] fields; default(T) when it doesn't exist.</summary>
        public T ConvertTo<T>(ServerTimestampBehavior serverTimestampBehavior = ServerTimestampBehavior.None) =>
            data == null ? default : (T)FirestoreConvert.FromStored(data, typeof(T));

        /// <summary>The field at a dotted path, converted to T; false when the document or the field is missing.</summary>
        public bool TryGetValue<T>(string path, out T value)
        {
            value = default;
            object current = data;
            foreach (string name in path.Split('.'))
            {
                if (!(current is Dictionary<string, object> map) || !map.TryGetValue(name, out current)) return false;
            }
            value = (T)FirestoreConvert.FromStored(current, typeof(T));
            return true;
        }
    }

    public sealed class QuerySnapshot : IEnumerable<DocumentSnapshot>
    {
        readonly List<DocumentSnapshot> documents;

        internal QuerySnapshot(List<DocumentSnapshot> documents) { this.documents = documents; }

        public IEnumerable<DocumentSnapshot> Documents => documents;
        public int Count => documents.Count;
        public DocumentSnapshot this[int index] => documents[index];

        public IEnumerator<DocumentSnapshot> GetEnumerator() => documents.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
