// Stand-in for the maker's AbFontInstaller.exe, which FontsDownloadForm starts beside the program
// with pairs of arguments "url" "md5": downloads each file, checks its md5, and stores it in the
// folder "fonts" beside this program under the file name of its url. Exits with 1 when a file
// fails.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

static class Program
{
    static int Main(string[] args)
    {
        // Started by a Windows path, the program's location may hold backslashes even under Mono.
        string program = typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar);
        string fonts = Path.Combine(Path.GetDirectoryName(program), "fonts");
        Directory.CreateDirectory(fonts);
        int result = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            try
            {
                byte[] data;
                using (WebClient client = new WebClient())
                    data = client.DownloadData(args[i]);
                string md5;
                using (MD5 hash = MD5.Create())
                    md5 = BitConverter.ToString(hash.ComputeHash(data)).Replace("-", "");
                if (!md5.Equals(args[i + 1], StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("md5 of " + args[i] + " is " + md5 + ", not " + args[i + 1]);
                File.WriteAllBytes(Path.Combine(fonts, Path.GetFileName(new Uri(args[i]).LocalPath)), data);
                Console.WriteLine("Installed " + args[i]);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                result = 1;
            }
        }
        return result;
    }
}
