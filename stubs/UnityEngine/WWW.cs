// Stands in for the Unity engine's WWW: a GET through HttpClient, polled with isDone; EscapeURL encodes a space as '+'.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> fetch;

        public WWW(string url)
        {
            this.url = url;
            fetch = Fetch(url);
        }

        static async Task<byte[]> Fetch(string url)
        {
            using (HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false))
            {
                if (!r.IsSuccessStatusCode) throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                return await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
        }

        public string url { get; }
        public bool isDone { get { return fetch.IsCompleted; } }

        // Null while running or on success; the failure's message otherwise.
        public string error
        {
            get
            {
                if (!fetch.IsCompleted || fetch.Status == TaskStatus.RanToCompletion) return null;
                Exception e = fetch.Exception?.GetBaseException();
                return e == null ? "Cancelled" : e.Message;
            }
        }

        public byte[] bytes { get { return isDone && error == null ? fetch.Result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // No image decoder stands in here: the texture keeps its size and pixels.
        public void LoadImageIntoTexture(Texture2D tex) { }

        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }
    }
}
