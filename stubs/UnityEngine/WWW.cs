// Stands in for Unity's engine API (UnityEngine): WWW and WWWForm, real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] data;
        string failure;

        public WWW(string url) : this(url, (HttpContent)null) { }
        public WWW(string url, WWWForm form) : this(url, form.Content()) { }

        WWW(string url, HttpContent content)
        {
            task = Fetch(url, content);
        }

        async Task Fetch(string url, HttpContent content)
        {
            try
            {
                using var res = content == null ? await client.GetAsync(url) : await client.PostAsync(url, content);
                data = await res.Content.ReadAsByteArrayAsync();
                if (!res.IsSuccessStatusCode) failure = $"{(int)res.StatusCode} {res.ReasonPhrase}";
            }
            catch (Exception e) { failure = e.InnerException?.Message ?? e.Message; data = new byte[0]; }
        }

        // frames run faster than real time here: a routine waiting on a request blocks until it is answered
        internal void Wait() => task.Wait();
        public string error { get { task.Wait(); return failure; } }
        public byte[] bytes { get { task.Wait(); return data; } }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        // a download that is no image leaves an 8x8 texture, as Unity's "?" image
        public void LoadImageIntoTexture(Texture2D tex) { if (!tex.LoadImage(bytes)) tex.Resize(8, 8); }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        internal HttpContent Content() => new FormUrlEncodedContent(fields);
    }
}
