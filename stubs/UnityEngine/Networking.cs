// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP with HttpClient. The frame
// after a request is sent waits for its answer, then completes its operation. Each request carries
// the game clock's unix time (header X-StandIn-Clock), so that a server stand-in runs on it too.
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

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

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
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation { webRequest = this };
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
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
                    if (downloadHandler != null) downloadHandler.data = reading.Result;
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

        /// <summary>Unity's older name for SendWebRequest.</summary>
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Dispose() { }
    }
}
