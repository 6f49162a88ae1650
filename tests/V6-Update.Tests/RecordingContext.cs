/*
 * A BackgroundContext for tests that stores each progress message in arrival order instead of
 * showing it.
 */
using System.Collections.Generic;
using Albenor.Common.Update.Source;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Sammelt die Fortschrittsmeldungen.
    /// </summary>
    internal class RecordingContext : BackgroundContext
    {
        public readonly List<string> Messages = new List<string>();

        public override void ReportProgress(int percentProgress, object userState)
        {
            lock (this.Messages)
            {
                // A userState that is not a string is stored as null.
                this.Messages.Add(userState as string);
            }
        }
    }
}
