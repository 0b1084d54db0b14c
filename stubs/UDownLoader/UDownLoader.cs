// Stand-in for ThisisGame's UDownLoader (file downloader): a real HTTP download to the target file; callbacks come through Update().
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace ThisisGame
{
    /// <summary>
    /// Downloads a URL into a file off the player loop (the loop waits for it as for any real work) and queues
    /// progress, failure and completion; the owner's Update() call hands them to the callbacks on the loop.
    /// </summary>
    public class UDownLoader
    {
        static readonly HttpClient http = new HttpClient();
        readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
        CancellationTokenSource cancel;

        public Action<string, long, long> OnDownLoadProgress;
        public Action<string, Exception> OnDownLoadFailed;
        public Action<string, string> OnDownLoadCompleted;

        public void DownLoadFileAsync(string url, string filePath)
        {
            cancel?.Cancel();
            cancel = new CancellationTokenSource();
            var token = cancel.Token;
            EngineLoop.Track(Task.Run(() => Download(url, filePath, token)));
        }

        async Task Download(string url, string filePath, CancellationToken token)
        {
            try
            {
                using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? 0, received = 0;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                using (var source = await response.Content.ReadAsStreamAsync(token))
                using (var file = File.Create(filePath))
                {
                    var buffer = new byte[81920];
                    int n;
                    while ((n = await source.ReadAsync(buffer, token)) > 0)
                    {
                        await file.WriteAsync(buffer.AsMemory(0, n), token);
                        received += n;
                        long r = received;
                        events.Enqueue(() => OnDownLoadProgress?.Invoke(url, r, total));
                    }
                }
                events.Enqueue(() => OnDownLoadCompleted?.Invoke(url, filePath));
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { }
            catch (Exception e) { events.Enqueue(() => OnDownLoadFailed?.Invoke(url, e)); }
        }

        /// <summary>Hands the queued progress, failure and completion to the callbacks (call it each frame).</summary>
        public void Update()
        {
            while (events.TryDequeue(out var e)) e();
        }

        /// <summary>Stops the download; the partial file stays.</summary>
        public void PauseDownload() => cancel?.Cancel();

        /// <summary>Stops the download and drops the callbacks not yet handed out.</summary>
        public void Release()
        {
            cancel?.Cancel();
            events.Clear();
        }
    }
}
