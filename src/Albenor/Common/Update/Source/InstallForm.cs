/*
 * Setup window that collects customer number, login, server, install directory, background image,
 * terminal-server mode and proxy data, then installs the client. When first shown, it pre-fills
 * fields from an existing installation's configuration. The customer search runs on bwKunde: the
 * click handler passes the trimmed number and proxy data, DoWork builds a KundenXml, and
 * completion fills the company label and login list. Choosing a login fills server, manager and
 * default directory. Installation runs synchronously, and Uninstall is called if it did not
 * succeed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Setup-Fenster: installiert den V6-Client oder repariert eine Installation.
    /// </summary>
    public partial class InstallForm : Form
    {
        // Logins des Kunden aus der letzten Suche
        private KundenXml kundenXml;

        // V6-Manager des gewählten Logins
        private string v6Manager;

        public InstallForm()
            : base()
        {
            InitializeComponent();

            // Set after InitializeComponent so these colors replace the designer values.
            this.BackColor = NetSystemColors.BackgroundColor;
            this.grpProxy.BackColor = NetSystemColors.ControlColor;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Skipped when hosted in the designer.
            if (base.DesignMode == false)
            {
                Version version = Program.GetVersion();
                lblVersion.Text = string.Format("Version {0}.{1}", version.Major, version.Minor);

                // Defaults to terminal-server mode when running in a remote session; the user can
                // still change it.
                chkTerminalserver.Checked = Program.IsRemoteSession();

                // Konfiguration einer vorhandenen Installation lesen (im aktuellen oder übergeordneten Verzeichnis)
                CommandLine.Initialize(new string[0]);
                V6ConfigReader.Initialize(new DefaultBackgroundContext(bwKunde));
                V6ConfigReader reader = V6ConfigReader.Instance;
                txtKunde.Text = reader.GetValue("Kunde");
                cboLogin.Text = reader.GetValue("Login");
                txtServer.Text = reader.GetValue("Server");
                this.v6Manager = reader.GetValue("V6Manager");
                // Only the folder of the application path is used, and only when the reader found
                // one.
                if (!string.IsNullOrEmpty(reader.Application))
                {
                    txtVerzeichnis.Text = Path.GetDirectoryName(reader.Application);
                }

                lblInfo.ResetText();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Die CommandButtons haben keinen Fokus, sie werden über ihre Taste geklickt.
            foreach (CommandButton button in new[] { btnLoginsSuchen, btnInstallieren, btnBeenden })
            {
                // Only enabled buttons react, so F5 or F10 cannot start a second search or an
                // install while a search is running; the first matching key wins.
                if (button.Enabled && button.AccessKey == e.KeyCode)
                {
                    e.Handled = true;
                    this.InvokeOnClick(button, EventArgs.Empty);
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the five proxy fields exactly as typed, untrimmed and unvalidated; the port stays
        /// a string.
        /// </summary>
        private ProxyInfo GetProxyInfo()
        {
            var proxyInfo = new ProxyInfo();
            proxyInfo.Server = txtProxyServer.Text;
            proxyInfo.Port = txtProxyPort.Text;
            proxyInfo.User = txtProxyUser.Text;
            proxyInfo.Password = txtProxyPassword.Text;
            proxyInfo.Domain = txtProxyDomain.Text;
            return proxyInfo;
        }

        private void btnLoginsSuchen_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws on a busy worker, so a second click during a search is
            // ignored.
            if (bwKunde.IsBusy)
            {
                return;
            }

            // Both buttons stay disabled until bwKunde_RunWorkerCompleted enables them again.
            btnLoginsSuchen.Enabled = false;
            btnInstallieren.Enabled = false;
            // The text boxes are read here on the UI thread and handed over as an array, because
            // DoWork runs on another thread.
            bwKunde.RunWorkerAsync(new object[] { txtKunde.Text.Trim(), GetProxyInfo() });
        }

        private void bwKunde_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same order as packed in the click handler: [0] customer number, [1] proxy data.
            var args = (object[])e.Argument;
            var result = new KundenXml();
            // Progress goes through the sender, so messages reach bwKunde_ProgressChanged on the
            // UI thread.
            result.Initialize(new DefaultBackgroundContext((BackgroundWorker)sender), (string)args[0], (ProxyInfo)args[1]);
            e.Result = result;
        }

        private void bwKunde_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string message = e.UserState as string;
            // Only string states are shown; other states leave lblInfo unchanged.
            if (message != null)
            {
                lblInfo.Text = message;
            }
        }

        private void bwKunde_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Replaces any earlier search result, and the login list is rebuilt from scratch.
            this.kundenXml = (KundenXml)e.Result;
            lblFirma.Text = this.kundenXml.Firma;
            cboLogin.Items.Clear();
            cboLogin.Items.AddRange(this.kundenXml.LoginList.ToArray());
            lblInfo.ResetText();

            btnLoginsSuchen.Enabled = true;
            btnInstallieren.Enabled = true;
        }

        private void cboLogin_SelectedIndexChanged(object sender, EventArgs e)
        {
            string login = cboLogin.SelectedItem as string;
            // Without a search result or a selected string, the fields keep their typed or
            // configured values.
            if (this.kundenXml == null || login == null)
            {
                return;
            }

            LoginInfo loginInfo = this.kundenXml.GetLoginInfo(login);
            // An unknown login leaves server, manager and directory unchanged.
            if (loginInfo != null)
            {
                txtServer.Text = loginInfo.TcpChannel;
                this.v6Manager = loginInfo.V6Manager;
                // The default directory uses the checkbox state at selection time; toggling it
                // later does not update the field.
                txtVerzeichnis.Text = Installer.GetDefaultInstallDir(login, chkTerminalserver.Checked);
            }
        }

        private void btnVerzeichnis_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txtVerzeichnis.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtVerzeichnis.Text = dialog.SelectedPath;
                }
            }
        }

        private void btnLogo_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Bilder|*.bmp;*.gif;*.jpg;*.jpeg;*.png|Alle Dateien|*.*";
                dialog.FileName = txtLogo.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtLogo.Text = dialog.FileName;
                }
            }
        }

        private void btnInstallieren_Click(object sender, EventArgs e)
        {
            var param = new InstallParam();
            param.Kunde = txtKunde.Text.Trim();
            param.Login = cboLogin.Text.Trim();
            param.TcpChannel = txtServer.Text.Trim();
            // The manager has no input field; it comes from the configuration or the last selected
            // login.
            param.V6Manager = this.v6Manager;
            param.Verzeichnis = txtVerzeichnis.Text.Trim();
            param.Logo = txtLogo.Text.Trim();
            param.TerminalServerModus = chkTerminalserver.Checked;
            param.ProxyInfo = GetProxyInfo();

            var installer = new Installer(this, param);
            // Runs on the UI thread, so the window does not respond until installation returns.
            installer.Install();
            if (installer.Succeeded)
            {
                MessageBox.Show(this, "Der V6-Client wurde erfolgreich installiert.", "V6-Setup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
            else
            {
                // On failure the installation is rolled back and the form stays open for another
                // attempt.
                installer.Uninstall();
            }
        }

        private void btnBeenden_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
