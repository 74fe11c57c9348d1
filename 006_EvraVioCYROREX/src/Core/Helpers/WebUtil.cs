/*
 * Network helpers: a WebClient that can send HEAD instead of GET, a URL check built on it, and a
 * lookup of this machine's first IPv4 address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class WebUtil
    {
        public class HeadOnlyWebClient : WebClient
        {
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public bool HeadOnly { get; set; }

            protected override WebRequest GetWebRequest(System.Uri address)
            {
                var req = base.GetWebRequest(address);
                // Only GET is switched to HEAD, so the check fetches headers without downloading
                // the body. Other methods pass through unchanged.
                if (HeadOnly && req.Method == "GET")
                    req.Method = "HEAD";
                return req;
            }
        }

        public static bool CheckUrlIsValid(string url)
        {
            bool isValid = false;
            using (WebUtil.HeadOnlyWebClient client = new WebUtil.HeadOnlyWebClient())
            {
                client.HeadOnly = true;
                try
                {
                    // WebClient throws on error status codes, unresolved hosts and malformed URLs.
                    // Any such exception leaves isValid false, so a 404 and a network failure give
                    // the same answer.
                    client.DownloadString(url);
                    isValid = true;
                }
                catch
                {
                }
            }

            return isValid;
        }

        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            // The first IPv4 entry in the host's address list is returned. IPv6 entries are
            // skipped, and the method throws if no IPv4 entry exists.
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }
    }
}
