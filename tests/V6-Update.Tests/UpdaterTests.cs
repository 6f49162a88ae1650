/*
 * Runs Updater.Update end to end, one test per update mode, against a temporary directory, a
 * TestHttpServer and, where a TCP channel is needed, the V6Services stub. Each test prepares files
 * and server contents, then calls CommandLine.Initialize, which must come before Update because
 * the mode, application path and sources are passed through it, and finally checks the files,
 * requests and processes left behind. Programs the updater starts are MarkerProgram copies, so
 * their launch is checked through the ".started" file they write.
 */
using System;
using System.Diagnostics;
using System.IO;
using Albenor.Common.Update.Source;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Die Update-Modi, jeweils durch Updater.Update wie im Update-Fenster.
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// Used as the application path, for the "&lt;exe&gt;.config" client configuration and for
        /// the "&lt;exe&gt;.started" marker of the restarted client.
        /// </summary>
        private const string ClientExe = "Albenor.V6.Client.Windows.exe";

        [Fact]
        public void ClientUpdateLoads7zFromAdminServiceAndRestartsClient()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                // The package holds data.txt with "neu", the client exe and a Prüfsumme.xml whose
                // hash matches "neu", so the checksum check passes.
                dir.Write("paket/data.txt", "neu");
                File.WriteAllBytes(dir["paket/" + ClientExe], TestFiles.MarkerProgram);
                dir.Write("paket/Prüfsumme.xml", TestFiles.Checksums("data.txt", TestFiles.Md5("neu")));
                http.Files["V6-Client-6.1.0.7z"] = TestFiles.SevenZip(dir["paket"]);
                // The zip twin carries "zip" instead of "neu"; finding "neu" in app/data.txt
                // afterwards shows the 7z archive was the one unpacked.
                http.Files["V6-Client-6.1.0.zip"] = TestFiles.Zip("data.txt", "zip");
                dir.Write("app/" + ClientExe + ".config", TestFiles.ClientConfig(http.Url));
                Directory.CreateDirectory(dir["app/UpdateDir"]);
                // Puts a symbolic link named 7za.exe into UpdateDir that points at the system 7za,
                // so an unpacker with that name exists there.
                Process.Start("ln", "-s /usr/bin/7za \"" + dir["app/UpdateDir/7za.exe"] + "\"").WaitForExit();
                string channel = V6Services.Start("Version=6.1.0");

                CommandLine.Initialize(new[] { "-application", dir["app/" + ClientExe], "-mode", "Client", "-tcpChannel", channel });
                new Updater().Update(new RecordingContext());

                Assert.Contains("GET V6-Client-6.1.0.7z", http.Requests);
                Assert.Equal("neu", File.ReadAllText(dir["app/data.txt"]));
                Assert.True(TestFiles.WaitFor(dir["app/" + ClientExe + ".started"]));
                // The downloaded archive must not be left in UpdateDir after the update.
                Assert.False(File.Exists(dir["app/UpdateDir/V6-Client-6.1.0.7z"]));
            }
        }

        [Fact]
        public void ServerUpdateUnpacksWhileBackupKeepsOldFiles()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                dir.Write("app/a.txt", "alt");
                http.Files["server.zip"] = TestFiles.Zip("a.txt", "neu", "sub/b.txt", "b");

                // Schulserver mode with a direct -updateLocation needs no services; the zip
                // replaces a.txt and adds a subfolder.
                CommandLine.Initialize(new[] { "-application", dir["app/Server.exe"], "-mode", "Schulserver", "-updateLocation", http.Url + "server.zip" });
                new Updater().Update(new RecordingContext());

                Assert.Equal("neu", File.ReadAllText(dir["app/a.txt"]));
                Assert.Equal("b", File.ReadAllText(dir["app/sub/b.txt"]));
                // The backup keeps the old a.txt and must not include UpdateDir itself.
                Assert.Equal("alt", File.ReadAllText(dir["app/UpdateDir/Backup/a.txt"]));
                Assert.False(Directory.Exists(dir["app/UpdateDir/Backup/UpdateDir"]));
            }
        }

        [Fact]
        public void FailedServerUpdateRestoresBackup()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                dir.Write("app/a.txt", "alt");
                // The checksum is taken over "anders" while the zip delivers "neu" for a.txt, so
                // the check fails.
                http.Files["server.zip"] = TestFiles.Zip("a.txt", "neu", "Prüfsumme.xml", TestFiles.Checksums("a.txt", TestFiles.Md5("anders")));

                CommandLine.Initialize(new[] { "-application", dir["app/Server.exe"], "-mode", "Server", "-updateLocation", http.Url + "server.zip" });
                var context = new RecordingContext();
                var exception = Assert.Throws<ApplicationException>(() => new Updater().Update(context));

                Assert.Equal("Falsche Prüfsumme.", exception.Message);
                Assert.Contains("Update gescheitert. Die Sicherung wird zurückgespielt.", context.Messages);
                Assert.Equal("alt", File.ReadAllText(dir["app/a.txt"]));
            }
        }

        /// <summary>
        /// Each row gives the mode, the services' version row, the settings key naming the
        /// component folder and the archive expected for that version, e.g. ListLabelVersion=24
        /// leads to LL-24.zip.
        /// </summary>
        [Theory]
        [InlineData("ListLabel", "ListLabelVersion=24", "ListLabelDir", "LL-24.zip")]
        [InlineData("Elster", "ElsterVersion=38", "ElsterDir", "ERiC-38.zip")]
        public void ComponentUpdateClearsItsFolderAndUnpacksIntoIt(string mode, string versionRow, string dirKey, string fileName)
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                dir.Write("app/Komponente/alt.dll", "alt");
                http.Files[fileName] = TestFiles.Zip("neu.dll", "neu");
                // dirKey=Komponente places the component folder at app/Komponente, next to the
                // application, as the assertion below shows.
                string channel = V6Services.Start(versionRow, dirKey + "=Komponente", "UpdateServer=" + http.Url);

                CommandLine.Initialize(new[] { "-application", dir["app/" + ClientExe], "-mode", mode, "-tcpChannel", channel });
                new Updater().Update(new RecordingContext());

                // Exactly one file remains, so the old alt.dll was removed.
                Assert.Equal(new[] { dir["app/Komponente/neu.dll"] }, Directory.GetFiles(dir["app/Komponente"]));
            }
        }

        [Fact]
        public void CwServiceIsUnpackedAndItsInstallerRuns()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                dir.Write("app/cwServiceDir/alt.txt", "alt");
                dir.Write("app/" + ClientExe + ".config", TestFiles.ClientConfig(http.Url));
                http.Files["cwServiceSetup.zip"] = TestFiles.Zip("Installer.exe", TestFiles.MarkerProgram, "setup.txt", "neu");
                // Called without settings, so the settings file is emptied; the server address
                // here comes from the client configuration.
                string channel = V6Services.Start();

                CommandLine.Initialize(new[] { "-application", dir["app/" + ClientExe], "-mode", "cwService", "-tcpChannel", channel });
                new Updater().Update(new RecordingContext());

                Assert.False(File.Exists(dir["app/cwServiceDir/alt.txt"]));
                Assert.Equal("neu", File.ReadAllText(dir["app/cwServiceDir/setup.txt"]));
                Assert.True(TestFiles.WaitFor(dir["app/cwServiceDir/Installer.exe.started"]));
            }
        }

        [Fact]
        public void VsRedistributablesAreDownloadedIntoUpdateDirAndRun()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                // Only the redistributable is served; it must land in UpdateDir, and its marker
                // shows it was started.
                http.Files["vc_redist_2017.x86.exe"] = TestFiles.MarkerProgram;
                string channel = V6Services.Start("ElsterDir=Elster", "UpdateServer=" + http.Url);

                CommandLine.Initialize(new[] { "-application", dir["app/" + ClientExe], "-mode", "VsRedistributables", "-tcpChannel", channel });
                new Updater().Update(new RecordingContext());

                Assert.True(TestFiles.WaitFor(dir["app/UpdateDir/vc_redist_2017.x86.exe.started"]));
            }
        }
    }
}
