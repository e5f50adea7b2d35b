/*
 * Shared test fixtures. On first use, StandIn starts a helper process on two free loopback ports,
 * one for the PosP socket and one for the web API, and collects its standard output. Listener
 * queues each SDK callback so a test can wait for it. signedIn chains these: it builds a
 * RemoteCaller pointed at both ports, logs in, and blocks until the listener receives the result.
 * Test parallelization is switched off for the assembly, so tests that share static SDK state and
 * the spool file run one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorvoVia.Sdk;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Reply
    {
        public int command, success;
        public string response;
    }

    // Collects what the SDK hands its listener (BackgroundWorker completions run on pool threads here).
    public class Listener : NorvoViaListener
    {
        /// <summary>
        /// Callbacks can arrive on pool threads, so a thread-safe blocking queue hands them to the
        /// test thread.
        /// </summary>
        private readonly BlockingCollection<Reply> mReplies = new BlockingCollection<Reply>();

        public void onNorvoViaResponse(int command, int success, string response)
        {
            mReplies.Add(new Reply { command = command, success = success, response = response });
        }

        public Reply poll()
        {
            Reply r;
            // Returns null at once when nothing is queued.
            mReplies.TryTake(out r);
            return r;
        }

        public Reply next()
        {
            Reply r;
            // Waits up to 20 s, then fails the test.
            Assert.True(mReplies.TryTake(out r, 20000), "no reply from the SDK");
            return r;
        }
    }

    // Starts stubs/PlatformStandIn (copied beside the tests) on two free loopback ports.
    public static class StandIn
    {
        /// <summary>
        /// Both ports are picked once, when the type is first used, and passed to the helper
        /// process on its command line.
        /// </summary>
        public static readonly int PosPPort = freePort(), WebPort = freePort();
        public static readonly StringBuilder Out = new StringBuilder();
        public static readonly string WebServer = "http://127.0.0.1:" + WebPort + "/api";
        /// <summary>
        /// Null when WINSPOOL_DIR is unset, in which case Path.Combine in the print capture throws.
        /// </summary>
        public static readonly string SpoolDir = Environment.GetEnvironmentVariable("WINSPOOL_DIR");

        static StandIn()
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlatformStandIn.exe") + "\" " + PosPPort + " " + WebPort + " api")
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            // Output lines come in on another thread, so every read and write of Out takes the
            // same lock.
            p.OutputDataReceived += (o, e) => { lock (Out) Out.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            // The helper is killed when the test domain unloads, so no process keeps holding the
            // ports.
            AppDomain.CurrentDomain.DomainUnload += (o, e) => p.Kill();
            // Waits up to 10 s for the helper to print a line containing PosP before tests
            // connect.
            for (int i = 0; i < 100 && !output().Contains("PosP"); i++) Thread.Sleep(100);
        }

        public static string output()
        {
            lock (Out) return Out.ToString();
        }

        public static int freePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static RemoteCaller caller()
        {
            return new RemoteCaller(WebServer, "code", "1.0", "127.0.0.1", PosPPort, "10001");
        }

        // Signs in the way the clients do: web login, key download, sign-in.
        public static RemoteCaller signedIn(Listener l, string user = "13800000001")
        {
            RemoteCaller c = caller();
            // loginPos reports through the listener, so the next queued reply is the login result.
            c.loginPos(l, user, "123456");
            Reply r = l.next();
            Assert.True(r.success == PosPCaller.SUCCESS, r.response);
            return c;
        }
    }
}
