// Stand-in for UnityEngine.WWW (Unity engine): real downloads with HttpClient (or file reads), polled by coroutines;
// the licence server's requests go to its stand-in (stubs/Dreamlo) and never to the network.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> m_Task;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Dreamlo.LicenceServer.Serves(url) ? Task.FromResult(Dreamlo.LicenceServer.Answer()) : Fetch(Host.RewriteUrl(url));
        }

        static async Task<byte[]> Fetch(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) url = new Uri(url).LocalPath;
            if (!url.Contains("://")) return await File.ReadAllBytesAsync(url).ConfigureAwait(false);
            using var response = await s_Client.GetAsync(url).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode) throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}");
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads again.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public string url { get; }
        public bool isDone => m_Task.IsCompleted;
        /// <summary>
        /// Progress jumps straight from 0 to 1, where Unity reports partial values during a
        /// download.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public string error => !isDone ? null : m_Task.IsFaulted ? (m_Task.Exception.InnerException ?? m_Task.Exception).Message : m_Task.IsCanceled ? "Request timeout" : null;
        public byte[] bytes => isDone && !m_Task.IsFaulted && !m_Task.IsCanceled ? m_Task.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get
            {
                var b = bytes;
                int w = 8, h = 8;
                // Only the width and height are read, from a PNG or JPEG header. No pixels are
                // decoded.
                if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
                {
                    w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                    h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                }
                else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
                    for (int i = 2; i + 9 < b.Length; i += 2 + (b[i + 2] << 8 | b[i + 3]))
                    {
                        if (b[i] != 0xFF) break;
                        if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3) { h = b[i + 5] << 8 | b[i + 6]; w = b[i + 7] << 8 | b[i + 8]; break; }
                    }
                return new Texture2D(w, h);
            }
        }

        public void Dispose() { }
    }
}
