// Stand-in for the game's servers, which can't be had here: a file host with a manifest, an upload
// endpoint and a log endpoint, as a small HttpListener server on 127.0.0.1 at a port that the test
// or host chooses. GET serves files under the root folder with an ETag of their uppercase MD5 (304
// for a matching If-None-Match, 404 when missing); POST multipart/form-data saves the "file" part
// under the root and answers its name; POST with a LOG-ID header keeps the body (gunzipped when
// gzip) with its LOG-ID and SESSION-ID and answers {"err":0,"msg":""}.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace HostSide
{
    public sealed class LocalServer : IDisposable
    {
        public record LogBatch(string LogId, string SessionId, bool Gzipped, string Text);

        private readonly HttpListener listener = new HttpListener();
        private readonly string root;

        /// <summary>Each request as "METHOD /path", in order of arrival.</summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        public readonly ConcurrentQueue<LogBatch> Logs = new ConcurrentQueue<LogBatch>();

        public string Url { get; }

        public LocalServer(string root, int port)
        {
            this.root = Path.GetFullPath(root);
            Directory.CreateDirectory(this.root);
            Url = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            Requests.Enqueue(request.HttpMethod + " " + request.Url.AbsolutePath);
            using var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            if (request.HttpMethod == "GET")
            {
                var file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
                if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
                {
                    response.StatusCode = 404;
                }
                else
                {
                    var content = File.ReadAllBytes(file);
                    var etag = Convert.ToHexString(MD5.HashData(content));
                    response.Headers["ETag"] = etag;
                    if (request.Headers["If-None-Match"] == etag) response.StatusCode = 304;
                    else response.OutputStream.Write(content);
                }
            }
            else if (request.Headers["LOG-ID"] != null)
            {
                var gzipped = request.Headers["Content-Encoding"] == "gzip";
                var data = body.ToArray();
                if (gzipped)
                {
                    using var unzipped = new MemoryStream();
                    new GZipStream(new MemoryStream(data), CompressionMode.Decompress).CopyTo(unzipped);
                    data = unzipped.ToArray();
                }
                Logs.Enqueue(new LogBatch(request.Headers["LOG-ID"], request.Headers["SESSION-ID"], gzipped, Encoding.UTF8.GetString(data)));
                Answer(response, "{\"err\":0,\"msg\":\"\"}");
            }
            else
            {
                Answer(response, SaveFilePart(request.ContentType, body.ToArray()));
            }
            response.Close();
        }

        /// <summary>Saves the multipart body's "file" part under the root by its bare file name.</summary>
        string SaveFilePart(string contentType, byte[] body)
        {
            var boundary = Encoding.UTF8.GetBytes("--" + contentType.Split("boundary=")[1].Split(';')[0]);
            var headerStart = IndexOf(body, boundary, 0) + boundary.Length;
            var contentStart = IndexOf(body, Encoding.UTF8.GetBytes("\r\n\r\n"), headerStart) + 4;
            var contentEnd = IndexOf(body, Encoding.UTF8.GetBytes("\r\n").Concat(boundary).ToArray(), contentStart);
            var header = Encoding.UTF8.GetString(body, headerStart, contentStart - headerStart);
            var name = Path.GetFileName(header.Split("filename=\"")[1].Split('"')[0]);
            File.WriteAllBytes(Path.Combine(root, name), body[contentStart..contentEnd]);
            return name;
        }

        static int IndexOf(byte[] data, byte[] part, int start)
        {
            for (var i = start; i <= data.Length - part.Length; i++)
            {
                if (data.AsSpan(i, part.Length).SequenceEqual(part)) return i;
            }
            return -1;
        }

        static void Answer(HttpListenerResponse response, string text)
        {
            response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
