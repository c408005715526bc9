// Stand-in for Unity's engine: UnityWebRequest over real HTTP through HttpClient (only what src/ uses).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbPUT = "PUT";
        /// <summary>
        /// Every request shares this fixed 10 second limit, and a request that runs past it ends as
        /// a network error through the catch below; Unity's default timeout of 0 sets no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Stored only: Send never reads it, so the upload is never chunked, whatever the value.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone => operation != null && operation.isDone;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation();
            operation.task = Task.Run(Send);
            return operation;
        }

        async Task Send()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler._data ?? Array.Empty<byte>());
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        (message.Content ??= new ByteArrayContent(Array.Empty<byte>())).Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var response = await client.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler._data = body;
                responseCode = (long)response.StatusCode;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            Volatile.Write(ref operation._done, true);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        internal override void Wait() => task.Wait();
    }

    public class UploadHandler { internal byte[] _data; }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] _data;
        public byte[] data => _data;
        public string text => _data == null ? "" : Encoding.UTF8.GetString(_data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
