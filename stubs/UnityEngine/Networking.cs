// Stand-in for UnityEngine.Networking: UnityWebRequest reads file:// URIs from disk and other URIs with
// HttpClient, on a worker task; download handlers keep the bytes (or a Texture2D holding them).
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Texture2D : Object
    {
        internal readonly byte[] data;

        internal Texture2D(byte[] data)
        {
            this.data = data;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        internal virtual void Complete(byte[] bytes, bool succeeded)
        {
            data = bytes;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture(bool readable)
        {
        }

        // Null when the request failed.
        public Texture2D texture { get; private set; }

        internal override void Complete(byte[] bytes, bool succeeded)
        {
            base.Complete(bytes, succeeded);
            texture = succeeded ? new Texture2D(bytes) : null;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private readonly CancellationTokenSource abort = new CancellationTokenSource();

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(Uri uri)
        {
            return new UnityWebRequest(uri.AbsoluteUri) { downloadHandler = new DownloadHandler() };
        }

        public DownloadHandler downloadHandler { get; set; }

        // Set (with isNetworkError or isHttpError) once the operation is done, if the request failed.
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        // The operation is done when the worker task ends; the results are set before that.
        public AsyncOperation SendWebRequest()
        {
            return new AsyncOperation(Task.Run(Fetch));
        }

        private async Task Fetch()
        {
            byte[] bytes = null;
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    bytes = await File.ReadAllBytesAsync(uri.LocalPath, abort.Token);
                }
                else
                {
                    using HttpResponseMessage response = await client.GetAsync(uri, abort.Token);
                    bytes = await response.Content.ReadAsByteArrayAsync(abort.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
                bytes = null;
            }
            downloadHandler?.Complete(bytes, error is null);
        }

        // Aborts a request still in flight.
        public void Dispose()
        {
            abort.Cancel();
        }
    }
}
