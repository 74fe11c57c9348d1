// Stand-in for the add-in vendor's version server (it can't be had here): answers the update and
// licence-agreement check on 127.0.0.1 from the version it is sent. See README.
using Newtonsoft.Json.Linq;

using System;
using System.Net;
using System.Text;
using System.Threading;

namespace EvraVio.CYROREX.Stubs
{
    /// <summary>
    /// Answers GET /api/v1/version/check?current=X: an update is available when the latest version
    /// it was started with is newer than X, and forced when X is older than the minimum version.
    /// </summary>
    public class VersionServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public Version LatestVersion { get; }
        public Version MinimumVersion { get; }
        public string EulaVersion { get; }
        public string Address { get; }

        public VersionServer(int port, string latestVersion, string minimumVersion, string eulaVersion)
        {
            LatestVersion = Version.Parse(latestVersion);
            MinimumVersion = Version.Parse(minimumVersion);
            EulaVersion = eulaVersion;
            Address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Address);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                int status = 200;
                string body;
                if (context.Request.Url.AbsolutePath.TrimEnd('/') != "/api/v1/version/check"
                    || !Version.TryParse(context.Request.QueryString["current"] ?? "", out Version current))
                {
                    status = 404;
                    body = "{}";
                }
                else
                {
                    body = Check(current).ToString();
                }

                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public JObject Check(Version current)
        {
            bool updateAvailable = LatestVersion > current;
            bool forceUpdate = updateAvailable && current < MinimumVersion;
            return new JObject
            {
                ["updateAvailable"] = updateAvailable,
                ["forceUpdate"] = forceUpdate,
                ["updateMessage"] = updateAvailable ? $"Version {LatestVersion} is available." : "",
                ["releaseNotesUrl"] = Address + "release-notes",
                ["eulaVersion"] = EulaVersion
            };
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// VersionServer PORT LATEST [MINIMUM] [EULA]: serves until Enter is pressed or the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string latest = args.Length > 1 ? args[1] : "1.1.0";
            string minimum = args.Length > 2 ? args[2] : "0.0";
            string eula = args.Length > 3 ? args[3] : "1";
            using (var server = new VersionServer(port, latest, minimum, eula))
            {
                Console.WriteLine($"Version server on {server.Address} (latest {latest}, minimum {minimum}, agreement {eula})");
                if (Console.IsInputRedirected) Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }
        }
    }
}
