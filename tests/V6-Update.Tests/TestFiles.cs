using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.CSharp;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Testdaten: Archive, Konfigurationsdateien und ein Programm, das seinen Start meldet.
    /// </summary>
    internal static class TestFiles
    {
        private static byte[] markerProgram;

        /// <summary>
        /// Ein .NET-Programm, das beim Start neben sich die Datei "&lt;exe&gt;.started" anlegt.
        /// </summary>
        public static byte[] MarkerProgram
        {
            get
            {
                if (markerProgram == null)
                {
                    markerProgram = Compile("class P { static void Main() { System.IO.File.WriteAllText(System.Reflection.Assembly.GetEntryAssembly().Location + \".started\", \"\"); } }");
                }

                return markerProgram;
            }
        }

        /// <summary>
        /// Übersetzt ein C#-Programm und liefert die exe.
        /// </summary>
        public static byte[] Compile(string source, params string[] references)
        {
            string file = Path.Combine(Path.GetTempPath(), "v6test-program-" + Guid.NewGuid().ToString("N") + ".exe");
            var parameters = new CompilerParameters(references) { GenerateExecutable = true, OutputAssembly = file };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            Assert.Empty(results.Errors);
            byte[] program = File.ReadAllBytes(file);
            File.Delete(file);
            return program;
        }

        /// <summary>
        /// Zip-Archiv aus Paaren von Eintragsname und Inhalt (Text oder Bytes).
        /// </summary>
        public static byte[] Zip(params object[] entries)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipOutputStream(stream))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    byte[] data = entries[i + 1] as byte[] ?? Encoding.UTF8.GetBytes((string)entries[i + 1]);
                    zip.PutNextEntry(new ZipEntry((string)entries[i]));
                    zip.Write(data, 0, data.Length);
                }
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Packt die Dateien eines Verzeichnisses mit Debians 7za in ein 7z-Archiv.
        /// </summary>
        public static byte[] SevenZip(string sourceDir)
        {
            string archive = sourceDir + ".7z";
            var psi = new ProcessStartInfo("7za", "a \"" + archive + "\" .") { WorkingDirectory = sourceDir, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(psi))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }

            return File.ReadAllBytes(archive);
        }

        public static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        /// <summary>
        /// Prüfsumme.xml mit einem Eintrag.
        /// </summary>
        public static string Checksums(string fileName, string hash)
        {
            return "<Update><Datei Name=\"" + fileName + "\" Hash=\"" + hash + "\" /></Update>";
        }

        /// <summary>
        /// Client-Konfiguration mit dem Eintrag UpdateServer.
        /// </summary>
        public static string ClientConfig(string updateServer)
        {
            return "<configuration><appSettings><add key=\"UpdateServer\" value=\"" + updateServer + "\" /></appSettings></configuration>";
        }

        /// <summary>
        /// Wartet, bis die Datei da ist (gestartete Programme laufen unabhängig vom Update).
        /// </summary>
        public static bool WaitFor(string file)
        {
            for (int i = 0; i < 150 && !File.Exists(file); i++)
            {
                Thread.Sleep(100);
            }

            return File.Exists(file);
        }
    }
}
