/*
 * Installs the client into a chosen directory in a fixed order. It prepares the directory, asking
 * before reusing a non-empty one, writes the local config and copies the logo. It then runs the
 * update dialog and, after it, copies the setup tool, creates the desktop shortcut and grants
 * rights. Any exception ends the sequence in Program.ProcessException, and Succeeded is set only
 * after the last step. Two flags record what this run created, so Uninstall removes only the
 * shortcut and a newly created directory.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    internal class Installer
    {
        /// <summary>
        /// Owner window for the overwrite question and the update dialog.
        /// </summary>
        private readonly Form parentForm;
        private readonly InstallParam param;
        /// <summary>
        /// Set only after the shortcut was saved; read by Uninstall.
        /// </summary>
        private bool shortcutCreated;
        /// <summary>
        /// True only when PrepareVerzeichnis created the directory itself. An existing directory
        /// the user agreed to overwrite is not deleted by Uninstall.
        /// </summary>
        private bool directoryCreated;

        public Installer(Form parentForm, InstallParam param)
        {
            this.parentForm = parentForm;
            this.param = param;
        }

        public bool Succeeded { get; private set; }

        /// <summary>
        /// Führt die Installation durch.
        /// </summary>
        internal void Install()
        {
            try
            {
                // If the user declines to overwrite, this returns with Succeeded still false and
                // nothing written.
                if (!PrepareVerzeichnis()) return;

                // The uri's LocalPath turns the combined file path back into a plain local path
                // for the -application argument.
                var uri = new Uri("file://" + GetAppFileName());

                // Es wird eine lokale Config-Datei angelegt, so dass beim Starten des V6-Setups
                // die Daten wieder zur Verfügung stehen und dadurch die letzte Konfiguration sofort
                // ohne langes Rätseln erneut vorgenommen werden kann.
                CreateConfigFile();

                // Ggf. gewähltes Logo an entsprechende Stelle kopieren.
                CopyLogo();

                // Command line for the update form: the application path, client mode and the TCP
                // channel from the parameters.
                string[] args = {
                                    "-application", uri.LocalPath,
                                    "-mode", "Client",
                                    "-tcpChannel", this.param.TcpChannel
                                };
                // Saved so the finally can restore it whether the dialog returns or throws.
                string currentDir = Environment.CurrentDirectory;
                try
                {
                    using (var dialog = Program.CreateUpdateForm(args))
                    {
                        // Any result other than OK ends the install without setup tool, shortcut
                        // or rights, and Succeeded stays false.
                        if (dialog.ShowDialog(this.parentForm) != DialogResult.OK) return;
                    }
                }
                finally
                {
                    Environment.CurrentDirectory = currentDir; // UpdateForm verändert CurrentDirectory!
                }

                // Setup-Tool in ./Update kopieren (erst jetzt, da Updater.GetUpdateExePath die Befehlszeile braucht)
                CopySetupTool();

                CreateShortcut();
                RechteSetzen();

                Succeeded = true;
            }
            catch (Exception ex)
            {
                Program.ProcessException(ex);
            }
        }

        /// <summary>
        /// The executable path inside the install directory. It is used for the update argument,
        /// the shortcut target and the icon.
        /// </summary>
        private string GetAppFileName()
        {
            return Path.Combine(this.param.Verzeichnis, @"Albenor.V6.Client.Windows.exe");
        }

        private bool PrepareVerzeichnis()
        {
            if (!Directory.Exists(this.param.Verzeichnis))
            {
                Trace.WriteLine(string.Format("{0} wird angelegt ...", this.param.Verzeichnis));
                Directory.CreateDirectory(this.param.Verzeichnis);
                directoryCreated = true;
            }
            else
            {
                var di = new DirectoryInfo(this.param.Verzeichnis);
                // Only a directory holding files or subdirectories triggers the question; an empty
                // existing one is used as is. Any answer other than Yes aborts.
                if (di.GetFiles().Length > 0 || di.GetDirectories().Length > 0)
                {
                    var sb = new StringBuilder();
                    sb.Append("Das Verzeichnis ");
                    sb.Append(this.param.Verzeichnis);
                    sb.Append(" existiert bereits.");
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append("Wollen Sie es überschreiben?");

                    if (MessageBox.Show(this.parentForm, sb.ToString(), "Warnung", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Exclamation) != DialogResult.Yes) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Liefert den lokalisierten Namen für die vordefinierte Benutzergruppe "Jeder".
        /// </summary>
        private static string GetJederName()
        {
            try
            {
                // The world SID is translated to its localized account name, for example
                // "Everyone" on an English system. A translation failure or an empty name falls
                // back to the German name.
                var worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var account = (NTAccount)worldSid.Translate(typeof(NTAccount));
                string value = account.Value;
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return "Jeder"; // Fallback auf die deutsche Standard-Bezeichnung.
        }

        /// <summary>
        /// Setzt die Rechte auf das Installations-Verzeichnis.
        /// (Wichtig, damit die V6 Upper Layer die Daten schreiben können.)
        /// </summary>
        private void RechteSetzen()
        {
            // Skipped in terminal server mode. Otherwise cacls grants full access (:F) to that
            // group: /T recursive, /E edits the existing ACL instead of replacing it, /C continues
            // on errors.
            if(param.TerminalServerModus) return;
            Trace.WriteLine("Die Rechte werden gesetzt ...");

            string jederName = GetJederName();
            const string exe = @"cacls.exe";
            // For example, C:\V6\abc gives "C:\V6\abc" /E /C /T /G "Jeder":F. The quotes keep
            // paths and group names with spaces as single arguments.
            string args = @"""" + param.Verzeichnis + @""" /E /C /T /G """ + jederName + @""":F";
            Trace.WriteLine(exe + " " + args);

            int exitCode = ProcessHelper.StartAndWait(exe, args);

            // A nonzero exit code throws and is caught in Install, so Succeeded stays false even
            // though the shortcut already exists.
            if (exitCode != 0)
            {
                throw new Exception(string.Format("Die Rechte konnten nicht gesetzt werden (ExitCode = {0}).", exitCode));
            }
        }

        private void CopyLogo()
        {
            if (string.IsNullOrEmpty(this.param.Logo)) return;

            try
            {
                // The target is always "Logo" plus the source extension, for example
                // D:\Bilder\firma.png becomes <Verzeichnis>\Logo.png. An existing file is
                // overwritten.
                string logoName = @"Logo" + Path.GetExtension(this.param.Logo);
                string destName = Path.Combine(this.param.Verzeichnis, logoName);

                Trace.WriteLine(string.Format("{0} wird angelegt ...", destName));
                File.Copy(this.param.Logo, destName, true);
            }
            catch (Exception ex)
            {
                // Any copy failure is wrapped with a readable message and aborts the install.
                throw new ApplicationException("Das Hintergrundbild konnte nicht kopiert werden.", ex);
            }
        }

        /// <summary>
        /// Kopiert das V6-Setup-Programm in das Verzeichnis ''Update'',
        /// so dass der Installer mit der -repair-Option aufgerufen und
        /// eine fehlerhafte Installation repariert werden kann.
        /// </summary>
        private void CopySetupTool()
        {
            // Failures are only traced, so a missing copy does not stop the installation.
            try
            {
                Trace.WriteLine("Das Setup-Tool wird kopiert ...");

                // Name des laufenden Programms bestimmen
                string exeName = Assembly.GetEntryAssembly().Location;

                // Pfad zum Upate-Verzeichnis anhängen
                string destName = Path.Combine(Updater.GetUpdateExePath(), Path.GetFileName(exeName));

                // Programm kopieren, wenn es nicht schon selbst im Update-Verzeichnis läuft (Reparatur)
                if (string.Compare(exeName, Path.GetFullPath(destName), true) != 0)
                {
                    // Overwrites an older copy. The copy is skipped when the running exe already
                    // is the destination, compared case-insensitively on full paths.
                    File.Copy(exeName, destName, true);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void CreateConfigFile()
        {
            var writer = new V6ConfigWriter();
            writer.Write(this.param);
        }

        /// <summary>
        /// Admins get the all-users desktop and others their own desktop. The name is "V6 " plus
        /// the last folder name, for example C:\V6\abc\ gives "V6 abc.lnk". Uninstall recomputes
        /// this path the same way.
        /// </summary>
        private string GetShortcutName()
        {
            string dentist = PathHelper.GetFolderName(this.param.Verzeichnis);

            return (Program.IsAdmin() ? EnvironmentInfo.GetAllUsersDesktopFolder() : Environment.GetFolderPath(Environment.SpecialFolder.Desktop)) +
                   @"\V6 " + dentist + ".lnk";
        }

        /// <summary>
        /// Erstellt einen Shortcut auf dem Desktop.
        /// </summary>
        private void CreateShortcut()
        {
            try
            {
                Trace.WriteLine("Desktop-Icon wird angelegt ...");

                string shortcutName = GetShortcutName();

                // Alten Shortcut löschen
                Updater.DeleteFile(shortcutName);

                // A WSH shortcut object writes the .lnk file. Any old shortcut at the same path
                // was deleted just before.
                var shellClass = new IWshRuntimeLibrary.WshShellClass();
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)shellClass.CreateShortcut(shortcutName);
                string targetPath = GetAppFileName();
                shortcut.TargetPath = targetPath;
                shortcut.Description = "";
                // 0 = Index des Icons das als Icon für die Verknüpfung verwendet wird,
                // steht er in der programm-EXE ist es von Windows vorgegeben.
                shortcut.IconLocation = targetPath + ", 0";
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath); // Wichtig wg. des Update-Dir!
                shortcut.Save();

                shortcutCreated = true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Das Desktop-Icon konnte nicht angelegt werden.", ex);
            }
        }

        /// <summary>
        /// Rolls back only what this instance created, based on the two flags. The directory is
        /// deleted recursively with everything put into it.
        /// </summary>
        public void Uninstall()
        {
            if (shortcutCreated)
                Updater.DeleteFile(GetShortcutName());

            if (directoryCreated)
                Directory.Delete(this.param.Verzeichnis, true);
        }

        /// <summary>
        /// Terminal server mode uses the user's application-data folder; otherwise the root of the
        /// system drive is used. A lookup failure or empty result falls back to C:\. For example,
        /// login "abc" on system drive C: gives C:\V6\abc, and an empty login gives C:\V6.
        /// </summary>
        public static string GetDefaultInstallDir(string login, bool terminalServerMode)
        {
            string drive = null;
            try
            {
                if (terminalServerMode)
                    drive = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                else
                    drive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            if (string.IsNullOrEmpty(drive))
                drive = "C:\\";

            string path = Path.Combine(drive, "V6");
            if (!string.IsNullOrEmpty(login))
                path = Path.Combine(path, login);
            return path;
        }
    }
}
