/*
 * Downloads an update package, unpacks and verifies it in the installation directory, and restarts
 * the application, with an optional backup that can be restored. Update drives the flow: it starts
 * a background backup, reads configuration, makes sure the 7-Zip extractor exists (except in
 * server mode), downloads from the fastest source into the UpdateDir folder, and waits for the
 * backup before touching the installation. Then, depending on CommandLine.Instance.UpdateModus, it
 * either runs the downloaded redistributables installer, or stops the running application, unpacks
 * with retries and runs an installer, and in both branches finishes with StartApplication, which
 * restarts the application only in V5 and V6 modes. A failure in this second phase restores the
 * backup when one is required. The sevenZipApp field set by PrepareSevenZip is the extractor later
 * used for .7z packages, so that preparation has to run before such a package is unpacked.
 */
namespace Albenor.Common.Update.Source
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using Albenor.Common.Packer;

    /// <summary>
    /// Klasse zum Update der Anwendung.
    /// </summary>
    internal class Updater
    {
        // Programm zum Entpacken der 7z-Dateien.
        private string sevenZipApp;

        /// <summary>
        /// Runs the whole update in two phases: preparation and download, which only aborts the
        /// backup on failure, then installation, which restores the backup on failure; every
        /// exception is rethrown to the caller.
        /// </summary>
        public void Update(BackgroundContext bw)
        {
            // Declared outside the try so the finally block can delete whatever was downloaded; it
            // stays null if the download never got that far, and DeleteFile then does nothing.
            string sourceFileName = null;
            try
            {
                // The using block ends the backup manager's lifetime before installation starts,
                // so the restore path below creates its own instance.
                using (BackupManager backupManager = new BackupManager())
                {
                    // Started before configuration is read, so the backup runs alongside the
                    // download instead of delaying it.
                    if (BackupManager.BackupRequired)
                    {
                        // Backup soll im Hintergrund gemacht werden
                        backupManager.BackupAsync(bw);
                    }

                    try
                    {
                        // Konfigurationsdaten lesen (verzeichnisse, datenbank, usw.)
                        V6ConfigReader.Initialize(bw);

                        // Infos über das Verzeichnis lesen
                        V6UpdateInfo.Initialize(bw);

                        UriCheckerParam updateInfo = V6UpdateInfo.Instance.UriCheckerParam;

                        // In server mode no 7-Zip check or preparation happens.
                        if (CommandLine.Instance.UpdateModus == UpdateModus.Server)
                        {
                            updateInfo.CheckFor7Zip = false;
                        }
                        else
                        {
                            // Voraussetzung für die Updates: Die Datei 7za.exe zum Entpacken der 7z-Update-Dateien
                            PrepareSevenZip(bw, updateInfo);
                        }

                        // Hierhin wird heruntergeladen
                        string targetDir = Updater.GetUpdateExePath();
                        
                        // The downloaded file's full path comes back in sourceFileName; it is
                        // needed both for unpacking and for the cleanup in finally.
                        this.DownloadFile(bw, updateInfo, targetDir, out sourceFileName);

                        // Nothing in the installation directory may change before the backup is
                        // complete, so the code blocks here until the backup thread ends.
                        if (BackupManager.BackupRequired)
                        {
                            if (backupManager.IsAlive)
                            {
                                bw.ReportProgress(-1, "Warten auf Backup ...");
                                backupManager.Join();
                            }

                            // A failed backup stops the update before any file is unpacked,
                            // carrying the backup's own exception as inner exception when there is
                            // one.
                            if (!backupManager.Succeeded)
                            {
                                if (backupManager.Error == null)
                                {
                                    throw new ApplicationException("Backup gescheitert.");
                                }
                                else
                                {
                                    throw new ApplicationException("Backup gescheitert.", backupManager.Error);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // The installation has not been touched yet, so the backup thread is only
                        // stopped and awaited, not restored.
                        if (BackupManager.BackupRequired)
                        {
                            // Falls bis hierher etwas schief gegangen ist: Backup-Thread abbrechen
                            backupManager.Abort();
                            backupManager.Join();
                        }

                        throw;
                    }
                }

                // From here on the installation directory may be changed, so any failure triggers
                // a restore.
                try
                {
                    // Einen kurzen Augenblick warten
                    this.WaitFromStartTime(TimeSpan.FromSeconds(3.0));

                    // In VsRedistributables mode the downloaded file is itself the installer and
                    // is run instead of unpacked.
                    if (CommandLine.Instance.UpdateModus == UpdateModus.VsRedistributables)
                    {
                        this.ExecuteRedistributables(bw, sourceFileName);
                    }
                    else
                    {
                        this.KillApplication(bw);
                        this.Entpacken(bw, sourceFileName);
                        this.ExecuteUpdate(bw);
                    }
                    
                    // StartApplication wraps start failures in an ApplicationException, so a
                    // failed restart also leads to the restore below.
                    this.StartApplication(bw);
                }
                catch (Exception x)
                {
                    Trace.WriteLine(x);
                    if (BackupManager.BackupRequired)
                    {
                        // Backup zurückspielen
                        bw.ReportProgress(1, "Update gescheitert. Die Sicherung wird zurückgespielt.");
                        // A new BackupManager is used because the one from the first phase has
                        // already been disposed.
                        using (var backupManager = new BackupManager())
                        {
                            backupManager.Restore(bw);
                        }
                    }

                    throw;
                }
            }
            finally
            {
                // In VsRedistributables mode the downloaded executable is left in place; in all
                // other modes it is removed whether the update succeeded or not.
                if (CommandLine.Instance.UpdateModus != UpdateModus.VsRedistributables)
                {
                    DeleteFile(sourceFileName);
                }
            }
        }

        /// <summary>
        /// Blocks until at least the given time has passed since Program.StartTime, polling every
        /// half second; if the program has already run that long it returns at once.
        /// </summary>
        private void WaitFromStartTime(TimeSpan wait)
        {
            while (true)
            {
                if (DateTime.Now.Subtract(Program.StartTime) >= wait)
                {
                    break;
                }

                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Makes sure 7za.exe exists in UpdateDir, downloading and unpacking an archive if needed;
        /// every error is only traced, and CheckFor7Zip is then left as it was.
        /// </summary>
        private void PrepareSevenZip(BackgroundContext bw, UriCheckerParam updateInfo)
        {
            try
            {
                string dir = GetUpdateExePath();

                // Stored in the field so that later .7z extraction in Entpacken uses this path.
                this.sevenZipApp = Path.Combine(dir, "7za.exe");
                if (File.Exists(this.sevenZipApp))
                {
                    updateInfo.CheckFor7Zip = true;
                }
                else
                {
                    string targetFileName = null;
                    try
                    {
                        // 7-Zip-Installieren
                        UriCheckerParam uriCheckerParam = new UriCheckerParam();
                        // The download of the extractor must not itself require 7-Zip.
                        uriCheckerParam.CheckFor7Zip = false;
                        if (updateInfo != null)
                        {
                            uriCheckerParam.UpdateUriList = new List<Uri>();
                            if (updateInfo.UpdateUriList != null)
                            {
                                // Erzeuge Liste mit Uri-s für 7za920.zip
                                foreach (Uri uri in updateInfo.UpdateUriList)
                                {
                                    string uriString = uri.AbsoluteUri;
                                    int pos = uriString.LastIndexOfAny(new char[] { '\\', '/' });
                                    if (pos >= 0)
                                    {
                                        uriString = uriString.Substring(0, pos + 1) + "7za920.zip";
                                        Uri newUri = new Uri(uriString);
                                        uriCheckerParam.UpdateUriList.Add(newUri);
                                    }
                                }
                            }

                            uriCheckerParam.ProxyInfo = updateInfo.ProxyInfo;
                        }

                        // Downloads into the same UpdateDir, so unpacking there yields the 7za.exe
                        // path checked above.
                        this.DownloadFile(bw, uriCheckerParam, dir, out targetFileName);

                        string beginMessage = "7-Zip wird entpackt ...";
                        string successMessage = "7-Zip erfolgreich entpackt.";
                        // A .zip archive is not .7z, so this goes through the built-in zip
                        // extraction with the same retry and hash check as the update itself.
                        this.Entpacken(bw, targetFileName, dir, beginMessage, successMessage);
                                                
                        // CheckFor7Zip is set only if the unpacked archive really produced
                        // 7za.exe.
                        if (File.Exists(this.sevenZipApp))
                        {
                            updateInfo.CheckFor7Zip = true;
                        }

                    }
                    finally
                    {
                        // The archive is removed even if unpacking failed; the extracted tool
                        // stays.
                        DeleteFile(targetFileName);
                    }
                }
            }
            catch (Exception x)
            {
                Trace.WriteLine(x);
            }
        }

        /// <summary>
        /// Writes the download to a file in targetDir and returns its full path.
        /// </summary>
        public void DownloadFile(BackgroundContext bw, UriCheckerParam updateInfo, string targetDir, out string targetFileName)
        {
            this.DoDownload(bw, updateInfo, null, targetDir, out targetFileName);
        }

        /// <summary>
        /// Lädt das Update in einen MemoryStream.
        /// </summary>
        public MemoryStream DownloadStream(BackgroundContext bw, UriCheckerParam updateInfo)
        {
            // The caller owns the returned stream; it is disposed here only when the download
            // fails.
            MemoryStream stream = new MemoryStream();
            try
            {
                string targetFileName;
                this.DoDownload(bw, updateInfo, stream, null, out targetFileName);
                // Rewinds so the caller reads from the start of the downloaded data.
                stream.Position = 0;
            }
            catch
            {
                stream.Dispose();
                throw;
            }

            return stream;
        }

        /// <summary>
        /// Method zum Download einer Datei.
        /// Falls <paramref name="outStream"/> nicht <c>null</c> ist, wird der Download in diesen Stream geschrieben.
        /// Ansonsten wird in <paramref name="targetDir"/> ein FileStream geöffnet.
        /// </summary>
        private void DoDownload(BackgroundContext bw, UriCheckerParam updateInfo, Stream outStream, string targetDir, out string targetFileName)
        {
            string message = "Update-Server wird ermittelt ...";
            Trace.WriteLine(message);
            bw.ReportProgress(-10, message);

            long totalLength;
            // Picks the source from updateInfo and also yields the expected length, which may be 0
            // when unknown.
            Uri uriToDownload = UriChecker.GetFastestUri(updateInfo, out totalLength);

            string uriString = uriToDownload.AbsoluteUri;

            message = string.Format("{0} wird heruntergeladen ...", uriString);
            Trace.WriteLine(message);
            bw.ReportProgress(-1, message);

            // The local name is the last segment of the URI, e.g. .../updates/app.7z gives app.7z;
            // without targetDir it stays a bare name.
            targetFileName = Path.GetFileName(uriString);
            if (!string.IsNullOrEmpty(targetDir))
            {
                targetFileName = Path.Combine(targetDir, targetFileName);
            }

            ProxyInfo proxyInfo = ProxyInfo.Normalize(updateInfo.ProxyInfo);

            using (var client = new MyWebClient(updateInfo.NoCache))
            {
                client.Proxy = MyWebClient.CreateProxy(proxyInfo, uriToDownload);
                // The response is read in chunks so progress can be reported while downloading.
                using (var ins = client.OpenRead(uriString))
                {
                    // Falls der Server keine Länge übermittelt, mit etwa 25 MB rechnen
                    if (totalLength == 0)
                    {
                        // Used only for the progress estimate, not to limit the download.
                        totalLength = 25 * 1024 * 1024;
                    }

                    // Etwa 10 % der Totallänge extra reservieren für das Backup der Datenbank
                    long bytesPerPercent = 110 * (totalLength / 100 / 100);

                    bool dispose = false;
                    if (outStream == null)
                    {
                        // FileMode.Create overwrites a leftover file of the same name.
                        outStream = new FileStream(targetFileName, FileMode.Create);
                        dispose = true;
                    }

                    try
                    {
                        byte[] buffer = new byte[331072];
                        int read = 0;
                        long currentLength = 0;
                        while ((read = ins.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            currentLength += read;
                            outStream.Write(buffer, 0, read);

                            int percent;
                            // Example: for 25 MB (26214400 bytes) bytesPerPercent is 110 × 2621 =
                            // 288310, so the full download reports 90 %, leaving about 10 % for
                            // the backup; lengths under 10000 bytes give 0 and thus -1.
                            if (bytesPerPercent == 0)
                            {
                                percent = -1;
                            }
                            else
                            {
                                percent = (int)(currentLength / bytesPerPercent);
                            }

                            bw.ReportProgress(percent, string.Format("({0} KB) {1}", currentLength / 1024, uriString));
                        }
                    }
                    finally
                    {
                        // Only a stream opened here is closed; a stream passed in by the caller
                        // stays open.
                        if (dispose)
                        {
                            outStream.Dispose();
                        }
                    }
                }
            }

            bw.ReportProgress(-1, "Download abgeschlossen.");
        }

        /// <summary>
        /// Unpacks the update package into the installation directory.
        /// </summary>
        private void Entpacken(BackgroundContext bw, string sourceFileName)
        {
            string beginMessage = "Update wird entpackt ...";
            string successMessage = "Update erfolgreich entpackt.";
            string targetDir = V6UpdateInfo.Instance.InstallDir;
            this.Entpacken(bw, sourceFileName, targetDir, beginMessage, successMessage);
        }

        /// <summary>
        /// Unpacks zipFileName into targetDir, removes dubious files and verifies hashes, retrying
        /// the whole sequence on any error.
        /// </summary>
        private void Entpacken(BackgroundContext bw, string zipFileName, string targetDir, string beginMessage, string successMessage)
        {
            bw.ReportProgress(-1, beginMessage);

            // Versuchen, Update zu entpacken.
            // Falls ein Fehler passiert, bis zu 4 mal versuchen, dazwischen etwa 3 Sekunden warten.
            int repeat = 0;
            // Trace: attempts 1 to 3 fail, are traced and wait 3 s; the fourth failure (repeat 4 >
            // 3) is rethrown, so at most four attempts are made.
            while (true)
            {
                try
                {
                    repeat++;
                    string message = string.Format("Entpacke {0} in {1} ({2}. Versuch) ...", Path.GetFileName(zipFileName), targetDir, repeat);
                    if (repeat > 1)
                    {
                        message = string.Format("{0} ({1}. Versuch)", message, repeat);
                    }

                    Trace.WriteLine(message);
                    try
                    {
                        // Only names ending in .7z go to the external 7-Zip tool in sevenZipApp;
                        // everything else is treated as a zip archive.
                        if (zipFileName.EndsWith(".7z"))
                        {
                            CompressionHelper.Extract7zip(this.sevenZipApp, zipFileName, targetDir);
                        }
                        else
                        {
                            CompressionHelper.ExtractZipFile(zipFileName, targetDir);
                        }
                    }
                    catch (Exception x)
                    {
                        throw new ApplicationException("Entpacken gescheitert.", x);
                    }

                    // Runs before the hash check, so the verification sees the directory without
                    // the removed files.
                    PathHelper.DeleteDubiousFiles(targetDir);

                    try
                    {
                        HashVerifier.Verify(targetDir);
                    }
                    catch (Exception x)
                    {
                        throw new ApplicationException("Falsche Prüfsumme.", x);
                    }


                    Trace.WriteLine(successMessage);
                    bw.ReportProgress(100, successMessage);
                    // Leaves the retry loop only after both extraction and verification have
                    // succeeded.
                    break;
                }
                catch (Exception x)
                {
                    // Max 4 Versuche
                    if (repeat > 3)
                    {
                        // Rethrows the ApplicationException from the last attempt, with the
                        // original error as inner exception.
                        throw;
                    }
                    else
                    {
                        Trace.WriteLine(x.ToString());
                        Thread.Sleep(3000);
                    }
                }
            }
        }

        /// <summary>
        /// Only in V5 and V6 modes; ends running instances of the application so its files can be
        /// overwritten, tracing and ignoring all errors.
        /// </summary>
        private void KillApplication(BackgroundContext bw)
        {
            switch (CommandLine.Instance.UpdateModus)
            {
                case UpdateModus.V5:
                case UpdateModus.V6:
                    break;

                default:
                    return;
            }

            try
            {
                // The same path is used to confirm each candidate process, so instances started
                // from another directory are not ended.
                string applicationUri = CommandLine.Instance.ApplicationUri.LocalPath;
                Trace.WriteLine(string.Format("Prüfen, ob {0} noch läuft ...", applicationUri));
                var checker = new ProcessChecker(applicationUri);

                // Appname ohne Extension
                Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(checker.AppName));
                try
                {
                    if (processes != null)
                    {
                        foreach (var process in processes)
                        {
                            try
                            {
                                // Processes are first found by name and then matched by their full
                                // main-module path, since the name alone may belong to another
                                // installation.
                                if (checker.IsMatch(process))
                                {
                                    Trace.WriteLine(string.Format("{0} wird beendet ...", applicationUri));
                                    process.Kill();
                                }
                            }
                            catch (Exception x)
                            {
                                Trace.WriteLine(x.Message);
                            }
                        }
                    }
                }
                finally
                {
                    // Every Process object returned is disposed, whether or not it was ended.
                    if (processes != null)
                    {
                        foreach (var process in processes)
                        {
                            try
                            {
                                process.Dispose();
                            }
                            catch (Exception x)
                            {
                                Trace.WriteLine(x.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Trace.WriteLine(x.Message);
            }
        }

        /// <summary>
        /// Only CwService mode runs Installer.exe from the installation directory with
        /// administrator rights; all other modes do nothing here.
        /// </summary>
        private void ExecuteUpdate(BackgroundContext bw)
        {
            switch (CommandLine.Instance.UpdateModus)
            {
                case UpdateModus.CwService:
                    string installPath = V6UpdateInfo.Instance.InstallDir;
                    ProcessHelper.RunAsAdmin(Path.Combine(installPath, "Installer.exe"), installPath, true);
                    break;
            }
        }

        /// <summary>
        /// Runs the downloaded file with administrator rights, using the current directory as the
        /// working directory.
        /// </summary>
        private void ExecuteRedistributables(BackgroundContext bw, string exeFileName)
        {
            ProcessHelper.RunAsAdmin(exeFileName, Environment.CurrentDirectory, false);
        }

        /// <summary>
        /// Only in V5 and V6 modes; starts the application from its own directory.
        /// </summary>
        private void StartApplication(BackgroundContext bw)
        {
            switch (CommandLine.Instance.UpdateModus)
            {
                case UpdateModus.V5:
                case UpdateModus.V6:
                    break;

                default:
                    return;
            }

            string appFileName = CommandLine.Instance.ApplicationUri.LocalPath;

            string message = string.Format("{0} wird gestartet ...", Path.GetFileName(appFileName));
            Trace.WriteLine(message);
            bw.ReportProgress(-1, message);

            try
            {
                var psi = new ProcessStartInfo();
                psi.FileName = appFileName;
                psi.WorkingDirectory = Path.GetDirectoryName(appFileName);
                // The process handle is released at once; the new process keeps running without
                // being awaited.
                using (Process.Start(psi))
                {
                }
            }
            catch (Exception x)
            {
                throw new ApplicationException("Die Anwendung konnte nicht neu gestartet werden.", x);
            }
        }

        /// <summary>
        /// Does nothing for null, empty or non-existent names, so it can be called on paths that
        /// were never set.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                Trace.WriteLine(string.Format("{0} wird gelöscht ...", fileName));
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Gibt das Verzeichnis zurück, in das das Zip-File heruntergeladen wird.
        /// </summary>
        public static string GetUpdateExePath()
        {
            // UpdateDir under the application directory holds both the downloaded packages and
            // 7za.exe; it is created on first use.
            string targetDir = Path.Combine(CommandLine.Instance.ApplicationDir, "UpdateDir");
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }

            return targetDir;
        }

        /// <summary>
        /// Klasse, die prüft, ob ein Prozess zu einer bestimmten Anwendung gehört.
        /// </summary>
        private class ProcessChecker
        {
            /// <summary>
            /// Full path of the application, compared with each process's main-module path.
            /// </summary>
            private readonly string application;

            public ProcessChecker(string application)
            {
                this.application = application;
                this.AppName = Path.GetFileName(application);
                this.AppPath = Path.GetDirectoryName(application);
            }

            public string AppName { get; private set; }
            public string AppPath { get; private set; }

            /// <summary>
            /// Vergleicht mit der Anwendung über process.MainModule
            /// </summary>
            public bool IsMatch(Process process)
            {
                try
                {
                    ProcessModule module = process.MainModule;
                    if (module != null)
                    {
                        // The comparison ignores case; any exception while reading MainModule
                        // makes the process count as no match.
                        return string.Compare(this.application, module.FileName, true) == 0;
                    }
                }
                catch (Exception)
                {
                }

                return false;
            }
        }
    }
}
