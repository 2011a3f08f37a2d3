// Stand-in for the game's server: a small HTTP service on 127.0.0.1 (POST /<command> with a JSON body, GET /bundles/...).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameServerHost
    {
        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port;
        public ServerState State { get; } = new ServerState();
        readonly HttpListener listener = new HttpListener();
        GameApi api;

        public static GameServerHost Start(int port)
        {
            GameServerHost host = new GameServerHost();
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            host.Port = port;
            host.api = new GameApi(host.State);
            host.listener.Prefixes.Add(host.Url + "/");
            host.listener.Start();
            new Thread(host.Serve) { IsBackground = true }.Start();
            return host;
        }

        public void MarkPaid(string receipt)
        {
            lock (State)
                State.PaidReceipts.Add(receipt);
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Reply(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("server: " + e.Message);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        void Reply(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            string body;
            lock (State)
            {
                if (path == "bundles/manifest")
                    body = Bundles.Manifest();
                else if (path.StartsWith("bundles/"))
                    body = Bundles.Bundle(path.Substring(8));
                else
                {
                    string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                    JObject req = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                    body = JsonConvert.SerializeObject(api.Handle(path, req));
                }
            }
            if (body == null)
                context.Response.StatusCode = 404;
            byte[] data = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
