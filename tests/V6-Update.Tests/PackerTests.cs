using System.IO;
using System.Text;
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
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 10000) + "Ende");

            byte[] packed = CompressionHelper.PackeBytes(data);
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, CompressionHelper.EntpackeBytes(packed));

            Stream compressed = CompressionHelper.GetCompressedStreamCopy(new MemoryStream(data));
            var decompressed = (MemoryStream)CompressionHelper.GetDecompressedStreamCopy(compressed);
            Assert.Equal(data, decompressed.ToArray());
        }

        [Fact]
        public void ExtractZipFileKeepsFoldersAndRefusesEntriesOutsideTarget()
        {
            using (var dir = new TempDir())
            {
                File.WriteAllBytes(dir["gut.zip"], TestFiles.Zip("sub/a.txt", "a"));
                CompressionHelper.ExtractZipFile(dir["gut.zip"], dir["ziel"]);
                Assert.Equal("a", File.ReadAllText(dir["ziel/sub/a.txt"]));

                File.WriteAllBytes(dir["boese.zip"], TestFiles.Zip("../boese.txt", "x"));
                Assert.Throws<ZipException>(() => CompressionHelper.ExtractZipFile(dir["boese.zip"], dir["ziel"]));
                Assert.False(File.Exists(dir["boese.txt"]));
            }
        }
    }
}
