/*
 * Runs setup without arguments from end to end. It searches the logins of a customer over a local
 * HTTP server, does a full install, repairs from a separate setup-tool process, and lets
 * InstallForm fill its fields from an existing installation. TestHttpServer serves the entries of
 * its Files dictionary. V6Services.Start takes Key=Value settings and returns the TCP channel the
 * installer is given. The stubs folder put first on PATH supplies the replacement cacls.exe, and
 * the WshShortcut stub writes shortcuts as text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Albenor.Common.Update.Source;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Setup ohne Argumente: Login-Suche, Installation und Reparatur.
    /// </summary>
    public class SetupTests
    {
        [Fact]
        public void LoginSearchListsLoginsOfCustomer()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                // The server knows manager M1, and the logins of customer 4711 under that manager
                // are served as M14711.xml.
                http.Files["V6-Manager.xml"] = Encoding.UTF8.GetBytes("<manager><add id=\"M1\" /></manager>");
                http.Files["M14711.xml"] = Encoding.UTF8.GetBytes("<logins><add key=\"Firma\" value=\"Praxis Muster\" /><add key=\"Praxis\" value=\"tcp://praxis:9000/\" /></logins>");
                // The client config in the app folder points the search at this test server;
                // V6ConfigReader reads it from there.
                dir.Write("app/Albenor.V6.Client.Windows.exe.config", TestFiles.ClientConfig(http.Url));
                // An empty command line, as when setup starts without arguments.
                CommandLine.Initialize(new string[0]);
                V6ConfigReader.Initialize(new RecordingContext(), dir["app"]);

                var kundenXml = new KundenXml();
                kundenXml.Initialize(new RecordingContext(), "4711", null);
                Assert.Equal("Praxis Muster", kundenXml.Firma);
                // The Firma entry becomes the company name. The Praxis entry becomes a login with
                // its TCP channel and with the manager it was found under.
                Assert.Equal(new[] { "Praxis" }, kundenXml.LoginList);
                Assert.Equal("tcp://praxis:9000/", kundenXml.GetLoginInfo("Praxis").TcpChannel);
                Assert.Equal("M1", kundenXml.GetLoginInfo("Praxis").V6Manager);

                // An empty customer number yields an empty login list rather than an exception.
                kundenXml.Initialize(new RecordingContext(), "", null);
                Assert.Empty(kundenXml.LoginList);
            }
        }

        [Fact]
        public void InstallCreatesInstallationWithClientAndShortcut()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                // The client zip for 6.1.0 holds a marker program as the client exe and a data.txt
                // reading "neu". V6Services reports version 6.1.0 and this HTTP server as update
                // server.
                http.Files["V6-Client-6.1.0.zip"] = TestFiles.Zip("Albenor.V6.Client.Windows.exe", TestFiles.MarkerProgram, "data.txt", "neu");
                string channel = V6Services.Start("Version=6.1.0", "UpdateServer=" + http.Url);
                // XDG_DESKTOP_DIR moves the desktop into the temp folder, so the shortcut lands in
                // dir/Desktop. The stubs folder goes first on PATH so its cacls.exe is found
                // before any other.
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", dir["Desktop"]);
                Environment.SetEnvironmentVariable("PATH", StubsDir() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

                var installer = new Installer(null, Param(dir, channel));
                installer.Install();

                Assert.True(installer.Succeeded);
                // The shortcut stub writes its properties as text lines, which lets the .lnk file
                // be searched for the TargetPath line.
                Assert.Contains("<add key=\"Login\" value=\"Praxis\" />", File.ReadAllText(dir["V6/Praxis/Albenor.V6.Client.Windows.exe.config"]));
                Assert.Equal("png", File.ReadAllText(dir["V6/Praxis/Logo.png"]));
                Assert.Equal("neu", File.ReadAllText(dir["V6/Praxis/data.txt"]));
                Assert.Contains("TargetPath=" + dir["V6/Praxis/Albenor.V6.Client.Windows.exe"], File.ReadAllText(dir["Desktop/V6 Praxis.lnk"]));
            }
        }

        [Fact]
        public void RepairFromUpdateDirKeepsSetupToolAndRestoresClient()
        {
            using (var dir = new TempDir())
            using (var http = new TestHttpServer())
            {
                http.Files["V6-Client-6.1.0.zip"] = TestFiles.Zip("Albenor.V6.Client.Windows.exe", TestFiles.MarkerProgram, "data.txt", "neu");
                string channel = V6Services.Start("Version=6.1.0", "UpdateServer=" + http.Url);
                // A damaged data.txt that the repair must overwrite with "neu".
                dir.Write("V6/Praxis/data.txt", "kaputt");

                // Das Setup-Tool im UpdateDir installiert als eigener Prozess erneut und bestätigt "Überschreiben?" mit Ja
                byte[] setupTool = TestFiles.Compile(RepairProgram, "System.dll", "System.Windows.Forms.dll");
                // Write creates UpdateDir and an empty file, whose content the compiled tool then
                // replaces.
                string setupToolFile = dir.Write("V6/Praxis/UpdateDir/V6-Update.exe", "");
                File.WriteAllBytes(setupToolFile, setupTool);
                // mono runs the tool with the assembly under test, the temp root and the channel,
                // which RepairProgram reads as args[0] to args[2]. The child process gets the same
                // desktop and PATH settings as the Install test.
                var psi = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"", setupToolFile, typeof(Installer).Assembly.Location, dir.Path, channel)) { UseShellExecute = false };
                psi.EnvironmentVariables["XDG_DESKTOP_DIR"] = dir["Desktop"];
                psi.EnvironmentVariables["PATH"] = StubsDir() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
                using (Process process = Process.Start(psi))
                {
                    // WaitForExit returns false on timeout, so a dialog left open fails the test
                    // instead of hanging it.
                    Assert.True(process.WaitForExit(60000));
                    Assert.Equal(0, process.ExitCode);
                }

                // An unchanged length shows that the install did not overwrite the running setup
                // tool in UpdateDir.
                Assert.Equal(setupTool.Length, new FileInfo(setupToolFile).Length);
                Assert.Equal("neu", File.ReadAllText(dir["V6/Praxis/data.txt"]));
                Assert.True(File.Exists(dir["Desktop/V6 Praxis.lnk"]));
            }
        }

        /// <summary>
        /// Setup-Tool für die Reparatur: ruft Installer.Install des Programms (args[0]) mit den Daten der Installation auf.
        /// </summary>
        private const string RepairProgram = @"
using System; using System.IO; using System.Reflection; using System.Windows.Forms;
class P
{
    static int Main(string[] args)
    {
        Assembly v6 = Assembly.LoadFrom(args[0]);
        Type paramType = v6.GetType(""Albenor.Common.Update.Source.InstallParam"");
        object param = Activator.CreateInstance(paramType, true);
        string[] values = { ""Kunde"", ""4711"", ""Login"", ""Praxis"", ""TcpChannel"", args[2], ""V6Manager"", ""M1"", ""Verzeichnis"", Path.Combine(args[1], ""V6/Praxis"") };
        for (int i = 0; i < values.Length; i += 2) paramType.GetProperty(values[i]).SetValue(param, values[i + 1], null);
        var timer = new Timer { Interval = 100 };
        timer.Tick += delegate { foreach (Form form in new System.Collections.ArrayList(Application.OpenForms)) if (form.Text == ""Warnung"") form.DialogResult = DialogResult.Yes; };
        timer.Start();
        Type installerType = v6.GetType(""Albenor.Common.Update.Source.Installer"");
        object installer = Activator.CreateInstance(installerType, BindingFlags.Instance | BindingFlags.Public, null, new object[] { null, param }, null);
        installerType.GetMethod(""Install"", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, null);
        return (bool)installerType.GetProperty(""Succeeded"").GetValue(installer, null) ? 0 : 1;
    }
}";

        [Fact]
        public void SetupStartedInUpdateDirShowsFieldsOfInstallation()
        {
            using (var dir = new TempDir())
            {
                // Only UpdateDir is created; V6ConfigWriter then writes the config of the
                // installation whose values the form must show.
                Directory.CreateDirectory(dir["V6/Praxis/UpdateDir"]);
                new V6ConfigWriter().Write(Param(dir, "tcp://praxis:9000/"));
                string currentDir = Environment.CurrentDirectory;
                // The form is opened with UpdateDir as the current directory, and the old one is
                // restored in finally even when an assertion fails.
                Environment.CurrentDirectory = dir["V6/Praxis/UpdateDir"];
                try
                {
                    using (var form = new InstallForm())
                    {
                        form.Show();
                        // Processes pending window messages so the form's start-up work is done
                        // before its fields are read.
                        Application.DoEvents();

                        Assert.Equal("4711", form.Controls["txtKunde"].Text);
                        Assert.Equal("Praxis", form.Controls["cboLogin"].Text);
                        Assert.Equal("tcp://praxis:9000/", form.Controls["txtServer"].Text);
                        Assert.Equal(dir["V6/Praxis"], form.Controls["txtVerzeichnis"].Text);
                    }
                }
                finally
                {
                    Environment.CurrentDirectory = currentDir;
                }
            }
        }

        /// <summary>
        /// Shared install data: customer 4711, login Praxis, manager M1, the folder dir/V6/Praxis,
        /// and a logo file whose text "png" the Install test finds again as Logo.png.
        /// </summary>
        private static InstallParam Param(TempDir dir, string tcpChannel)
        {
            var param = new InstallParam();
            param.Kunde = "4711";
            param.Login = "Praxis";
            param.TcpChannel = tcpChannel;
            param.V6Manager = "M1";
            param.Verzeichnis = dir["V6/Praxis"];
            param.Logo = dir.Write("logo.png", "png");
            return param;
        }

        /// <summary>
        /// Der Ordner stubs/ mit dem Ersatz für cacls.exe.
        /// </summary>
        private static string StubsDir()
        {
            // Walks up from the test binaries until a folder holds stubs/cacls.exe. TrimEnd
            // matters because GetDirectoryName("/a/b/") gives "/a/b" again, while
            // GetDirectoryName("/a/b") gives "/a".
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "cacls.exe")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }

            return Path.Combine(folder, "stubs");
        }
    }
}
