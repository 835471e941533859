// Stand-in for Unity's obsolete WWW / WWWForm: posts the form for real with HttpClient (10 s time-out).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>
    /// The request starts in the constructor. The first look at isDone, error or text waits for it
    /// (at most the time-out), so game time does not depend on the network. If WWW_REDIRECT is set
    /// (e.g. http://127.0.0.1:5055) the request goes to that scheme, host and port instead, keeping
    /// the original path and query.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly TimeSpan timeout = TimeSpan.FromSeconds(10);
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource cancel = new CancellationTokenSource(timeout);
        readonly Task<(string text, string error)> request;
        bool finished;
        string textValue = "";
        string errorValue;

        public WWW(string url, WWWForm form)
        {
            request = Post(url, form);
        }

        public bool isDone { get { Finish(); return true; } }

        public string error { get { Finish(); return errorValue; } }

        public string text { get { Finish(); return textValue; } }

        public void Dispose()
        {
            if (!request.IsCompleted) cancel.Cancel();
            cancel.Dispose();
        }

        async Task<(string text, string error)> Post(string url, WWWForm form)
        {
            try
            {
                Uri target = Target(url);
                using var content = new FormUrlEncodedContent(form?.fields ?? new List<KeyValuePair<string, string>>());
                using HttpResponseMessage response = await client.PostAsync(target, content, cancel.Token).ConfigureAwait(false);
                string body = await response.Content.ReadAsStringAsync(cancel.Token).ConfigureAwait(false);
                if (response.IsSuccessStatusCode) return (body, null);
                return (body, (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (OperationCanceledException)
            {
                return ("", "Request timeout");
            }
            catch (Exception e)
            {
                return ("", e.GetBaseException().Message);
            }
        }

        static Uri Target(string url)
        {
            var original = new Uri(url);
            string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
            if (string.IsNullOrEmpty(redirect)) return original;
            var to = new Uri(redirect);
            return new UriBuilder(original) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
        }

        void Finish()
        {
            if (finished) return;
            finished = true;
            // Post never throws and the token ends it at the time-out; the extra second is only a guard.
            if (request.Wait(timeout + TimeSpan.FromSeconds(1)))
            {
                (textValue, errorValue) = request.Result;
            }
            else
            {
                errorValue = "Request timeout";
            }
        }
    }
}
