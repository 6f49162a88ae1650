/*
 * Tests CompressionHelper in several ways. It packs and unpacks byte arrays and streams, and
 * checks that truncated data fails. It runs 7-Zip extraction while the 7-Zip process writes a lot
 * of error output. It checks that zip extraction keeps folders but refuses entries outside the
 * target. The assembly attribute turns off parallel runs for every test in this assembly, so tests
 * that change the environment, the current directory or CommandLine never overlap.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Albenor.Common.Packer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Albenor.Common.Update.Tests
{
    public class PackerTests
    {
        [Fact]
        public void BytesAndStreamsRoundTrip()
        {
            // 10000 repeated 'x' compress well, so the packed form must be shorter, and the
            // trailing "Ende" shows that the end of the data survives.
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 10000) + "Ende");

            byte[] packed = CompressionHelper.PackeBytes(data);
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, CompressionHelper.EntpackeBytes(packed));

            // Abgeschnittene Daten ergeben einen Fehler statt einer Endlosschleife.
            var truncated = Task.Run(() => CompressionHelper.EntpackeBytes(packed.Take(packed.Length / 2).ToArray()));
            // A Wait that times out returns false without throwing, which fails Assert.Throws, so
            // a hang becomes a failure. A real error arrives wrapped in AggregateException, and
            // its inner exception must be ZipException.
            var error = Assert.Throws<AggregateException>(() => truncated.Wait(TimeSpan.FromSeconds(30)));
            Assert.IsType<ZipException>(error.InnerException);

            // The cast relies on GetDecompressedStreamCopy returning a MemoryStream.
            Stream compressed = CompressionHelper.GetCompressedStreamCopy(new MemoryStream(data));
            var decompressed = (MemoryStream)CompressionHelper.GetDecompressedStreamCopy(compressed);
            Assert.Equal(data, decompressed.ToArray());
        }

        [Fact]
        public void Extract7zipReadsLongErrorOutputWithoutHanging()
        {
            using (var dir = new TempDir())
            {
                dir.Write("paket/a.txt", "a");
                File.WriteAllBytes(dir["a.7z"], TestFiles.SevenZip(dir["paket"]));
                // 7-Zip, das vor dem Entpacken mehr Fehlerausgabe schreibt, als eine Pipe fasst.
                string sevenZip = dir.Write("7za.sh", "#!/bin/sh\nhead -c 200000 /dev/zero >&2\nexec /usr/bin/7za \"$@\"\n");
                // The script calls /usr/bin/7za, so this test needs a Unix-like system with chmod
                // and 7za installed.
                Process.Start("chmod", "+x \"" + sevenZip + "\"").WaitForExit();

                var extract = Task.Run(() => CompressionHelper.Extract7zip(sevenZip, dir["a.7z"], dir["ziel"]));
                // After 60 seconds Wait returns false instead of throwing, so a blocked extraction
                // fails here rather than stalling the run.
                Assert.True(extract.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal("a", File.ReadAllText(dir["ziel/a.txt"]));
            }
        }

        [Fact]
        public void ExtractZipFileKeepsFoldersAndRefusesEntriesOutsideTarget()
        {
            using (var dir = new TempDir())
            {
                File.WriteAllBytes(dir["gut.zip"], TestFiles.Zip("sub/a.txt", "a"));
                CompressionHelper.ExtractZipFile(dir["gut.zip"], dir["ziel"]);
                Assert.Equal("a", File.ReadAllText(dir["ziel/sub/a.txt"]));

                // An entry named ../boese.txt would land beside ziel; ExtractZipFile must throw,
                // and the file must not appear.
                File.WriteAllBytes(dir["boese.zip"], TestFiles.Zip("../boese.txt", "x"));
                Assert.Throws<ZipException>(() => CompressionHelper.ExtractZipFile(dir["boese.zip"], dir["ziel"]));
                Assert.False(File.Exists(dir["boese.txt"]));
            }
        }
    }
}
