// Stand-in for the maker's AbCommons.Internet: the online check, opening an address in the
// system's browser, and a form post through the system's proxy settings. Only the members that
// this code calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace AbCommons.Internet
{
    public static class InternetTools
    {
        /// <summary>True when the machine has a working network connection.</summary>
        public static bool IsOnline()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>Hands the address to the system's browser.</summary>
        public static void OpenURL(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }

    public class PostSubmitter
    {
        public enum PostTypeEnum
        {
            Post
        }

        public string Url { get; set; }
        public Dictionary<string, string> PostItems { get; private set; }
        public PostTypeEnum Type { get; set; }

        public PostSubmitter()
        {
            PostItems = new Dictionary<string, string>();
        }

        /// <summary>Sends the items to Url and gives back the server's answer.</summary>
        public string Post()
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> item in PostItems)
                pairs.Add(Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value ?? ""));
            string data = string.Join("&", pairs.ToArray());

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes(data);
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }
}
