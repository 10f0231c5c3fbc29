/*
 * Stand-in for the Unity engine's WWW and WWWForm (plain, no rendering): a real HTTP request
 * through one shared HttpClient, made synchronously in the constructor (10 s timeout), so the
 * request is done at once. GET without data, POST of the form (urlencoded UTF-8) or of raw bytes.
 * responseHeaders carries the response headers plus "STATUS", the status line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    /// <summary>The form as application/x-www-form-urlencoded text.</summary>
    public class WWWForm
    {
        internal readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0)
            {
                body.Append('&');
            }
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }
    }

    public class WWW
    {
        private const string FormContentType = "application/x-www-form-urlencoded";
        // No proxy: the game server stand-in is local.
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(10)
        };

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private byte[] body = new byte[0];

        public WWW(string url)
        {
            send(url, null);
        }

        public WWW(string url, WWWForm form)
        {
            send(url, form == null ? null : Encoding.UTF8.GetBytes(form.body.ToString()));
        }

        public WWW(string url, byte[] postData)
        {
            send(url, postData);
        }

        public bool isDone
        {
            get { return true; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(body); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return headers; }
        }

        /// <summary>Form encoding: a space becomes '+'.</summary>
        public static string EscapeURL(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);
        }

        private void send(string url, byte[] postData)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    ByteArrayContent content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new MediaTypeHeaderValue(FormContentType) { CharSet = "utf-8" };
                    request.Content = content;
                }
                using (HttpResponseMessage response = client.Send(request))
                {
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(buffer);
                        body = buffer.ToArray();
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    {
                        headers[header.Key] = string.Join(", ", header.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                    {
                        headers[header.Key] = string.Join(", ", header.Value);
                    }
                    headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception)
            {
                body = new byte[0];
                headers.Clear();
            }
        }
    }
}
