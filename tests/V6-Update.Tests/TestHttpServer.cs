/*
 * Serves in-memory files over HTTP on a loopback port for the update tests. The constructor picks
 * a free port, starts the HttpListener and a background accept loop that hands each request to the
 * thread pool. Answer waits Delay milliseconds, records "METHOD name" in Requests and replies with
 * 404 for an unknown name, headers only for HEAD, or the body for GET. Files should be filled
 * before the code under test sends requests, and Dispose closes the listener, which ends the
 * accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Update-Server für die Tests: liefert die Dateien aus <see cref="Files"/> auf 127.0.0.1 (GET und HEAD).
    /// </summary>
    internal sealed class TestHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public TestHttpServer()
        {
            this.Files = new Dictionary<string, byte[]>();
            this.Requests = new List<string>();
            this.Url = "http://127.0.0.1:" + FreePort() + "/";
            this.listener.Prefixes.Add(this.Url);
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public Dictionary<string, byte[]> Files { get; private set; }

        /// <summary>
        /// Die Anfragen, z. B. "GET X.zip".
        /// </summary>
        public List<string> Requests { get; private set; }

        /// <summary>
        /// Verzögerung jeder Antwort in Millisekunden.
        /// </summary>
        public int Delay { get; set; }

        /// <summary>
        /// Binding port 0 lets the system choose an unused port; the listener is stopped at once so
        /// the caller can bind that number itself.
        /// </summary>
        public static int FreePort()
        {
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return port;
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Dispose has closed the listener, and returning ends
                    // the background thread.
                    return;
                }

                // Answering on the thread pool keeps a delayed reply from blocking further
                // accepts; context is declared inside the loop, so each work item captures its
                // own.
                ThreadPool.QueueUserWorkItem(state => this.Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Thread.Sleep(this.Delay);
            string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
            // Answers run concurrently on pool threads, so additions to Requests are serialized.
            lock (this.Requests)
            {
                this.Requests.Add(context.Request.HttpMethod + " " + name);
            }

            byte[] data;
            if (!this.Files.TryGetValue(name, out data))
            {
                context.Response.StatusCode = 404;
            }
            else if (context.Request.HttpMethod == "HEAD")
            {
                context.Response.ContentLength64 = data.Length;
            }
            else
            {
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }

            context.Response.Close();
        }
    }
}
