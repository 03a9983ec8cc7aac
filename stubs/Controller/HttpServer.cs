// Stand-in for a lighting controller: its HTTP side. The app posts `http://{ip}:{port}/{Command}.json`
// with the request JSON (often empty) as the body and reads the JSON reply.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Stubs.Controller
{
    /// <summary>Listens on one address and port and hands each /{Command}.json request to the answer function.</summary>
    internal sealed class HttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, string, string> _answer;
        private readonly Action<string> _print;

        public HttpServer(IPAddress address, int port, Func<string, string, string> answer, Action<string> print)
        {
            _answer = answer;
            _print = print;
            _listener.Prefixes.Add($"http://{address}:{port}/");
            _listener.Start();
            _ = ServeAsync();
        }

        public void Dispose() => _listener.Close();

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Reply(context));
            }
        }

        private void Reply(HttpListenerContext context)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                var found = path.EndsWith(".json", StringComparison.Ordinal);
                var reply = found ? _answer(path.Substring(0, path.Length - ".json".Length), body) : "{\"Status\":1}";
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException)
            {
                _print("HTTP reply failed: " + e.Message);
            }
        }
    }
}
