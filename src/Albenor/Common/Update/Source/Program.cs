/*
 * Starts the updater. It sets the TLS protocols and replaces the log file next to the executable
 * with a trace listener. With no arguments it runs InstallForm; otherwise it runs the UpdateForm
 * built from the command line. Main returns 0 once the message loop ends without an exception
 * escaping, and -1 otherwise. Errors from Main, from the UI thread and from the update form's
 * background work all reach ProcessException, which traces them and shows up to three nested
 * messages. There are also helper queries for admin rights, the assembly version and
 * terminal-server sessions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    public class Program
    {
	    /// <summary>
	    /// The log is deleted at every start, so it only ever holds the latest run.
	    /// </summary>
	    public static readonly string LogFileName = Path.Combine(Application.StartupPath, "V6-Update.Log");
        public static DateTime StartTime { get; private set; }

	    [STAThread]
        public static int Main(string[] args)
        {
            // Stays -1 if anything throws before Application.Run returns.
            int result = -1;
            
            try
            {
                StartTime = DateTime.Now;

                // If setting the protocols fails, the exception is swallowed and the previous
                // protocol setting stays in effect.
                try
                {
                    // TLS-Protokoll setzen
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls13 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls | SecurityProtocolType.Ssl3;
                }
                catch (Exception) { }
                
                Thread.Sleep(500);

                // alte Log-Datei löschen
                try
                {
                    File.Delete(LogFileName);
                }
                catch { }

                using (TextWriterTraceListener listener = new TextWriterTraceListener(LogFileName))
                {
                    // Each trace line is flushed to the file at once, so the log is complete up to
                    // any failure.
                    Trace.AutoFlush = true;
                    Trace.Listeners.Add(listener);
                    
                    try
                    {
	                    Assembly assembly = Assembly.GetExecutingAssembly();
	                    Trace.WriteLine(string.Format("Gestartet: {0}", DateTime.Now));
                        Trace.WriteLine(assembly.Location);
	                    Trace.WriteLine(string.Format("Build: {0}", AssemblyHelper.GetBuildDateTime(assembly)));
                        Trace.WriteLine(string.Format("Version: {0}", GetVersion()));

                        // This must be attached before Application.Run. Otherwise UI-thread
                        // exceptions would bypass ProcessException.
                        Application.ThreadException += Application_ThreadException;
                        Application.EnableVisualStyles();
                        // This must run before the first window is created, or WinForms throws
                        // InvalidOperationException.
                        Application.SetCompatibleTextRenderingDefault(false);
                        
                        Form form = null;
                        
                        try
                        {
                            // A null or empty argument list means an install; any argument means
                            // an update.
                            if (args == null || args.Length == 0)
                            {
                                form = new InstallForm();
                            }
                            else
                            {
                                form = CreateUpdateForm(args);
                            }

                            Application.Run(form);
                            // Exceptions handled by Application_ThreadException do not escape Run.
                            // A failed update also only sets Cancel on the form. Both cases still
                            // end here with 0.
                            result = 0; // Fertig
                        }
                        finally
                        {
                            if (form != null)
                            {
                                form.Dispose();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // This catches, for example, the missing-path exception from
                        // CreateUpdateForm. The listener is still attached, so the exception gets
                        // logged.
                        ProcessException(exc);
                    }
                    finally
                    {
	                    Trace.WriteLine(string.Format("Beendet: {0}", DateTime.Now));
                        // The listener is removed before the using block disposes it, so no later
                        // trace writes to a closed file.
                        Trace.Listeners.Remove(listener);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when the listener itself cannot be set up. The full exception is shown
                // raw, and ProcessException then shows a second box with its messages.
                MessageBox.Show(e.ToString());
                ProcessException(e);
            }

            return result;
        }

        /// <summary>
        /// Ermittelt, ob wir als Administrator angemeldet sind.
        /// </summary>
        public static bool IsAdmin()
        {
            // Checks the current token's membership in the Administrators role. Under UAC, a
            // process that is not elevated gets false.
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(user);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// CommandLine.Initialize has to come before any CommandLine.Instance access. An empty
        /// application directory throws before the form exists, so Main reports it and returns -1.
        /// The working directory is switched so that relative paths resolve against the application
        /// directory.
        /// </summary>
        public static UpdateForm CreateUpdateForm(string[] args)
        {
            // Commandline speichern
            CommandLine.Initialize(args);
            Trace.WriteLine(Environment.NewLine);

	        string appDir = CommandLine.Instance.ApplicationDir;

            // Der vollständige Pfad muss mit kommen
            if (string.IsNullOrEmpty(appDir))
	        {
                throw new ApplicationException("Im Application-Parameter muss der vollständige Pfad stehen.");
	        }

            // Mode-Parameter prüfen, bevor das Update-Fenster aufgeht
            Trace.WriteLine(string.Format("Mode: {0}", CommandLine.Instance.UpdateModus));

            // Damit der update das gleiche Arbeitsverzeichnis hat
            Environment.CurrentDirectory = appDir;

            // Only constructs the form; the update itself starts in UpdateForm.OnShown.
            UpdateForm updateForm = new UpdateForm();

	        return updateForm;
        }

	    private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
	    {
		    ProcessException(e.Exception);
	    }

        /// <summary>
        /// Used to marshal ShowError onto the thread that owns the form.
        /// </summary>
        private delegate void ShowErrorEventHandler(Form parentForm, string error);

        /// <summary>
        /// Behandelt die geworfene Exception.
        /// </summary>
        /// <param name="exc"></param>
        public static void ProcessException(Exception exc)
        {
	        // The message combines the exception with at most two inner exceptions, one message
	        // per level and a blank line between levels. Example: outer "A" with inner "B" gives
	        // "A", an empty line, then "B". The log gets the full exception with its stack trace.
	        string error = null;

            if (exc != null)
            {
                StringBuilder sb = new StringBuilder();
                Exception current = exc;
                // drei Stufen reichen
                for (int i = 0; i < 3; i++)
                {
                    if (current == null)
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        // AppendLine has already ended the previous message, so this extra break
                        // leaves a blank line between levels.
                        sb.Append(Environment.NewLine);
                    }
                    sb.AppendLine(current.Message);
                    current = current.InnerException;
                }
                error = sb.ToString();
            }
            
            // Only true for a null exception, since every loop pass appends at least a line break.
            if (string.IsNullOrEmpty(error))
	        {
		        error = "Ein unbekannter Fehler ist aufgetreten.";
	        }

            if (exc != null)
            {
                Trace.WriteLine(exc);
            }
            else
            {
                Trace.WriteLine(error);
            }
            // ActiveForm can be null, for example when the application is not in the foreground.
            // The box then has no owner.
            ShowError(Form.ActiveForm, error);
        }

        private static void ShowError(Form parentForm, string error)
        {
            // From a background thread, Invoke reruns this on the form's UI thread and waits until
            // the box is closed. There InvokeRequired is false, so the box is shown directly.
            if (parentForm != null && parentForm.InvokeRequired)
            {
                parentForm.Invoke(new ShowErrorEventHandler(ShowError), parentForm, error);
            }
            else
            {
                MessageBox.Show(parentForm, error, "Update gescheitert", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// UpdateForm displays only the Major and Minor parts of this version.
        /// </summary>
        public static Version GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// Stellt fest, ob wir uns über ein Terminalserver-Session verbinden
        /// </summary>
        public static bool IsRemoteSession()
        {
            // Mit EnvironmentHelper stürtzt die BackgroundWorker ab
            return SystemInformation.TerminalServerSession;
        }
    }
}
