using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace NorvoZo.Tests.OidServer
{
    /// <summary>The OID server (005), started as a user starts it: GEOS_Pro_OIDServer &lt;url&gt; &lt;folder&gt; [debug].</summary>
    public class OidServerTests
    {
        static Process Start(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GEOS_Pro_OIDServer.dll"));
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            return Process.Start(start);
        }

        /// <summary>Everything the program wrote before it ended (a failed start ends at Console.ReadKey, which has no console here).</summary>
        static string Output(params string[] args)
        {
            var process = Start(args);
            var output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(30000));
            return output;
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string TempFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "norvozo-oid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void FewerThanTwoArgumentsShowOnlyTheUsage()
        {
            var output = Output("http://localhost:61777/my_own_oids");
            Assert.Contains("Usage:", output);
            Assert.DoesNotContain("Listening", output);
        }

        [Fact]
        public void EachRequestGetsANewOidAlsoAfterARestart()
        {
            var url = "http://localhost:" + FreePort() + "/my_own_oids";
            var folder = TempFolder();
            var oids = new System.Collections.Generic.List<string>();
            using (var http = new HttpClient())
                for (var run = 0; run < 2; run++)
                {
                    var server = Start(url, folder);
                    try
                    {
                        server.StandardOutput.ReadLine(); // the banner
                        Assert.StartsWith("Listening on " + url + "/", server.StandardOutput.ReadLine());
                        for (var i = 0; i < 2; i++)
                            oids.Add(http.GetStringAsync(url).Result);
                    }
                    finally
                    {
                        server.Kill();
                        server.WaitForExit();
                    }
                }
            Assert.Equal(new[] { "1", "2", "3", "4" }, oids);
            Assert.Equal("4", File.ReadAllText(Path.Combine(folder, "LastOid.txt")));
        }

        [Fact]
        public void AFailedStartShowsTheMessageOrTheFullExceptionThenTheUsage()
        {
            var url = "http://localhost:" + FreePort() + "/oids";
            var missing = Path.Combine(TempFolder(), "missing");

            var output = Output(url, missing);
            Assert.Contains("GeosLbOidLib: " + Environment.NewLine + "The database folder '" + missing + "' does not exist.", output);
            Assert.Contains("Usage:", output);

            output = Output(url, missing, "debug");
            Assert.Contains("System.IO.DirectoryNotFoundException: The database folder", output);
            Assert.Contains("at GeosLbOidLib.LbStandardOidListener", output);
            Assert.Contains("Usage:", output);

            // a URL that can't be listened on: its port is taken
            var taken = new TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            try
            {
                output = Output("http://localhost:" + ((IPEndPoint)taken.LocalEndpoint).Port + "/oids", TempFolder());
                Assert.Contains("System.Net.HttpListener: ", output);
                Assert.Contains("Usage:", output);
            }
            finally
            {
                taken.Stop();
            }
        }
    }
}
