using System;
using System.IO;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Albenor.Common.Packer
{
    /// <summary>
    /// This is a helper classe for dealing with zip archives.
    /// </summary>
    public sealed class CompressionHelper
    {
        private const int BUFFER_SIZE = 4096;

        /// <summary>
        /// Only static members, so no instances.
        /// </summary>
        private CompressionHelper()
        {
        }


        /// <summary>
        /// Extracts the given archive file to the given destination directory.
        /// </summary>
        /// <param name="zipFileName"></param>
        /// <param name="zielDirectory"></param>
        public static void ExtractZipFile(string zipFileName, string zielDirectory)
        {
          // Default mit 850 vorbelegen, ansonsten exception (hopefully)
          ZipConstants.DefaultCodePage = 850;

            // The base path is absolute and ends in exactly one separator, so "C:\out" becomes
            // "C:\out\" and "C:\outer\x" does not pass the prefix check. An empty target means the
            // current directory.
            string basePath = GetDirectoryPrefix(zielDirectory.Length == 0 ? "." : zielDirectory);

            using (var zipInputStream = new ZipInputStream(File.OpenRead(zipFileName)))
            {
                ZipEntry theEntry;
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {
                    // For a root-level entry the directory part is empty and the combined path is
                    // the target itself.
                    string directoryName = Path.Combine(zielDirectory, Path.GetDirectoryName(theEntry.Name));
                    string fileName = Path.GetFileName(theEntry.Name);

                    // This rejects entries whose folder resolves outside the target, such as
                    // "..\..\x" or an absolute entry name, before any folder is created.
                    if (!GetDirectoryPrefix(directoryName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ZipException(string.Format("Ungültiger Eintragsname '{0}'.", theEntry.Name));
                    }

                    // create directory
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    // Entries that are only folders have an empty file name, so just the folder is
                    // created.
                    if (fileName != null && fileName.Length > 0)
                    {
                        string filePath = Path.Combine(directoryName, fileName);
                        // The file path is checked again with the same rule. The appended
                        // separator does no harm here: "C:\out\a.txt\" still starts with
                        // "C:\out\".
                        if (!GetDirectoryPrefix(filePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ZipException(string.Format("Ungültiger Eintragsname '{0}'.", theEntry.Name));
                        }

                        using (FileStream streamWriter = File.Create(filePath))
                        {
                            var data = new byte[BUFFER_SIZE];
                            int size;
                            // Reads return only the current entry's data and return 0 at its end.
                            while ((size = zipInputStream.Read(data, 0, data.Length)) > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trimming and then appending gives exactly one trailing separator, so "C:\out", "C:\out\"
        /// and "C:\out/" all yield "C:\out\".
        /// </summary>
        private static string GetDirectoryPrefix(string path)
        {
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                   + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Returns a stream with the input streams content compressed.
        /// The returned data is a copy of the input data. It's not a reference.
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public static Stream GetCompressedStreamCopy(Stream inStream)
        {
            Stream outStream = new MemoryStream();
            var outZStream = new DeflaterOutputStream(outStream, new Deflater(Deflater.BEST_COMPRESSION));

            var bufferOut = new byte[BUFFER_SIZE];
            int read = inStream.Read(bufferOut, 0, BUFFER_SIZE);
            while (read > 0)
            {
                outZStream.Write(bufferOut, 0, read);
                read = inStream.Read(bufferOut, 0, BUFFER_SIZE);
            }

            // Finish writes the last deflate block; without it the output is truncated. The
            // deflater stream is left open, and the returned MemoryStream is open and rewound to
            // 0.
            outZStream.Finish();
            outZStream.Flush();

            // Rewind
            outStream.Seek(0, SeekOrigin.Begin);

            return outStream;
        }

        /// <summary>
        /// Returns a stream with the input streams content decompressed.
        /// The returned data is a copy of the decompressed input data. It's not a reference.
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public static Stream GetDecompressedStreamCopy(Stream inStream)
        {
            var outStream = new MemoryStream();
            // The input is read from its current position to the end of the compressed data.
            Stream inZStream = new InflaterInputStream(inStream);

            var bufferOut = new byte[BUFFER_SIZE];
            int read = inZStream.Read(bufferOut, 0, BUFFER_SIZE);
            while (read > 0)
            {
                outStream.Write(bufferOut, 0, read);
                read = inZStream.Read(bufferOut, 0, BUFFER_SIZE);
            }

            outStream.Seek(0, SeekOrigin.Begin);
            return outStream;
        }

        /// <summary>
        /// Packs a given amount of bytes using the Deflater method.
        /// </summary>
        /// <param name="bytes">the uncompressed data</param>
        /// <returns>the compressed data</returns>
        public static byte[] PackeBytes(byte[] bytes)
        {
            var compressor = new Deflater(Deflater.DEFAULT_COMPRESSION);
            compressor.SetInput(bytes);
            compressor.Flush();
            // After Finish, IsFinished becomes true only once all compressed output has been taken
            // out.
            compressor.Finish();

            // Input length is only the starting capacity; the stream grows as needed.
            var bytesCompressed = new MemoryStream(bytes.Length);
            try
            {
                // The parameter is reused as the output buffer; the caller's array is not changed.
                bytes = new byte[BUFFER_SIZE];
                while (!compressor.IsFinished)
                {
                    var len = compressor.Deflate(bytes, 0, bytes.Length);
                    bytesCompressed.Write(bytes, 0, len);
                }
            }
            finally
            {
                // MemoryStream.ToArray still works after Close.
                bytesCompressed.Close();
            }

            //when returning we have to copy the memory stream as the GetBuffer()
            //method will return the original stream buffer which is longer than the
            //compressed data. The result would be the same data but with lots of
            //additional crap on the end!
            return bytesCompressed.ToArray();
        }

        /// <summary>
        /// Unpacks a given amount of bytes using the Inflater method.
        /// </summary>
        /// <param name="bytes">the compressed data</param>
        /// <returns>the decompressed data</returns>
        public static byte[] EntpackeBytes(byte[] bytes)
        {
            var decompressor = new Inflater();
            decompressor.SetInput(bytes, 0, bytes.Length);

            var bytesDecompressed = new MemoryStream(bytes.Length);
            try
            {
                bytes = new byte[BUFFER_SIZE];
                // Incomplete or damaged input leaves the inflater waiting for input or a dictionary that never comes.
                while (!decompressor.IsFinished)
                {
                    var len = decompressor.Inflate(bytes, 0, bytes.Length);
                    if (len == 0 && (decompressor.IsNeedingInput || decompressor.IsNeedingDictionary))
                    {
                        throw new ZipException("Die gepackten Daten sind unvollständig oder beschädigt.");
                    }
                    bytesDecompressed.Write(bytes, 0, len);
                }
            }
            finally
            {
                bytesDecompressed.Close();
            }
            return bytesDecompressed.ToArray();
        }

        public static void Extract7zip(string sevenZipExe, string sevenZipArchive, string outputDir)
        {
            // "x" keeps folder paths, -aoa overwrites existing files and -y answers every prompt,
            // so the run needs no user input. Paths are quoted to allow spaces.
            string extractorArgs = string.Format(@"x ""{0}"" -o""{1}"" -aoa -r -y", sevenZipArchive, outputDir);
            int exitCode = Update.Source.ProcessHelper.StartAndWait(sevenZipExe, extractorArgs);
            // Any nonzero exit code counts as failure, warnings included.
            if (exitCode != 0)
            {
                throw new Exception(string.Format("Entpacken gescheitert (ExitCode = {0}).", exitCode));
            }
        }
    }


    /// <summary>
    /// Represents an exception in the zip library.
    /// </summary>
    [Serializable]
    public class ZipException : ApplicationException
    {
        /// <summary>
        /// Initialise a new instance of ZipException.
        /// </summary>
        public ZipException() : base()
        {
        }

        /// <summary>
        /// Initialise a new instance of ZipException.
        /// </summary>
        public ZipException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Initialise a new instance of ZipException.
        /// </summary>
        public ZipException(string message, Exception innerException) : base(message, innerException)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ZipException"/>  class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/>  that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/>  that contains contextual information about the source or destination.</param>
        public ZipException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
