// Stand-in for Unity's UnityWebRequest (not Unity itself), on real HTTP through HttpClient.
// Only the members that src/ calls.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();

        readonly string url;
        volatile bool done;

        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public float downloadProgress { get; private set; }
        public bool isDone => done;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public AsyncOperation SendWebRequest()
        {
            _ = Task.Run(Send);
            return new AsyncOperation(() => isDone);
        }

        async Task Send()
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                long length = response.Content.Headers.ContentLength ?? 0;
                var body = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        if (length > 0) downloadProgress = (float)body.Length / length;
                    }
                }
                if (response.IsSuccessStatusCode)
                {
                    // In this stub, only a success status reaches the handler. Unity's handlers
                    // also receive the body of an error response, so here text stays empty after a
                    // 404.
                    downloadHandler.Receive(body.ToArray());
                    result = Result.Success;
                }
                else
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            downloadProgress = 1;
            done = true;
        }

        /// <summary>
        /// This does nothing here, unlike Unity's Dispose, which frees the request and its
        /// handlers; a send still in flight keeps running.
        /// </summary>
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        byte[] data;

        public string text => data == null ? "" : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] body) { data = body; }
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        public DownloadHandlerFile(string path) { this.path = path; }

        internal override void Receive(byte[] body) => File.WriteAllBytes(path, body);
    }
}
