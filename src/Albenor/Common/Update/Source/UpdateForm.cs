/*
 * Shows the progress window for an update. When first shown, it sets its title from the update
 * mode and starts the background worker, which runs Updater.Update off the UI thread. Progress
 * reports move the bar and the text. On completion, an error goes to Program.ProcessException and
 * sets Cancel; otherwise the bar is filled and OK is set. The form closes either way, which ends
 * Application.Run in Main. CommandLine must already be initialized, as CreateUpdateForm does.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace Albenor.Common.Update.Source
{
    public partial class UpdateForm : Form
    {
        public UpdateForm()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Brings the window to the front each time it is activated; in the designer this is
        /// skipped.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (base.DesignMode == false)
            {
                this.BringToFront();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (base.DesignMode == false)
            {
                this.BringToFront();

		        Version version = Program.GetVersion();
		        string versionText = string.Format("Version {0}.{1}", version.Major, version.Minor);
		        lblVersion.Text = versionText;
		
		        // A mode not listed keeps the designer title. Starting the work in OnShown means
		        // the window is already visible, and OnShown fires only once per form.
		        switch (CommandLine.Instance.UpdateModus)
		        {
			        case UpdateModus.Client:
			        case UpdateModus.Server:
				        this.Text = "V6-Update wird durchgeführt ...";
			        break;
			        case UpdateModus.ListLabel:
				        this.Text = "LL-Update wird durchgeführt ...";
			        break;
			        case UpdateModus.Elster:
				        this.Text = "Elster-Update wird durchgeführt ...";
			        break;
			        case UpdateModus.CwService:
				        this.Text = "cwService wird installiert ...";
			        break;
			        case UpdateModus.VsRedistributables:
				        this.Text = "Die 'Visual-Studio Redistributables 2017' werden heruntergeladen ..";
			        break;
		        }
		
                // Debugger kriegt Main-Thread nicht (auch nicht mit ApartmentState)
		        bwUpdate.RunWorkerAsync();
	        }
        }

        private void bwUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. An exception from Update reaches RunWorkerCompleted as
            // e.Error, and then no result text is set.
            DefaultBackgroundContext bw = new DefaultBackgroundContext((BackgroundWorker)sender);
            Updater updater = new Updater();
            updater.Update(bw);
            e.Result = "Update erfolgreich.";
        }

        private void bwUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // -10 resets the bar, clears the text and ignores any message that comes with it.
            if (e.ProgressPercentage == -10)
            {
                progressBar.Value = 0;
                lblInfo.ResetText();
                return;
            }
            
            int progress = e.ProgressPercentage;
            // Values of zero or below leave the bar unchanged. Values above the default maximum of
            // 100 make the ProgressBar throw.
            if (progress > 0)
            {
                progressBar.Value = progress;
            }

            // State that is not a string is ignored, so the previous text stays.
            string message = e.UserState as string;
            if (message != null)
            {
                lblInfo.Text = message;
            }
        }

        private void bwUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Program.ProcessException(e.Error);

                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                progressBar.Value = 100;
                string message = e.Result as string;
                if (message != null)
                {
                    lblInfo.Text = message;
                    Trace.WriteLine(message);
                }
                this.DialogResult = DialogResult.OK;
            }
            // Closing the form ends Application.Run, so Main continues with its cleanup.
            this.Close();
        }
    }
}
