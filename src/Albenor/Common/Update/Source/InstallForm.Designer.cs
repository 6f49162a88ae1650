namespace Albenor.Common.Update.Source
{
    partial class InstallForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblKunde = new System.Windows.Forms.Label();
            this.txtKunde = new System.Windows.Forms.TextBox();
            this.btnLoginsSuchen = new Albenor.Common.Update.Source.CommandButton();
            this.lblFirmaText = new System.Windows.Forms.Label();
            this.lblFirma = new System.Windows.Forms.Label();
            this.cboLogin = new System.Windows.Forms.ComboBox();
            this.lblLogin = new System.Windows.Forms.Label();
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.lblVerzeichnis = new System.Windows.Forms.Label();
            this.txtVerzeichnis = new System.Windows.Forms.TextBox();
            this.btnVerzeichnis = new System.Windows.Forms.Button();
            this.lblLogo = new System.Windows.Forms.Label();
            this.txtLogo = new System.Windows.Forms.TextBox();
            this.btnLogo = new System.Windows.Forms.Button();
            this.chkTerminalserver = new System.Windows.Forms.CheckBox();
            this.lblProxyServer = new System.Windows.Forms.Label();
            this.txtProxyServer = new System.Windows.Forms.TextBox();
            this.lblProxyPort = new System.Windows.Forms.Label();
            this.txtProxyPort = new System.Windows.Forms.TextBox();
            this.lblProxyUser = new System.Windows.Forms.Label();
            this.txtProxyUser = new System.Windows.Forms.TextBox();
            this.lblProxyDomain = new System.Windows.Forms.Label();
            this.txtProxyDomain = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.txtProxyPassword = new System.Windows.Forms.TextBox();
            this.grpProxy = new System.Windows.Forms.GroupBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnInstallieren = new Albenor.Common.Update.Source.CommandButton();
            this.btnBeenden = new Albenor.Common.Update.Source.CommandButton();
            this.bwKunde = new System.ComponentModel.BackgroundWorker();
            this.grpProxy.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(330, 9);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(70, 13);
            this.lblVersion.Text = "Version";
            // 
            // lblKunde
            // 
            this.lblKunde.Location = new System.Drawing.Point(12, 42);
            this.lblKunde.Name = "lblKunde";
            this.lblKunde.Size = new System.Drawing.Size(105, 13);
            this.lblKunde.Text = "Kundennummer:";
            // 
            // txtKunde
            // 
            this.txtKunde.Location = new System.Drawing.Point(120, 39);
            this.txtKunde.Name = "txtKunde";
            this.txtKunde.Size = new System.Drawing.Size(150, 20);
            // 
            // btnLoginsSuchen
            // 
            this.btnLoginsSuchen.AccessKey = System.Windows.Forms.Keys.F5;
            this.btnLoginsSuchen.Location = new System.Drawing.Point(280, 29);
            this.btnLoginsSuchen.Name = "btnLoginsSuchen";
            this.btnLoginsSuchen.Size = new System.Drawing.Size(120, 40);
            this.btnLoginsSuchen.Text = "Logins suchen";
            this.btnLoginsSuchen.Click += new System.EventHandler(this.btnLoginsSuchen_Click);
            // 
            // lblFirmaText
            // 
            this.lblFirmaText.Location = new System.Drawing.Point(12, 76);
            this.lblFirmaText.Name = "lblFirmaText";
            this.lblFirmaText.Size = new System.Drawing.Size(105, 13);
            this.lblFirmaText.Text = "Firma:";
            // 
            // lblFirma
            // 
            this.lblFirma.Location = new System.Drawing.Point(120, 76);
            this.lblFirma.Name = "lblFirma";
            this.lblFirma.Size = new System.Drawing.Size(280, 13);
            this.lblFirma.Text = "";
            // 
            // cboLogin
            // 
            this.cboLogin.Location = new System.Drawing.Point(120, 99);
            this.cboLogin.Name = "cboLogin";
            this.cboLogin.Size = new System.Drawing.Size(280, 21);
            this.cboLogin.SelectedIndexChanged += new System.EventHandler(this.cboLogin_SelectedIndexChanged);
            // 
            // lblLogin
            // 
            this.lblLogin.Location = new System.Drawing.Point(12, 102);
            this.lblLogin.Name = "lblLogin";
            this.lblLogin.Size = new System.Drawing.Size(105, 13);
            this.lblLogin.Text = "Login:";
            // 
            // lblServer
            // 
            this.lblServer.Location = new System.Drawing.Point(12, 129);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(105, 13);
            this.lblServer.Text = "Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(120, 126);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(280, 20);
            // 
            // lblVerzeichnis
            // 
            this.lblVerzeichnis.Location = new System.Drawing.Point(12, 156);
            this.lblVerzeichnis.Name = "lblVerzeichnis";
            this.lblVerzeichnis.Size = new System.Drawing.Size(105, 13);
            this.lblVerzeichnis.Text = "Verzeichnis:";
            // 
            // txtVerzeichnis
            // 
            this.txtVerzeichnis.Location = new System.Drawing.Point(120, 153);
            this.txtVerzeichnis.Name = "txtVerzeichnis";
            this.txtVerzeichnis.Size = new System.Drawing.Size(246, 20);
            // 
            // btnVerzeichnis
            // 
            this.btnVerzeichnis.Location = new System.Drawing.Point(372, 152);
            this.btnVerzeichnis.Name = "btnVerzeichnis";
            this.btnVerzeichnis.Size = new System.Drawing.Size(28, 22);
            this.btnVerzeichnis.Text = "...";
            this.btnVerzeichnis.UseVisualStyleBackColor = true;
            this.btnVerzeichnis.Click += new System.EventHandler(this.btnVerzeichnis_Click);
            // 
            // lblLogo
            // 
            this.lblLogo.Location = new System.Drawing.Point(12, 183);
            this.lblLogo.Name = "lblLogo";
            this.lblLogo.Size = new System.Drawing.Size(105, 13);
            this.lblLogo.Text = "Hintergrundbild:";
            // 
            // txtLogo
            // 
            this.txtLogo.Location = new System.Drawing.Point(120, 180);
            this.txtLogo.Name = "txtLogo";
            this.txtLogo.Size = new System.Drawing.Size(246, 20);
            // 
            // btnLogo
            // 
            this.btnLogo.Location = new System.Drawing.Point(372, 179);
            this.btnLogo.Name = "btnLogo";
            this.btnLogo.Size = new System.Drawing.Size(28, 22);
            this.btnLogo.Text = "...";
            this.btnLogo.UseVisualStyleBackColor = true;
            this.btnLogo.Click += new System.EventHandler(this.btnLogo_Click);
            // 
            // chkTerminalserver
            // 
            this.chkTerminalserver.AutoSize = true;
            this.chkTerminalserver.Location = new System.Drawing.Point(120, 207);
            this.chkTerminalserver.Name = "chkTerminalserver";
            this.chkTerminalserver.Size = new System.Drawing.Size(130, 17);
            this.chkTerminalserver.Text = "Terminalserver-Modus";
            this.chkTerminalserver.UseVisualStyleBackColor = true;
            // 
            // lblProxyServer
            // 
            this.lblProxyServer.Location = new System.Drawing.Point(8, 25);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new System.Drawing.Size(70, 13);
            this.lblProxyServer.Text = "Server:";
            // 
            // txtProxyServer
            // 
            this.txtProxyServer.Location = new System.Drawing.Point(80, 22);
            this.txtProxyServer.Name = "txtProxyServer";
            this.txtProxyServer.Size = new System.Drawing.Size(150, 20);
            // 
            // lblProxyPort
            // 
            this.lblProxyPort.Location = new System.Drawing.Point(240, 25);
            this.lblProxyPort.Name = "lblProxyPort";
            this.lblProxyPort.Size = new System.Drawing.Size(55, 13);
            this.lblProxyPort.Text = "Port:";
            // 
            // txtProxyPort
            // 
            this.txtProxyPort.Location = new System.Drawing.Point(300, 22);
            this.txtProxyPort.Name = "txtProxyPort";
            this.txtProxyPort.Size = new System.Drawing.Size(76, 20);
            // 
            // lblProxyUser
            // 
            this.lblProxyUser.Location = new System.Drawing.Point(8, 51);
            this.lblProxyUser.Name = "lblProxyUser";
            this.lblProxyUser.Size = new System.Drawing.Size(70, 13);
            this.lblProxyUser.Text = "Benutzer:";
            // 
            // txtProxyUser
            // 
            this.txtProxyUser.Location = new System.Drawing.Point(80, 48);
            this.txtProxyUser.Name = "txtProxyUser";
            this.txtProxyUser.Size = new System.Drawing.Size(150, 20);
            // 
            // lblProxyDomain
            // 
            this.lblProxyDomain.Location = new System.Drawing.Point(240, 51);
            this.lblProxyDomain.Name = "lblProxyDomain";
            this.lblProxyDomain.Size = new System.Drawing.Size(55, 13);
            this.lblProxyDomain.Text = "Domäne:";
            // 
            // txtProxyDomain
            // 
            this.txtProxyDomain.Location = new System.Drawing.Point(300, 48);
            this.txtProxyDomain.Name = "txtProxyDomain";
            this.txtProxyDomain.Size = new System.Drawing.Size(76, 20);
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.Location = new System.Drawing.Point(8, 77);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(70, 13);
            this.lblProxyPassword.Text = "Kennwort:";
            // 
            // txtProxyPassword
            // 
            this.txtProxyPassword.Location = new System.Drawing.Point(80, 74);
            this.txtProxyPassword.Name = "txtProxyPassword";
            this.txtProxyPassword.Size = new System.Drawing.Size(150, 20);
            this.txtProxyPassword.UseSystemPasswordChar = true;
            // 
            // grpProxy
            // 
            this.grpProxy.Controls.Add(this.lblProxyServer);
            this.grpProxy.Controls.Add(this.txtProxyServer);
            this.grpProxy.Controls.Add(this.lblProxyPort);
            this.grpProxy.Controls.Add(this.txtProxyPort);
            this.grpProxy.Controls.Add(this.lblProxyUser);
            this.grpProxy.Controls.Add(this.txtProxyUser);
            this.grpProxy.Controls.Add(this.lblProxyDomain);
            this.grpProxy.Controls.Add(this.txtProxyDomain);
            this.grpProxy.Controls.Add(this.lblProxyPassword);
            this.grpProxy.Controls.Add(this.txtProxyPassword);
            this.grpProxy.Location = new System.Drawing.Point(12, 234);
            this.grpProxy.Name = "grpProxy";
            this.grpProxy.Size = new System.Drawing.Size(388, 106);
            this.grpProxy.Text = "Proxy";
            // 
            // lblInfo
            // 
            this.lblInfo.AutoEllipsis = true;
            this.lblInfo.Location = new System.Drawing.Point(12, 350);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(388, 13);
            // 
            // btnInstallieren
            // 
            this.btnInstallieren.AccessKey = System.Windows.Forms.Keys.F10;
            this.btnInstallieren.Location = new System.Drawing.Point(200, 372);
            this.btnInstallieren.Name = "btnInstallieren";
            this.btnInstallieren.Size = new System.Drawing.Size(95, 40);
            this.btnInstallieren.Text = "Installieren";
            this.btnInstallieren.Click += new System.EventHandler(this.btnInstallieren_Click);
            // 
            // btnBeenden
            // 
            this.btnBeenden.AccessKey = System.Windows.Forms.Keys.Escape;
            this.btnBeenden.Location = new System.Drawing.Point(305, 372);
            this.btnBeenden.Name = "btnBeenden";
            this.btnBeenden.Size = new System.Drawing.Size(95, 40);
            this.btnBeenden.Text = "Beenden";
            this.btnBeenden.Click += new System.EventHandler(this.btnBeenden_Click);
            // 
            // bwKunde
            // 
            this.bwKunde.WorkerReportsProgress = true;
            this.bwKunde.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwKunde_DoWork);
            this.bwKunde.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwKunde_ProgressChanged);
            this.bwKunde.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwKunde_RunWorkerCompleted);
            // 
            // InstallForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(412, 424);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblKunde);
            this.Controls.Add(this.txtKunde);
            this.Controls.Add(this.btnLoginsSuchen);
            this.Controls.Add(this.lblFirmaText);
            this.Controls.Add(this.lblFirma);
            this.Controls.Add(this.lblLogin);
            this.Controls.Add(this.cboLogin);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblVerzeichnis);
            this.Controls.Add(this.txtVerzeichnis);
            this.Controls.Add(this.btnVerzeichnis);
            this.Controls.Add(this.lblLogo);
            this.Controls.Add(this.txtLogo);
            this.Controls.Add(this.btnLogo);
            this.Controls.Add(this.chkTerminalserver);
            this.Controls.Add(this.grpProxy);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.btnInstallieren);
            this.Controls.Add(this.btnBeenden);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "V6-Setup";
            this.grpProxy.ResumeLayout(false);
            this.grpProxy.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblKunde;
        private System.Windows.Forms.TextBox txtKunde;
        private Albenor.Common.Update.Source.CommandButton btnLoginsSuchen;
        private System.Windows.Forms.Label lblFirmaText;
        private System.Windows.Forms.Label lblFirma;
        private System.Windows.Forms.ComboBox cboLogin;
        private System.Windows.Forms.Label lblLogin;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblVerzeichnis;
        private System.Windows.Forms.TextBox txtVerzeichnis;
        private System.Windows.Forms.Button btnVerzeichnis;
        private System.Windows.Forms.Label lblLogo;
        private System.Windows.Forms.TextBox txtLogo;
        private System.Windows.Forms.Button btnLogo;
        private System.Windows.Forms.CheckBox chkTerminalserver;
        private System.Windows.Forms.Label lblProxyServer;
        private System.Windows.Forms.TextBox txtProxyServer;
        private System.Windows.Forms.Label lblProxyPort;
        private System.Windows.Forms.TextBox txtProxyPort;
        private System.Windows.Forms.Label lblProxyUser;
        private System.Windows.Forms.TextBox txtProxyUser;
        private System.Windows.Forms.Label lblProxyDomain;
        private System.Windows.Forms.TextBox txtProxyDomain;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.TextBox txtProxyPassword;
        private System.Windows.Forms.GroupBox grpProxy;
        private System.Windows.Forms.Label lblInfo;
        private Albenor.Common.Update.Source.CommandButton btnInstallieren;
        private Albenor.Common.Update.Source.CommandButton btnBeenden;
        private System.ComponentModel.BackgroundWorker bwKunde;
    }
}
