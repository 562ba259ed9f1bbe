// Stand-in for the licence server of the client library: an HTTP server on 127.0.0.1 that refuses
// every request, always, with a message, and prints each request it refused. Its answer is the
// client's text format: the code's name, then the message.
// LicenseServer.exe [PORT]   (default 8732)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServerStub
{
    public static class LicenseServer
    {
        public const string Refusal = "This licence server refuses every request.";

        public static HttpListener Start(int port, TextWriter log)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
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
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    log.WriteLine("Refused: {0} {1} {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
                    byte[] answer = Encoding.UTF8.GetBytes("Refused\n" + Refusal + "\n");
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8732;
            Start(port, Console.Out);
            Console.WriteLine("Licence server stand-in on http://127.0.0.1:{0}/", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
