/*
 * Adapts the abstract progress reporter to a BackgroundWorker by passing each ReportProgress call
 * unchanged to the wrapped worker.
 */
using System.ComponentModel;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Gibt den Fortschritt an einen BackgroundWorker weiter.
    /// </summary>
    internal class DefaultBackgroundContext : BackgroundContext
    {
        private readonly BackgroundWorker worker;

        public DefaultBackgroundContext(BackgroundWorker worker)
        {
            this.worker = worker;
        }

        public override void ReportProgress(int percentProgress, object userState)
        {
            // The worker must have WorkerReportsProgress set, otherwise BackgroundWorker throws
            // InvalidOperationException.
            this.worker.ReportProgress(percentProgress, userState);
        }
    }
}
