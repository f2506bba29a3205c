// Stand-in for Unity's Networking module: a real form POST through HttpClient. The first poll of
// isDone reports the request under way; later polls wait for the answer.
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
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text = "";
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gets a ten-second client timeout. Unity's UnityWebRequest timeout
        /// defaults to 0, which means no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        readonly WWWForm form;
        readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        Task<string> task;
        bool polled;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public float uploadProgress => task == null ? 0 : 1;
        public float downloadProgress => task != null && task.IsCompleted ? 1 : 0;

        UnityWebRequest(string url, WWWForm form)
        {
            this.url = url;
            this.form = form;
        }

        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, form);

        /// <summary>
        /// Unity's SendWebRequest returns a UnityWebRequestAsyncOperation; this stub returns the
        /// request itself.
        /// </summary>
        public UnityWebRequest SendWebRequest()
        {
            task = Send();
            return this;
        }

        async Task<string> Send()
        {
            try
            {
                var response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancellation.Token);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // A failed or timed-out request gives empty text here and sets no error. Unity
                // reports the failure through the request's result and error.
                return "";
            }
        }

        public bool isDone
        {
            get
            {
                if (!polled)
                {
                    polled = true;
                    return false;
                }
                if (!task.IsCompleted)
                    task.Wait(TimeSpan.FromSeconds(15));
                downloadHandler.text = task.IsCompleted ? task.Result : "";
                return true;
            }
        }

        public void Abort() => cancellation.Cancel();
        public void Dispose() => cancellation.Dispose();
    }
}
