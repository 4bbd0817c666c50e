// Stand-in for the game engine's WWWForm and UnityWebRequest (UnityEngine, UnityEngine.Networking): real HTTP via HttpClient; see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields, sent url-encoded.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    /// <summary>Yielded by coroutines; done when the request has ended.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    /// <summary>An HTTP POST made on a worker thread; results are plain fields written before isDone turns true.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly string m_Url;
        private readonly WWWForm m_Form;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();

        private UnityWebRequest(string url, WWWForm form)
        {
            m_Url = url;
            m_Form = form;
        }

        /// <summary>Seconds before the request is abandoned; 0 waits without limit.</summary>
        public int timeout { get; set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        /// <summary>
        /// Each call starts another POST; Unity allows one send per request and throws on a second
        /// call.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            _ = Run(operation);
            return operation;
        }

        private async Task Run(UnityWebRequestAsyncOperation operation)
        {
            try
            {
                if (timeout > 0)
                {
                    m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                }
                using FormUrlEncodedContent content = new FormUrlEncodedContent(m_Form.fields);
                using HttpResponseMessage response = await s_Client.PostAsync(m_Url, content, m_Cancel.Token);
                downloadHandler.text = await response.Content.ReadAsStringAsync(m_Cancel.Token);
                if (response.IsSuccessStatusCode)
                {
                    result = Result.Success;
                }
                else
                {
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                    result = Result.ProtocolError;
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation from Dispose also lands here and is reported as a timeout,
                // whereas Unity reports an aborted request with its own message.
                error = "Request timeout";
                result = Result.ConnectionError;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            operation.isDone = true;
        }

        /// <summary>Abandons a request still running.</summary>
        public void Dispose()
        {
            m_Cancel.Cancel();
        }
    }
}
