// Stand-in for UnityEngine.Networking (UnityWebRequest and its download handlers): real HTTP through HttpClient, run off the main thread.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly string _url;
        private readonly string _method;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation _operation;

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            _url = url;
            _method = method;
            this.downloadHandler = downloadHandler;
        }

        // Seconds; 0 = no limit.
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone => _operation != null && _operation.isDone;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler());

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD", null);

        // Nothing native to release here.
        public void Dispose()
        {
        }

        public string GetResponseHeader(string name) => _headers.TryGetValue(name, out var value) ? value : null;

        /// <summary>
        /// A second call here starts another send and replaces the operation, while Unity throws
        /// for a request that was already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _operation = new UnityWebRequestAsyncOperation(this);
            Task.Run(Send);
            return _operation;
        }

        /// <summary>
        /// The request runs on the thread pool, so result, error and headers change off the frame
        /// loop's thread. done is set after them, so a reader that waits for isDone finds them
        /// filled.
        /// </summary>
        private async Task Send()
        {
            using var cancel = new CancellationTokenSource();
            if (timeout > 0)
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(_method), _url);
                using var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                    _headers[header.Key] = string.Join(", ", header.Value);
                // A failing status leaves the download handler empty here, while Unity still hands
                // the response body to it.
                if (!response.IsSuccessStatusCode)
                {
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                    result = Result.ProtocolError;
                }
                else
                {
                    if (downloadHandler != null)
                        await downloadHandler.Receive(response.Content, cancel.Token);
                    result = Result.Success;
                }
            }
            catch (Exception e)
            {
                error = cancel.IsCancellationRequested ? "Request timeout" : e.Message;
                result = Result.ConnectionError;
            }
            _operation.done = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest) => this.webRequest = webRequest;

        public UnityWebRequest webRequest { get; }
    }

    // The default handler keeps the body in memory.
    public class DownloadHandler
    {
        internal byte[] bytes;

        internal virtual async Task Receive(HttpContent content, CancellationToken cancel) => bytes = await content.ReadAsByteArrayAsync(cancel);
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;

        public DownloadHandlerFile(string path) => _path = path;

        internal override async Task Receive(HttpContent content, CancellationToken cancel)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            await using var file = File.Create(_path);
            await content.CopyToAsync(file, cancel);
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        // Size from the PNG header (IHDR); other formats give 0x0.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var b = www.downloadHandler.bytes;
            bool png = b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            return png
                ? new Texture2D(BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)))
                : new Texture2D(0, 0);
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());
    }
}
