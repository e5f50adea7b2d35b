using System;
using System.Collections.Concurrent;
using System.IO;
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
        private readonly BlockingCollection<Reply> mReplies = new BlockingCollection<Reply>();

        public void onNorvoViaResponse(int command, int success, string response)
        {
            mReplies.Add(new Reply { command = command, success = success, response = response });
        }

        public Reply next()
        {
            Reply r;
            Assert.True(mReplies.TryTake(out r, 20000), "no reply from the SDK");
            return r;
        }
    }

    // Runs stubs/PlatformStandIn in this process on two free loopback ports.
    public static class StandIn
    {
        public static readonly int PosPPort = freePort(), WebPort = freePort();
        public static readonly StringWriter Out = new StringWriter();
        public static readonly string WebServer = "http://127.0.0.1:" + WebPort + "/api";
        public static readonly string SpoolDir = Environment.GetEnvironmentVariable("WINSPOOL_DIR");

        static StandIn()
        {
            Console.SetOut(TextWriter.Synchronized(Out));
            new Thread(() => PlatformStandIn.Program.Main(new string[] { PosPPort.ToString(), WebPort.ToString(), "api" })) { IsBackground = true }.Start();
            for (int i = 0; i < 100 && !Out.ToString().Contains("PosP"); i++) Thread.Sleep(100);
        }

        static int freePort()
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
            c.loginPos(l, user, "123456");
            Reply r = l.next();
            Assert.True(r.success == PosPCaller.SUCCESS, r.response);
            return c;
        }
    }
}
