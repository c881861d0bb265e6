// Stand-in for the engine's (Unity 4) WWW and WWWForm: a real HTTP POST of the form's fields, run
// in the background; a coroutine that yields it resumes when it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task request;
        public string error { get; private set; }
        public string text { get; private set; }
        public bool isDone { get { return request.IsCompleted; } }

        public WWW(string url, WWWForm form)
        {
            request = Post(url, form);
        }

        async Task Post(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = string.Empty;
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>Escapes a value for a query string (a space becomes "+").</summary>
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }

        internal void Wait() { request.Wait(TimeSpan.FromSeconds(15)); }
    }
}
