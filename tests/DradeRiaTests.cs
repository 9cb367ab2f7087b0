/*
 * Starts a VendorServer on a free port with the vendor folder, then runs ReportDriver.exe under
 * Mono with http_proxy pointing at that port. The tests check the lines the driver prints, the
 * report files found under the vendor folder and the files installed beside the program. The
 * constructor copies the built program and its Languages folder into a fresh program folder. It
 * also makes a self-signed certificate for the update host and adds it to the user's certificate
 * store through cert-sync. Drive passes its arguments on quoted, and the tests look for output
 * lines of the form "form print control: text". Dispose stops the server after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs ReportDriver, a program that calls BugReportManager and works its dialogs, under Xvfb
    /// against the vendor server's stand-in, which it reaches through http_proxy.
    /// </summary>
    public class DradeRiaTests : IDisposable
    {
        private static readonly string Program = Path.Combine(Start.Root, "program");
        private static readonly string Vendor = Path.Combine(Start.Root, "vendor");
        /// <summary>
        /// Chosen for each test instance and used as the proxy port by the one-argument Drive.
        /// </summary>
        private readonly int port = FreePort();
        private readonly VendorServer server;

        public DradeRiaTests()
        {
            Start.Clean();
            // The program, its font installer and the fonts folder beside them.
            Directory.CreateDirectory(Path.Combine(Program, "Languages"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".exe") || f.EndsWith(".dll") || f.EndsWith(".xml")))
                File.Copy(file, Path.Combine(Program, Path.GetFileName(file)));
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages")))
                File.Copy(file, Path.Combine(Program, "Languages", Path.GetFileName(file)));
            // The fonts folder starts empty; only the font test fills it.
            Directory.CreateDirectory(Path.Combine(Vendor, "fonts"));
            // The server's certificate for the vendor's host, trusted by Mono in this home.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out certificate.pem -days 30 -subj /CN=www.updates.example -addext subjectAltName=DNS:www.updates.example");
            // Packs the key and certificate into certificate.pfx with an empty password, using
            // SHA-1 and 3DES for the key, the certificate and the MAC.
            Run("openssl", "pkcs12 -export -out certificate.pfx -inkey key.pem -in certificate.pem -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            // Adds the certificate to the current user's Mono store.
            Run("cert-sync", "--user certificate.pem");
            server = new VendorServer(port, Vendor);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        private static void Run(string program, string arguments)
        {
            // The process runs in the vendor folder, so key.pem and the certificate files are
            // written there.
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Vendor }))
            {
                // Standard error is drained in the background while standard output is read to its
                // end, so neither pipe can fill up and block the process. A nonzero exit code
                // fails the test.
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and then released.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private string Drive(params string[] args)
        {
            return Drive(port, args);
        }

        private static string Drive(int proxyPort, params string[] args)
        {
            // Each argument is wrapped in double quotes so that arguments with spaces reach
            // ReportDriver whole.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Program, "ReportDriver.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + proxyPort;
            // An empty no_proxy means no host bypasses the proxy.
            info.EnvironmentVariables["no_proxy"] = "";
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                // ReadToEnd returns once the driver closes its output. WaitForExit then allows up
                // to 60 seconds and shows the output in the failure message.
                Assert.True(process.WaitForExit(60000), "ReportDriver did not end: " + output);
                return output;
            }
        }

        private string[] Reports()
        {
            string reports = Path.Combine(Vendor, "reports");
            // Returns an empty array when no reports folder exists, so Assert.Single and
            // Assert.Empty work before any report arrives.
            return Directory.Exists(reports) ? Directory.GetFiles(reports).Select(File.ReadAllText).ToArray() : new string[0];
        }

        [Fact]
        public void ACrashIsReportedWithTheUsersWords()
        {
            // The arguments after the mode and message are steps: set:control=text fills a
            // control, click:control presses it, and print:control prints its text.
            string output = Drive("report", "Disk full", "set:txtEmail=user@example.com", "set:txtMessage=I pressed optimize", "click:btnSend", "print:lblStatus");
            Assert.Contains("BugForm print lblStatus: Thank you! The error report has been sent.", output);
            string report = Assert.Single(Reports());
            // The report must hold the email twice, under em: and under Email:, and the exception
            // as its type and message separated by a dash.
            foreach (string part in new[] { "em: user@example.com", "Application: SSD Fresh", "Version: 1.2", "Language: English", "License: Shareware", "Email: user@example.com",
                "Exception:\n System.InvalidOperationException - Disk full", "System: UnknownVersion", "StackTrace:\n   at ReportDriver.Program.Main", "Message:\n I pressed optimize" })
                Assert.Contains(part, report);
        }

        [Fact]
        public void SendingFailsWithoutAServerOrWithAnotherAnswer()
        {
            // This listener answers its first request with the body "maybe", and the driver uses
            // it as its proxy.
            HttpListener other = new HttpListener();
            int otherPort = FreePort();
            other.Prefixes.Add("http://+:" + otherPort + "/");
            other.Start();
            new Thread(() =>
            {
                HttpListenerContext context = other.GetContext();
                byte[] answer = Encoding.UTF8.GetBytes("maybe");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }) { IsBackground = true }.Start();
            try
            {
                Assert.Contains("BugForm print lblStatus: The error report could not be sent.", Drive(otherPort, "report", "Disk full", "click:btnSend", "print:lblStatus"));
            }
            finally
            {
                other.Close();
            }
            // A freshly freed port with nothing listening on it makes the server unreachable.
            Assert.Contains("BugForm print lblStatus: The error report could not be sent.", Drive(FreePort(), "report", "Disk full", "click:btnSend", "print:lblStatus"));
        }

        [Fact]
        public void AnAvailableUpdateRunsInsteadOfSending()
        {
            // In update mode the send button reads "Install update", clicking it starts the
            // update, and no report is saved.
            string output = Drive("update", "Disk full", "print:btnSend", "click:btnSend");
            Assert.Contains("BugForm print btnSend: Install update", output);
            Assert.Contains("update started", output);
            Assert.Empty(Reports());
        }

        [Fact]
        public void DetailsShowTheReport()
        {
            string output = Drive("report", "Disk full", "set:txtEmail=user@example.com", "click:btnDetails", "print:txtDetails");
            Assert.Contains("Email: user@example.com", output);
            // In the details, Environment.NewLine separates the label from the exception, whereas
            // the saved report checked above uses a plain line feed.
            Assert.Contains("Exception:" + Environment.NewLine + " System.InvalidOperationException - Disk full", output);
        }

        [Fact]
        public void AFontErrorOffersTheFontAndInstallsIt()
        {
            // The MD5 of the font bytes, as upper-case hex without dashes, is written into the
            // index beside the font's name and URL.
            byte[] font = Encoding.UTF8.GetBytes("Sample Sans font data");
            File.WriteAllBytes(Path.Combine(Vendor, "fonts", "SampleSans.ttf"), font);
            string md5;
            using (MD5 hash = MD5.Create())
                md5 = BitConverter.ToString(hash.ComputeHash(font)).Replace("-", "");
            File.WriteAllText(Path.Combine(Vendor, "fonts", "fontsindex.xml"), "<fontsindex><font><name>Sample Sans</name><file><url>http://www.updates.example/updatedata/fonts/SampleSans.ttf</url><md5hash>" + md5 + "</md5hash></file></font></fontsindex>");

            // An ArgumentException about a font's style leads to the font dialog instead of the
            // report dialog. Clicking install copies the font into the program's fonts folder.
            string output = Drive("report", "System.ArgumentException - Font 'Sample Sans' does not support style 'Bold'.", "print:lblHeadline2", "click:btnInstall");
            Assert.Contains("FontsDownloadForm print lblHeadline2: A font is not installed correctly: Sample Sans", output);
            Assert.Equal(font, File.ReadAllBytes(Path.Combine(Program, "fonts", "SampleSans.ttf")));
            // The index, which names what is installed, comes over TLS only.
            string access = File.ReadAllText(Path.Combine(Vendor, "access.log"));
            // The proxy log must show a CONNECT tunnel to port 443 and no plain request naming the
            // index.
            Assert.Contains("CONNECT www.updates.example:443", access);
            Assert.DoesNotContain("fontsindex", access);

            // Installed with the right hash, the font is not offered again; the German message
            // names the same font.
            Assert.Equal("done", Drive("report", "System.ArgumentException - Die Schriftart Sample Sans unterstützt das Format Bold nicht.").Trim());
            // Deleting the installed file makes the German message offer the font again, which
            // shows that it names the same font.
            File.Delete(Path.Combine(Program, "fonts", "SampleSans.ttf"));
            Assert.Contains("FontsDownloadForm print lblHeadline2: A font is not installed correctly: Sample Sans", Drive("report", "System.ArgumentException - Die Schriftart Sample Sans unterstützt das Format Bold nicht.", "print:lblHeadline2"));

            // A font the index does not know, and any other error, get the report dialog.
            Assert.Contains("BugForm print lblHeadline: A problem has occurred", Drive("report", "System.ArgumentException - Font 'Other Font' does not support style 'Bold'.", "print:lblHeadline"));
            Assert.Contains("BugForm print lblHeadline: A problem has occurred", Drive("report", "Font 'Sample Sans' is missing", "print:lblHeadline"));
        }
    }
}
