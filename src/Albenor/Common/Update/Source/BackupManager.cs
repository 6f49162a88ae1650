using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Sichert das Installationsverzeichnis während des Server-Updates und spielt die Sicherung
    /// nach einem gescheiterten Update zurück.
    /// </summary>
    internal class BackupManager : IDisposable
    {
        private Thread thread;

        /// <summary>
        /// Nur das Server-Update braucht eine Sicherung, da das Verzeichnis die Daten des Servers enthält.
        /// </summary>
        public static bool BackupRequired
        {
            get { return CommandLine.Instance.UpdateModus == UpdateModus.Server; }
        }

        public bool IsAlive
        {
            get { return this.thread != null && this.thread.IsAlive; }
        }

        /// <summary>
        /// Die Sicherung wurde vollständig erstellt.
        /// </summary>
        public bool Succeeded { get; private set; }

        /// <summary>
        /// Der Fehler, an dem die Sicherung gescheitert ist, sonst null.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Startet die Sicherung in einem eigenen Thread.
        /// </summary>
        public void BackupAsync(BackgroundContext bw)
        {
            this.thread = new Thread(() => this.Backup(bw));
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        public void Join()
        {
            if (this.thread != null)
            {
                this.thread.Join();
            }
        }

        public void Abort()
        {
            if (this.IsAlive)
            {
                this.thread.Abort();
            }
        }

        public void Dispose()
        {
            this.Abort();
        }

        /// <summary>
        /// Kopiert die Sicherung zurück in das Installationsverzeichnis.
        /// </summary>
        public void Restore(BackgroundContext bw)
        {
            string message = "Die Sicherung wird zurückgespielt.";
            Trace.WriteLine(message);
            bw.ReportProgress(-1, message);

            CopyDirectory(GetBackupDir(), CommandLine.Instance.ApplicationDir, null);

            message = "Die Sicherung wurde zurückgespielt.";
            Trace.WriteLine(message);
            bw.ReportProgress(-1, message);
        }

        /// <summary>
        /// Löscht alle Dateien und Unterverzeichnisse in <paramref name="dir"/>; das Verzeichnis selbst bleibt.
        /// </summary>
        public static void ClearDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }

            Trace.WriteLine(string.Format("{0} wird geleert ...", dir));
            foreach (string file in Directory.GetFiles(dir))
            {
                File.Delete(file);
            }

            foreach (string subDir in Directory.GetDirectories(dir))
            {
                Directory.Delete(subDir, true);
            }
        }

        private void Backup(BackgroundContext bw)
        {
            try
            {
                string message = "Die Sicherung wird erstellt ...";
                Trace.WriteLine(message);
                bw.ReportProgress(-1, message);

                string backupDir = GetBackupDir();
                ClearDirectory(backupDir);
                CopyDirectory(CommandLine.Instance.ApplicationDir, backupDir, Updater.GetUpdateExePath());
                this.Succeeded = true;

                message = "Die Sicherung wurde erstellt.";
                Trace.WriteLine(message);
                bw.ReportProgress(-1, message);
            }
            catch (ThreadAbortException)
            {
                Trace.WriteLine("Die Sicherung wurde abgebrochen.");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                this.Error = ex;
            }
        }

        private static string GetBackupDir()
        {
            return Path.Combine(Updater.GetUpdateExePath(), "Backup");
        }

        /// <summary>
        /// Kopiert ein Verzeichnis mit allen Unterverzeichnissen, außer <paramref name="excludeDir"/>.
        /// </summary>
        private static void CopyDirectory(string sourceDir, string targetDir, string excludeDir)
        {
            Directory.CreateDirectory(targetDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            }

            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                if (string.Compare(dir, excludeDir, true) != 0)
                {
                    CopyDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)), excludeDir);
                }
            }
        }
    }
}
