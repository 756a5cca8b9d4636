// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm, doing their HTTP request when created.
// RAP_SERVER_URL (such as http://127.0.0.1:8090) points every request at that server, keeping path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly byte[] bytes = new byte[0];
        AudioClip clip;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            string server = Environment.GetEnvironmentVariable("RAP_SERVER_URL");
            if (server != null)
            {
                url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            try
            {
                HttpResponseMessage response = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
                Debug.Log("WWW " + url + ": " + error);
            }
        }

        public string error { get; private set; }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>
        /// Reads the body as WAV only, unlike Unity's WWW, which also decodes other formats such as
        /// Ogg.
        /// </summary>
        public AudioClip audioClip { get { return clip ?? (clip = AudioClip.FromWav(bytes)); } }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }
    }
}
