// Stand-in for the web backend: answers POST <endpoint>.php with plain text from an in-memory store; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>
    /// HTTP server on url (e.g. "http://127.0.0.1:8090/"), store filled from the seed file.
    /// Requests are answered one at a time.
    /// </summary>
    public class BackendServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Store _store;

        public BackendServer(string url, string seedPath)
        {
            _store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seedPath));
            _listener.Prefixes.Add(url);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        /// <summary>
        /// Copy of the stored assessment sessions of a patient, in stored order.
        /// </summary>
        public List<AssessmentSessionRow> AssessmentSessions(string patientId)
        {
            lock (_store)
            {
                return _store.assessment_sessions.Where(s => s.patient_id == patientId).ToList();
            }
        }

        public List<ClinicianRow> Clinicians()
        {
            lock (_store)
            {
                return _store.clinicians.ToList();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Request failed: " + e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string path = context.Request.Url.AbsolutePath;
            string endpoint = path.EndsWith(".php") ? Path.GetFileNameWithoutExtension(path) : null;
            string answer;
            lock (_store)
            {
                answer = endpoint == null ? null : _store.Answer(endpoint, HttpUtility.ParseQueryString(body));
            }
            Console.WriteLine(path + " -> " + (answer == null ? "404" : answer.Length > 80 ? answer.Substring(0, 80) + "..." : answer));
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = "text/plain; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "Error: unknown endpoint");
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
