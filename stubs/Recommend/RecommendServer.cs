// Stand-in for the studio's recommended-games server (www.gamestudio.example/recommend/), which
// can't be had here. It listens on 127.0.0.1 as an HTTP proxy: with http_proxy pointing at it,
// the game's WebClient requests for that server reach it, and it answers them with the files of
// this folder (more.json and the icon pictures).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Recommend
{
    public sealed class RecommendServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string folder = Path.Combine(AppContext.BaseDirectory, "Recommend");

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public RecommendServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Serve);
        }

        public static void Main(string[] args)
        {
            using (var server = new RecommendServer(args.Length > 0 ? int.Parse(args[0]) : 8642))
            {
                Console.WriteLine("recommended-games server on 127.0.0.1:{0}", server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { return; }
                _ = Task.Run(() => Answer(client));
            }
        }

        /// <summary>Answers one request: GET of a file under /recommend/, by its path alone.</summary>
        private void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string file = null;
                if (request.Length == 3 && request[0] == "GET")
                {
                    string path = new Uri(new Uri("http://localhost/"), request[1]).AbsolutePath;
                    string name = path.StartsWith("/recommend/") ? Path.GetFileName(path) : null;
                    if (!string.IsNullOrEmpty(name) && File.Exists(Path.Combine(folder, name))) file = Path.Combine(folder, name);
                }
                byte[] body = file == null ? Encoding.ASCII.GetBytes("not found") : File.ReadAllBytes(file);
                string type = file == null ? "text/plain" : file.EndsWith(".json") ? "application/json" : "image/png";
                string head = string.Format("HTTP/1.1 {0}\r\nContent-Type: {1}\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                    file == null ? "404 Not Found" : "200 OK", type, body.Length);
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
