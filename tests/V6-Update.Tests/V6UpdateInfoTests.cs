/*
 * Checks which update URIs, proxy and install directory V6UpdateInfo derives from the services'
 * settings rows, the client configuration and the command line. The UpdateInfo helper initializes
 * CommandLine, V6ConfigReader and V6UpdateInfo in that order, and Uris reads the resulting list
 * from V6UpdateInfo.Instance.
 */
using System;
using System.Linq;
using Albenor.Common.Update.Source;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    public class V6UpdateInfoTests
    {
        [Fact]
        public void AdminServiceRowsGiveConfiguredServerFirstAndProxy()
        {
            using (var dir = new TempDir())
            {
                dir.Write("app/Albenor.V6.Client.Windows.exe.config", TestFiles.ClientConfig("http://b.test/"));
                string channel = V6Services.Start("Version=6.2", "UpdateServer=http://a.test/v4.0/", "UpdateServer=http://b.test/", "ProxyServer=proxy", "ProxyPort=8080");

                UpdateInfo(dir, "Client", "-tcpChannel", channel);

                Assert.Equal(new[] { "http://b.test/V6-Client-6.2.zip", "http://a.test/V6-Client-6.2.zip" }, Uris());
                Assert.Equal("proxy", V6UpdateInfo.Instance.UriCheckerParam.ProxyInfo.Server);
                Assert.Equal(dir["app"], V6UpdateInfo.Instance.InstallDir);
            }
        }

        [Fact]
        public void ClientFallsBackToApplicationServiceThenCommandLine()
        {
            using (var dir = new TempDir())
            {
                // ClientUpdateUri comes first and the HTTP alternative follows, while the
                // TCP-CHANNEL row and the -updateLocation are not in the list.
                string channel = V6Services.Start("ClientUpdateUri=http://a.test/a.zip", "AlternativeUpdateUri=TCP-CHANNEL:x", "AlternativeUpdateUri=http://b.test/b.zip");
                UpdateInfo(dir, "Client", "-tcpChannel", channel, "-updateLocation", "http://c.test/c.zip");
                Assert.Equal(new[] { "http://a.test/a.zip", "http://b.test/b.zip" }, Uris());

                // A channel on a free port with no listener makes the services unreachable, so the
                // command-line locations are used in their given order.
                string noServer = "tcp://127.0.0.1:" + TestHttpServer.FreePort() + "/";
                UpdateInfo(dir, "Client", "-tcpChannel", noServer, "-updateLocation", "http://c.test/c.zip", "-fallbackUpdateLocation", "http://d.test/d.zip");
                Assert.Equal(new[] { "http://c.test/c.zip", "http://d.test/d.zip" }, Uris());
            }
        }

        [Fact]
        public void ComponentModeWithoutVersionFails()
        {
            using (var dir = new TempDir())
            {
                string channel = V6Services.Start("ListLabelDir=LL", "UpdateServer=http://a.test/");

                // ListLabelDir is set but the ListLabelVersion row is missing.
                var exception = Assert.Throws<ApplicationException>(() => UpdateInfo(dir, "ListLabel", "-tcpChannel", channel));

                Assert.Equal("Die LL-Version konnte nicht ermittelt werden.", exception.Message);
            }
        }

        private static void UpdateInfo(TempDir dir, string mode, params string[] args)
        {
            CommandLine.Initialize(new[] { "-application", dir["app/Albenor.V6.Client.Windows.exe"], "-mode", mode }.Concat(args).ToArray());
            V6ConfigReader.Initialize(new RecordingContext());
            V6UpdateInfo.Initialize(new RecordingContext());
        }

        private static string[] Uris()
        {
            return V6UpdateInfo.Instance.UriCheckerParam.UpdateUriList.Select(uri => uri.AbsoluteUri).ToArray();
        }
    }
}
