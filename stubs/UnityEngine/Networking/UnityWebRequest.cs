// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation (Unity engine): real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>Finishes on the loop thread once the request has its answer; awaitable and yieldable.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal void Finish() => Complete();
        public Awaiter GetAwaiter() => new Awaiter(this);
        public readonly struct Awaiter : INotifyCompletion
        {
            readonly UnityWebRequestAsyncOperation op;
            public Awaiter(UnityWebRequestAsyncOperation op) => this.op = op;
            public bool IsCompleted => op.isDone;
            public void OnCompleted(Action continuation) => op.completed += _ => continuation();
            public void GetResult() { }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly List<(string name, string value)> requestHeaders = new List<(string, string)>();
        Dictionary<string, string> responseHeaders;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        long received, expected = -1;
        internal Func<byte[]> cached;   // set by UnityWebRequestAssetBundle when the asked version is in the cache

        public UnityWebRequest(string url) : this(url, "GET") { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        /// <summary>Unity's error text ("HTTP/1.1 404 Not Found", "Cannot connect to destination host"), or null.</summary>
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => operation != null && operation.isDone;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public float downloadProgress => isDone ? 1f : operation == null ? -1f : expected > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / expected) : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        /// <summary>A multipart/form-data POST of the sections.</summary>
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            string boundary = Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Write(string s) { var b = System.Text.Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            foreach (var s in multipartFormSections)
            {
                Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{s.sectionName}\"" + (s.fileName != null ? $"; filename=\"{s.fileName}\"" : "") + "\r\n");
                Write($"Content-Type: {s.contentType ?? "text/plain; charset=utf-8"}\r\n\r\n");
                body.Write(s.sectionData, 0, s.sectionData.Length);
                Write("\r\n");
            }
            Write($"--{boundary}--\r\n");
            return new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(body.ToArray()) { contentType = "multipart/form-data; boundary=" + boundary },
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        /// <summary>
        /// Unity rejects an empty header name and refuses headers once the request has been sent;
        /// this stub appends every pair, and a repeated name is sent once per call.
        /// </summary>
        public void SetRequestHeader(string name, string value) => requestHeaders.Add((name, value));
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;

        /// <summary>Starts the request off the loop thread; the returned operation completes on the loop thread
        /// (through the SynchronizationContext current here) and simulated time waits for it.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unity throws InvalidOperationException when a request is sent a second time; this
            // stub replaces the operation and starts another fetch.
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var context = SynchronizationContext.Current;
            EngineLoop.BeginWork();
            Task.Run(async () =>
            {
                byte[] body = null;
                try { body = await Fetch(); }
                catch (Exception e) { Fail(Result.ConnectionError, Describe(e)); }
                void Finish()
                {
                    if (downloadHandler != null && body != null)
                    {
                        downloadHandler.bytes = body;
                        string failure = result == Result.InProgress ? downloadHandler.Process(url) : null;
                        if (failure != null) Fail(Result.DataProcessingError, failure);
                    }
                    if (result == Result.InProgress) result = Result.Success;
                    operation.Finish();
                }
                try { if (context != null) context.Post(_ => Finish(), null); else Finish(); }
                finally { EngineLoop.EndWork(); }
            });
            return operation;
        }

        async Task<byte[]> Fetch()
        {
            if (cached != null) { var bytes = cached(); received = bytes.Length; responseCode = 200; return bytes; }
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
                throw new UriFormatException();
            using var request = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (var (name, value) in requestHeaders)
            {
                if (request.Content != null && name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    request.Content.Headers.Remove(name);
                    request.Content.Headers.TryAddWithoutValidation(name, value);
                }
                else request.Headers.TryAddWithoutValidation(name, value);
            }
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            responseCode = (long)response.StatusCode;
            responseHeaders = response.Headers.Concat(response.Content.Headers)
                .GroupBy(h => h.Key, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => string.Join(", ", g.SelectMany(h => h.Value)), StringComparer.OrdinalIgnoreCase);
            expected = response.Content.Headers.ContentLength ?? -1;
            var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
            var data = new MemoryStream();
            var buffer = new byte[81920];
            for (int n; (n = await stream.ReadAsync(buffer, cancel.Token)) > 0;)
            {
                data.Write(buffer, 0, n);
                Interlocked.Add(ref received, n);
            }
            if (responseCode >= 400)
                Fail(Result.ProtocolError, $"HTTP/{response.Version.Major}.{response.Version.Minor} {responseCode} {response.ReasonPhrase}");
            return data.ToArray();
        }

        void Fail(Result r, string message) { result = r; error = message; }

        static string Describe(Exception e)
        {
            if (e is OperationCanceledException) return "Request aborted";
            if (e is UriFormatException) return "Malformed URL";
            if (e is HttpRequestException h)
                switch (h.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                    case HttpRequestError.ConnectionError: return "Cannot connect to destination host";
                    case HttpRequestError.SecureConnectionError: return "Unable to complete SSL connection";
                }
            return "Unknown Error";
        }

        /// <summary>Aborts a request still in flight.</summary>
        public void Dispose() { if (!isDone) cancel.Cancel(); }
    }
}
