// Stand-in for Firestore's references, queries and listener registrations (Firebase.Firestore): only what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    public enum Source { Default }

    public sealed class SetOptions
    {
        /// <summary>Merges the given fields (nested maps field by field) into the document instead of replacing it.</summary>
        public static SetOptions MergeAll { get; } = new SetOptions();
    }

    public sealed class DocumentReference
    {
        internal DocumentReference(string path) { Path = path; }

        /// <summary>The slash-separated path from the root, e.g. "users/ID/Profile/PlayerData".</summary>
        public string Path { get; }
        public string Id => Path.Substring(Path.LastIndexOf('/') + 1);
        public CollectionReference Parent => new CollectionReference(Path.Substring(0, Path.LastIndexOf('/')));

        public CollectionReference Collection(string collectionId) => new CollectionReference(Path + "/" + collectionId);

        public Task<DocumentSnapshot> GetSnapshotAsync(Source source = Source.Default) => FirebaseCall.Run(() => FirebaseFirestore.Read(Path));

        public Task SetAsync(object documentData, SetOptions options = null) =>
            FirebaseCall.Run(() => FirebaseFirestore.Write(Path, FirestoreConvert.ToDocument(documentData), options == SetOptions.MergeAll));

        public Task DeleteAsync() => FirebaseCall.Run(() => FirebaseFirestore.Write(Path, null, false));

        /// <summary>Calls back at once with the current snapshot, then after each write to this document.</summary>
        public ListenerRegistration Listen(Action<DocumentSnapshot> callback) =>
            new ListenerRegistration(path => path == Path, () => { DocumentSnapshot s = FirebaseFirestore.Read(Path); return () => callback(s); });
    }

    /// <summary>The documents of one collection (by path) or of every collection with one id (collection group), in path order.</summary>
    public class Query
    {
        readonly string collectionPath, groupId;

        internal Query(string collectionPath, string groupId) { this.collectionPath = collectionPath; this.groupId = groupId; }

        bool Holds(string documentPath)
        {
            string parent = documentPath.Substring(0, documentPath.LastIndexOf('/'));
            return groupId == null ? parent == collectionPath : parent.Substring(parent.LastIndexOf('/') + 1) == groupId;
        }

        QuerySnapshot Read() => new QuerySnapshot(FirebaseFirestore.Read(Holds));

        public Task<QuerySnapshot> GetSnapshotAsync(Source source = Source.Default) => FirebaseCall.Run(Read);

        /// <summary>Calls back at once with the current result, then after each write to a document of it.</summary>
        public ListenerRegistration Listen(Action<QuerySnapshot> callback) =>
            new ListenerRegistration(Holds, () => { QuerySnapshot s = Read(); return () => callback(s); });
    }

    public sealed class CollectionReference : Query
    {
        internal CollectionReference(string path) : base(path, null) { Path = path; }

        public string Path { get; }
        public string Id => Path.Substring(Path.LastIndexOf('/') + 1);
        /// <summary>The document holding this collection; null for a root collection.</summary>
        public DocumentReference Parent => Path.Contains('/') ? new DocumentReference(Path.Substring(0, Path.LastIndexOf('/'))) : null;

        public DocumentReference Document(string documentId) => new DocumentReference(Path + "/" + documentId);

        /// <summary>Stores the data as a new document with a generated 20-character id.</summary>
        public Task<DocumentReference> AddAsync(object documentData) => FirebaseCall.Run(() =>
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            DocumentReference document = Document(new string(Enumerable.Range(0, 20).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray()));
            FirebaseFirestore.Write(document.Path, FirestoreConvert.ToDocument(documentData), false);
            return document;
        });
    }

    /// <summary>
    /// A live listener. Snapshots are taken when the data changes and delivered on the SynchronizationContext the listener was
    /// made on (the player loop's), or at once when there is none.
    /// </summary>
    public sealed class ListenerRegistration : IDisposable
    {
        readonly Func<string, bool> watches;
        readonly Func<Action> take;
        readonly SynchronizationContext context = SynchronizationContext.Current;
        volatile bool stopped;

        internal ListenerRegistration(Func<string, bool> watches, Func<Action> take)
        {
            this.watches = watches;
            this.take = take;
            FirebaseFirestore.Watch(this, true);
            Deliver();
        }

        internal void Changed(string path)
        {
            if (!stopped && watches(path)) Deliver();
        }

        void Deliver()
        {
            Action deliver = take();
            if (context == null) deliver();
            else context.Post(_ => { if (!stopped) deliver(); }, null);
        }

        public void Stop()
        {
            stopped = true;
            FirebaseFirestore.Watch(this, false);
        }

        public void Dispose() => Stop();
    }
}
