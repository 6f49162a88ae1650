/*
 * Tests BackupManager on a throwaway folder. One test runs a full backup and restore cycle of an
 * application folder. The other runs ClearDirectory on an existing folder and on a missing one.
 */
using System.IO;
using Albenor.Common.Update.Source;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    public class BackupManagerTests
    {
        [Fact]
        public void BackupLeavesOutUpdateDirAndRestoreBringsFilesBack()
        {
            using (var dir = new TempDir())
            {
                dir.Write("app/a.txt", "alt");
                dir.Write("app/sub/b.txt", "alt");
                dir.Write("app/UpdateDir/update.zip", "zip");
                // Server.exe is never written; only its path and the Server mode are given, and
                // with these BackupRequired must be true.
                CommandLine.Initialize(new[] { "-application", dir["app/Server.exe"], "-mode", "Server" });
                Assert.True(BackupManager.BackupRequired);

                var backupManager = new BackupManager();
                // BackupAsync runs in the background, and Join waits for it, so Succeeded and
                // Error are read only after it has finished.
                backupManager.BackupAsync(new RecordingContext());
                backupManager.Join();
                Assert.True(backupManager.Succeeded);
                Assert.Null(backupManager.Error);
                // The backup lies under UpdateDir/Backup; this checks that UpdateDir itself was
                // left out of it.
                Assert.False(Directory.Exists(dir["app/UpdateDir/Backup/UpdateDir"]));

                // After the backup one file is changed and one deleted. A fresh BackupManager must
                // bring both back, so Restore depends only on the backup on disk.
                dir.Write("app/a.txt", "neu");
                File.Delete(dir["app/sub/b.txt"]);
                new BackupManager().Restore(new RecordingContext());

                Assert.Equal("alt", File.ReadAllText(dir["app/a.txt"]));
                Assert.Equal("alt", File.ReadAllText(dir["app/sub/b.txt"]));
            }
        }

        [Fact]
        public void ClearDirectoryEmptiesButKeepsFolder()
        {
            using (var dir = new TempDir())
            {
                dir.Write("ziel/a.txt", "a");
                dir.Write("ziel/sub/b.txt", "b");

                BackupManager.ClearDirectory(dir["ziel"]);
                // A missing folder is no error and is not created.
                BackupManager.ClearDirectory(dir["fehlt"]);

                Assert.Empty(Directory.GetFileSystemEntries(dir["ziel"]));
                Assert.False(Directory.Exists(dir["fehlt"]));
            }
        }
    }
}
