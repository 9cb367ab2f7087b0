// Stand-in for the vendor's servers, which can't be had: a small local HTTP server that the code
// reaches through http_proxy, its URLs unchanged. It answers the bug report URL
// (/updatedata/draderia/report.php: "true" when a report with a message arrives, which it keeps as
// <folder>/reports/report-N.txt) and serves the files under <folder> as /updatedata/<path>: the
// fonts index and font files (/updatedata/fonts/fontsindex.xml and /updatedata/fonts/<file>) and
// the update info (/updatedata/ssdfresh/version.txt). A CONNECT through the proxy (an https URL)
// is answered with TLS under the certificate in <folder>/certificate.pfx (no password), which
// the client must trust. The first line that each connection sends, a request or a CONNECT, is
// written to <folder>/access.log.
// Usage: VendorServer.exe <port> <folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

public class VendorServer
{
    private readonly HttpListener listener = new HttpListener();
    private readonly TcpListener front;
    private readonly int inner;
    private readonly string folder;

    public VendorServer(int port, string folder)
    {
        this.folder = folder;
        front = new TcpListener(IPAddress.Any, port);
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        inner = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        listener.Prefixes.Add("http://+:" + inner + "/");
    }

    public static void Main(string[] args)
    {
        VendorServer server = new VendorServer(int.Parse(args[0]), args[1]);
        server.Start();
        Console.WriteLine("Listening on port " + args[0] + ", serving " + Path.GetFullPath(args[1]));
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        Directory.CreateDirectory(folder);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        front.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        front.Stop();
        listener.Close();
    }

    // Each connection to the port is passed on to the HTTP listener; after a CONNECT, its TLS is
    // taken off first.
    private void Accept()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = front.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            new Thread(() => Tunnel(client)) { IsBackground = true }.Start();
        }
    }

    private void Tunnel(TcpClient client)
    {
        using (client)
        using (TcpClient server = new TcpClient("127.0.0.1", inner))
        {
            try
            {
                Stream stream = client.GetStream();
                MemoryStream head = new MemoryStream();
                while (!Encoding.ASCII.GetString(head.ToArray()).Contains("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0) return;
                    head.WriteByte((byte)b);
                }
                string line = Encoding.ASCII.GetString(head.ToArray()).Split('\r')[0];
                lock (this)
                    File.AppendAllText(Path.Combine(folder, "access.log"), line + "\n");
                if (line.StartsWith("CONNECT "))
                {
                    byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    stream.Write(established, 0, established.Length);
                    SslStream tls = new SslStream(stream);
                    tls.AuthenticateAsServer(new X509Certificate2(Path.Combine(folder, "certificate.pfx"), ""));
                    stream = tls;
                }
                else
                {
                    server.GetStream().Write(head.ToArray(), 0, (int)head.Length);
                }
                Thread back = new Thread(() => Copy(server.GetStream(), stream)) { IsBackground = true };
                back.Start();
                Copy(stream, server.GetStream());
                back.Join();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }
    }

    private static void Copy(Stream from, Stream to)
    {
        try
        {
            from.CopyTo(to);
        }
        catch (Exception)
        {
        }
        to.Close();
    }

    private void Serve()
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
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        if (path == "/updatedata/draderia/report.php" && context.Request.HttpMethod == "POST")
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            Dictionary<string, string> form = ParseForm(body);
            string message;
            bool received = form.TryGetValue("message", out message) && message.Length > 0;
            if (received)
            {
                string reports = Path.Combine(folder, "reports");
                Directory.CreateDirectory(reports);
                string email;
                form.TryGetValue("em", out email);
                File.WriteAllText(Path.Combine(reports, "report-" + (Directory.GetFiles(reports).Length + 1) + ".txt"), "em: " + email + "\n" + message);
            }
            Write(context.Response, 200, Encoding.UTF8.GetBytes(received ? "true" : "false"));
            return;
        }
        const string filesPath = "/updatedata/";
        if (path.StartsWith(filesPath) && context.Request.HttpMethod == "GET")
        {
            string name = Uri.UnescapeDataString(path.Substring(filesPath.Length));
            string file = Path.Combine(folder, name);
            if (!name.Contains("..") && name.IndexOf('\\') < 0 && File.Exists(file))
            {
                Write(context.Response, 200, File.ReadAllBytes(file));
                return;
            }
        }
        Write(context.Response, 404, Encoding.UTF8.GetBytes("Not found"));
    }

    private static Dictionary<string, string> ParseForm(string body)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&'))
        {
            int equals = pair.IndexOf('=');
            if (equals > 0)
                form[Decode(pair.Substring(0, equals))] = Decode(pair.Substring(equals + 1));
        }
        return form;
    }

    private static string Decode(string text)
    {
        return Uri.UnescapeDataString(text.Replace('+', ' '));
    }

    private static void Write(HttpListenerResponse response, int status, byte[] content)
    {
        response.StatusCode = status;
        response.ContentLength64 = content.Length;
        response.OutputStream.Write(content, 0, content.Length);
    }
}
