/*
 * Gives each test its own folder under the temp path, named v6test- plus a GUID as 32 hex digits.
 * The indexer resolves relative paths into that folder. Dispose deletes the folder with everything
 * in it.
 */
using System;
using System.IO;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Temporäres Verzeichnis, das mit Dispose gelöscht wird.
    /// </summary>
    internal sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            this.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "v6test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Path);
        }

        public string Path { get; private set; }

        public string this[string relativePath]
        {
            get { return System.IO.Path.Combine(this.Path, relativePath); }
        }

        /// <summary>
        /// Legt eine Datei mit Text an und liefert ihren Pfad.
        /// </summary>
        public string Write(string relativePath, string text)
        {
            string file = this[relativePath];
            // Creates missing parent folders, so a path like "app/sub/b.txt" needs a single call.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a locked file does not turn a finished test into a
            // failure. Other exceptions, such as UnauthorizedAccessException, still propagate.
            try
            {
                Directory.Delete(this.Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
