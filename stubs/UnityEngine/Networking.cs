// Stand-in for the engine's WWW and WWWForm: real HTTP through HttpClient, and file:// read from disk (a relative
// path, as file://Resources/NAME, from the player's folder). A WWW is a request started at once; a coroutine that
// yields it resumes when the answer is in. A form with binary data goes as multipart/form-data, else as url-encoded fields.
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
        internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add((fieldName, contents, fileName, mimeType));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var content = new MultipartFormDataContent();
            foreach (var f in fields) content.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files)
            {
                var file = new ByteArrayContent(f.data);
                file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mimeType);
                content.Add(file, f.name, f.fileName);
            }
            return content;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { body = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(url.Substring(7)))); }
                catch (IOException e) { failure = e.Message; }
                task = Task.CompletedTask;
            }
            else task = Send(() => form == null ? client.GetAsync(url) : client.PostAsync(url, form.Content()));
        }

        async Task Send(Func<Task<HttpResponseMessage>> request)
        {
            try
            {
                using var response = await request().ConfigureAwait(false);
                body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { failure = e.InnerException?.Message ?? e.Message; }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public byte[] bytes { get { task.Wait(); return body; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public string error { get { task.Wait(); return failure; } }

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

        /// <summary>The frame loop doesn't keep wall-clock time, so the yielding coroutine waits here for the answer.</summary>
        public override bool keepWaiting { get { task.Wait(); return false; } }
    }
}
