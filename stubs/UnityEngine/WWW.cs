// Stand-in for the engine's WWW and WWWForm: a real download through HttpClient (GET, or POST with a form),
// file:// read from disk (a relative path, as file://Resources/NAME, from the player's folder); text, bytes, error and texture once done. It is a yield instruction for coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> download;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                download = Read(Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(url.Substring(7))));
            else if (form == null)
                download = client.GetByteArrayAsync(url);
            else
                download = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ContinueWith(t => t.Result.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync().Result);
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { try { download.Wait(); } catch (AggregateException) { } }
        }

        static Task<byte[]> Read(string path) { return Task.Run(() => File.ReadAllBytes(path)); }

        public bool isDone { get { return download.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!isDone || download.Status == TaskStatus.RanToCompletion) return null;
                var e = download.Exception?.GetBaseException();
                return e == null ? "Request cancelled" : e.Message;
            }
        }

        public byte[] bytes { get { return isDone && download.Status == TaskStatus.RanToCompletion ? download.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        /// <summary>The downloaded image (its size read from a PNG header); other data gives the 8x8 error image.</summary>
        public Texture2D texture
        {
            get
            {
                var b = bytes;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                    return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
                return new Texture2D(8, 8);
            }
        }
    }
}
