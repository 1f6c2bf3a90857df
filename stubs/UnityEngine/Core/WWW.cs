// Stand-in for Unity's UnityEngine.WWW (not Unity): a real HTTP GET in the background.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task _task;
        volatile bool _isDone;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url)
        {
            this.url = url;
            _task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await s_client.GetAsync(url).ConfigureAwait(false))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    _error = (e.InnerException ?? e).Message;
                }
                finally
                {
                    _isDone = true;
                }
            });
        }

        public string url { get; private set; }

        /// <summary>
        /// Reports 0 until the download ends; Unity counts bytes as they arrive.
        /// </summary>
        public int bytesDownloaded { get { return _isDone ? _bytes.Length : 0; } }

        public override bool keepWaiting { get { return !_isDone; } }

        /// <summary>
        /// Empty here; Unity's Dispose aborts a download still running.
        /// </summary>
        public void Dispose() { }
    }
}
