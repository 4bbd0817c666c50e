// Stand-in for the web backend: console entry that serves seed.json until Ctrl+C or SIGTERM; see README.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
            using ManualResetEventSlim stop = new ManualResetEventSlim();
            using PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            using BackendServer server = new BackendServer(url, Path.Combine(AppContext.BaseDirectory, "seed.json"));
            server.Start();
            Console.WriteLine("Backend stand-in listening on " + url);
            stop.Wait();
        }
    }
}
