// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET on a background task (5 s timeout).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request times out after 5 seconds, whereas a UnityWebRequest has no timeout by
        /// default.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private readonly string url;

        private UnityWebRequest(string url) { this.url = url; downloadHandler = new DownloadHandler(); }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        /// <summary>True when the request failed to reach the server (a system error, as in the engine).</summary>
        public bool isError { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }

        public AsyncOperation Send()
        {
            AsyncOperation op = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url))
                        downloadHandler.text = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    isError = true;
                }
                finally
                {
                    op.Complete();
                }
            });
            return op;
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
