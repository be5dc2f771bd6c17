// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP with HttpClient, and file://
// URLs read from disk. The frame after a request is sent waits for its answer, then completes its
// operation. A host that the program maps (UnityEngine.StandIn.Hosts) is asked at the mapped address.
// Each request carries the game clock's unix time (header X-StandIn-Clock), so that a server
// stand-in runs on it too.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone { get; private set; }
        public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(operation);
                return operation;
            }
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), Hosts.Resolve(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (_headers.TryGetValue("Content-Type", out string type)) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var header in _headers)
                if (header.Key != "Content-Type") message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            message.Headers.TryAddWithoutValidation("X-StandIn-Clock", Engine.GameUnixTime.ToString("R", System.Globalization.CultureInfo.InvariantCulture));

            System.Threading.Tasks.Task<HttpResponseMessage> sending = Client.SendAsync(message);
            System.Threading.Tasks.Task<byte[]> reading = sending.ContinueWith(t => t.Result.Content.ReadAsByteArrayAsync().Result);
            Engine.Await(reading, () =>
            {
                if (reading.IsCompletedSuccessfully)
                {
                    responseCode = (long)sending.Result.StatusCode;
                    if (downloadHandler != null && !(isHttpError && downloadHandler is DownloadHandlerAssetBundle)) downloadHandler.data = reading.Result;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode;
                }
                else
                {
                    isNetworkError = true;
                    error = (reading.Exception?.GetBaseException() ?? sending.Exception?.GetBaseException())?.Message ?? "Cannot connect to destination host";
                }
                isDone = true;
                operation.Finish();
            });
            return operation;
        }

        /// <summary>A file:// URL: the file's bytes, or a network error when there is no such file.</summary>
        void ReadFile(UnityWebRequestAsyncOperation operation)
        {
            string path = Uri.UnescapeDataString(url.Substring("file:".Length));
            while (path.StartsWith("//")) path = path.Substring(1);
            System.Threading.Tasks.Task<byte[]> reading = System.Threading.Tasks.Task.Run(() => System.IO.File.ReadAllBytes(path));
            Engine.Await(reading, () =>
            {
                if (reading.IsCompletedSuccessfully)
                {
                    responseCode = 200;
                    if (downloadHandler != null) downloadHandler.data = reading.Result;
                }
                else
                {
                    isNetworkError = true;
                    error = "Cannot connect to destination host";
                }
                isDone = true;
                operation.Finish();
            });
        }

        /// <summary>Unity's older name for SendWebRequest.</summary>
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Dispose() { }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>
    /// The program's host settings (not Unity's), as a hosts file: a request to a mapped host goes to
    /// the address given for it, with the URL's path after it. Nothing else is redirected.
    /// </summary>
    public static class Hosts
    {
        static readonly Dictionary<string, string> _addresses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Sends the host's requests to the address (e.g. "http://127.0.0.1:8642/standin/bundles/").</summary>
        public static void Map(string host, string address) => _addresses[host] = address.EndsWith("/") ? address : address + "/";

        internal static string Resolve(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !_addresses.TryGetValue(uri.Host, out string address)) return url;
            return address + uri.PathAndQuery.TrimStart('/');
        }
    }
}
