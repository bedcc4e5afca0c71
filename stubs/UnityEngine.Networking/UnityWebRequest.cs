// Stand-in for UnityEngine.Networking's UnityWebRequest: real HTTP through one shared HttpClient.
// A request is done when the answer has come. A frame that has requests in flight waits at its end
// for their answers, so a request sent in one frame is done by the next one whatever the machine's
// speed (the game's seconds do not run on while the network is busy).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Every request here times out after 30 seconds with the error "Request timeout", while a
        /// Unity request has no timeout unless its timeout property is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<Task> listInFlight = new List<Task>();

        static UnityWebRequest()
        {
            EngineLoop.OnPackagesUpdate += WaitInFlight;
            EngineLoop.OnReset += () => { lock (listInFlight) listInFlight.Clear(); };
        }

        readonly string strUrl;
        readonly string strMethod;
        readonly List<KeyValuePair<string, string>> listHeaders = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool bDone;

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return bDone; } }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            strUrl = url;
            strMethod = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value (" + name + ")");
            listHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task task = Task.Run(Send);
            lock (listInFlight) listInFlight.Add(task);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(strMethod), strUrl);
                // The body goes out with no Content-Type header unless one was set, unlike Unity,
                // where an upload handler with no content type sends application/octet-stream.
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                foreach (KeyValuePair<string, string> h in listHeaders)
                {
                    if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    // Content-Type and the like belong to the content; a GET gets an empty one to carry them.
                    if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null) downloadHandler.data = body;
                    downloadedBytes = (ulong)body.Length;
                    if (responseCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                    else
                        result = Result.Success;
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
            }
            bDone = true;
        }

        static void WaitInFlight()
        {
            Task[] tasks;
            lock (listInFlight)
            {
                tasks = listInFlight.ToArray();
                listInFlight.Clear();
            }
            if (tasks.Length > 0) Task.WaitAll(tasks);
        }

        public void Dispose()
        {
            if (!bDone) cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        public override bool isDone { get { return request.isDone; } }
    }

    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        // Null until an answer has come, as when the connection failed.
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }
}
