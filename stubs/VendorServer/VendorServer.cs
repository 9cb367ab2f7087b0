// Stand-in for the vendor's servers, which can't be had: a small local HTTP server that the code
// reaches through http_proxy, its URLs unchanged. It answers the bug report URL
// (/updatedata/draderia/report.php: "true" when a report with a message arrives, which it keeps as
// <folder>/reports/report-N.txt) and serves the files under <folder> as /updatedata/<path>: the
// fonts index and font files (/updatedata/fonts/fontsindex.xml and /updatedata/fonts/<file>) and
// the update info (/updatedata/ssdfresh/version.txt).
// Usage: VendorServer.exe <port> <folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class VendorServer
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;

    public VendorServer(int port, string folder)
    {
        this.folder = folder;
        listener.Prefixes.Add("http://+:" + port + "/");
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
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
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
