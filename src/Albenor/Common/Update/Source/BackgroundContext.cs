namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Meldet den Fortschritt einer Arbeit, die im Hintergrund läuft.
    /// </summary>
    internal abstract class BackgroundContext
    {
        /// <summary>
        /// Meldet den Fortschritt in Prozent (negative Werte: ohne Prozentangabe) und einen Text.
        /// </summary>
        public abstract void ReportProgress(int percentProgress, object userState);
    }
}
