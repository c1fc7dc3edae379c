/*
 * Points MILEZA_GA_ENDURI at an HTTP listener on this machine, sends one screenview, and checks
 * the request the listener receives. The install key's language is set to 1031 first, and the test
 * expects the body to end with the language field &ul=de.
 */
using MileZa.ModelHelper;
using Microsoft.Win32;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// Analytics hits go where MILEZA_GA_ENDURI points: here, a listener on this machine.
    /// </summary>
    public class AnalyticsTests
    {
        [Fact]
        public async Task AScreenviewIsPostedToTheSetEndpoint()
        {
            // Port 0 makes the system choose a free port; the socket is stopped once the number is
            // read, so HttpListener can bind that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            using (var db = new TestDatabase())
            using (var listener = new HttpListener())
            {
                // The language value goes under TestDatabase's install key, so disposing the
                // database deletes it with the rest of that key.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(TestDatabase.InstallKeyPath))
                    key.SetValue("InstallerLanguage", "1031");
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Environment.SetEnvironmentVariable("MILEZA_GA_ENDURI", "http://127.0.0.1:" + port);

                new GoogleAnalyticsHelper().ScreenviewCallout(Constants.GAConfig.Screenview.Dashboard, null);

                // HttpListener queues requests from Start on, so a hit posted before
                // GetContextAsync is called is still returned here.
                Task<HttpListenerContext> waiting = listener.GetContextAsync();
                // WhenAny returns whichever task ends first; if that is the 20-second delay,
                // Assert.Same fails rather than the test waiting forever.
                Assert.Same(waiting, await Task.WhenAny(waiting, Task.Delay(TimeSpan.FromSeconds(20))));
                HttpListenerContext hit = await waiting;
                string body = new StreamReader(hit.Request.InputStream).ReadToEnd();
                // Closing the response answers the client, so its post can complete.
                hit.Response.Close();
                Assert.Equal("POST /collect", hit.Request.HttpMethod + " " + hit.Request.Url.AbsolutePath);
                Assert.StartsWith("v=1&t=screenview&tid=", body);
                Assert.Contains("&cd=Dashboard", body);
                Assert.EndsWith("&ul=de", body);
            }
        }
    }
}
