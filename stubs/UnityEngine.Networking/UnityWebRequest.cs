// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient, and file reads for file paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";

        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        /// <summary>
        /// A second send is not checked: each call starts a new fetch and queues another
        /// completion, unlike Unity, which throws InvalidOperationException once a request has been
        /// sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            var task = Fetch();
            PendingOperations.Add(() =>
            {
                if (!task.IsCompleted) return false;
                Finish(task.Result);
                operation.Complete();
                return true;
            });
            return operation;
        }

        // Runs off the main thread; its outcome is applied by Finish on the main thread.
        async Task<(byte[] body, long code, Result result, string error)> Fetch()
        {
            try
            {
                var uri = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri) uri = new Uri(Path.GetFullPath(url));
                if (uri.IsFile)
                    return (await File.ReadAllBytesAsync(uri.LocalPath), 0, Result.Success, null);

                var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                foreach (var header in headers)
                {
                    if (message.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    else
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using var response = await client.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                long code = (long)response.StatusCode;
                if (code >= 400)
                    return (body, code, Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase);
                return (body, code, Result.Success, null);
            }
            catch (Exception e)
            {
                return (null, 0, Result.ConnectionError, e.InnerException?.Message ?? e.Message);
            }
        }

        void Finish((byte[] body, long code, Result result, string error) outcome)
        {
            responseCode = outcome.code;
            result = outcome.result;
            error = outcome.error;
            if (outcome.body != null && downloadHandler != null)
            {
                string failure = downloadHandler.Receive(outcome.body);
                if (failure != null && result == Result.Success)
                {
                    result = Result.DataProcessingError;
                    error = failure;
                }
            }
            isDone = true;
        }

        /// <summary>
        /// Only the handler references are dropped here, and the handlers are not disposed, unlike
        /// Unity, which by default also disposes the download and upload handlers.
        /// </summary>
        public void Dispose()
        {
            downloadHandler = null;
            uploadHandler = null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest) { this.webRequest = webRequest; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }
    }
}
