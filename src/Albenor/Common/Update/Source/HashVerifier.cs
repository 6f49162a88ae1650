/*
 * Checks the files in a target directory against MD5 hashes listed in a checksum XML kept in that
 * directory. Verify reads each /Update/Datei entry, skips entries whose name is empty or rejected,
 * and hashes the named file as lowercase hex. The first missing file or mismatch is traced and
 * thrown as an ApplicationException. Without the checksum file nothing is checked.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    internal static class HashVerifier
    {
        public static void Verify(string targetDir)
        {
            string checksumPath = Path.Combine(targetDir, "Prüfsumme.xml");
            // When the checksum file is absent the method returns without checking any file and
            // without raising an error.
            if (File.Exists(checksumPath))
            {
                Trace.WriteLine("Die Hashwerte werden geprüft ...");
                XmlDocument doc = new XmlDocument();
                doc.Load(checksumPath);
                foreach (XmlNode fileNode in doc.SelectNodes("/Update/Datei"))
                {
                    string fileName = XmlHelper.GetAttributeValue(fileNode, "Name");
                    if (!SkipFile(fileName))
                    {
                        string expectedHash = XmlHelper.GetAttributeValue(fileNode, "Hash");
                        // Entries without a hash value are not checked at all, even when the named
                        // file is missing.
                        if (!string.IsNullOrEmpty(expectedHash))
                        {
                            string filePath = Path.Combine(targetDir, fileName);
                            try
                            {
                                if (!File.Exists(filePath))
                                    throw new ApplicationException(string.Format("{0} ist nicht vorhanden", fileName));
                                string actualHash = GetMD5HashFromFile(filePath);
                                // The comparison ignores case, so an uppercase hex hash in the XML
                                // still matches the lowercase string built by GetMD5HashFromFile.
                                if (string.Compare(expectedHash, actualHash, true) != 0)
                                    throw new ApplicationException(string.Format("{0} hat eine ungültige Prüfsumme.", fileName));
                                Trace.WriteLine(string.Format("OK: {0}", fileName));
                            }
                            catch
                            {
                                // The failing name is traced and the exception rethrown, so the
                                // first bad file ends the whole check and later entries are not
                                // examined.
                                Trace.WriteLine(string.Format("FEHLER: {0}", fileName));
                                throw;
                            }
                        }
                    }
                }
            }
        }

        static bool SkipFile(string fileName)
        {
            // An empty name or one rejected by PathHelper.IsDubiousFileName excludes the entry, so
            // it is never combined with targetDir.
            return string.IsNullOrEmpty(fileName) || PathHelper.IsDubiousFileName(fileName);
        }

        static string GetMD5HashFromFile(string fileName)
        {
            byte[] retVal;
            using (FileStream file = File.OpenRead(fileName))
            {
                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    retVal = md5.ComputeHash(file);
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in retVal)
            {
                // Format "x2" gives two lowercase hex digits per byte, so byte 0x0A becomes "0a"
                // and the 16-byte digest becomes a 32-character string.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
