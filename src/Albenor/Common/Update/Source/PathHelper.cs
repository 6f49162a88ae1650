/*
 * Path helpers: resolve relative names against the application directory, take the last folder
 * name of a path, and find or delete files whose names contain characters above U+00FF. Deleting
 * traces and swallows errors, both per file and for the whole directory.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Albenor.Common.Update.Source
{
    internal static class PathHelper
    {
        public static string GetFullPath(string fileName)
        {
            // Rooted names are returned unchanged; relative ones are combined with
            // CommandLine.Instance.ApplicationDir.
            return Path.IsPathRooted(fileName) ? fileName : Path.Combine(CommandLine.Instance.ApplicationDir, fileName);
        }

        /// <summary>
        /// For example, C:\V6\abc and C:\V6\abc\ both yield "abc".
        /// </summary>
        public static string GetFolderName(string directoryName)
        {
            string name = Path.GetFileName(directoryName);
            if (string.IsNullOrEmpty(name)) // Wenn ein Directory mit \ endet ist GetFileName leer, dann muss man GetDirectoryName und dann GetFileName nutzen um den Namen zu erhalten.
            {
                name = Path.GetFileName(Path.GetDirectoryName(directoryName));
            }
            return name;
        }

        /// <summary>
        /// Prüft ob name Unicode-Zeichen über dem Bereich 0000-00FF enthält.
        /// </summary>
        public static bool IsDubiousFileName(string name)
        {
            // Null or empty gives false. "Größe.txt" gives false because its highest character, ß,
            // is 0xDF; any character above 0xFF, such as a Cyrillic letter, gives true.
            if (!string.IsNullOrEmpty(name))
            {
                string n = name;
                for (int i = 0; i < n.Length; i++)
                {
                    if (n[i] > 0xFF)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Löscht im angegebenen Directory Files, welche Sonderzeichen außerhalb von
        /// 0000..00FF im Filenamen haben.
        /// </summary>
        public static void DeleteDubiousFiles(string directoryName)
        {
            try
            {
                var di = new DirectoryInfo(directoryName);
                if (di != null)
                {
                    FileInfo[] fis = di.GetFiles();
                    if (fis != null && fis.Length > 0)
                    {
                        foreach (FileInfo fi in fis)
                        {
                            // The per-file try means one file that cannot be deleted does not stop
                            // the loop.
                            try
                            {
                                if (IsDubiousFileName(fi.Name))
                                {
                                    File.Delete(fi.FullName);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("DeleteDubiousFiles: " + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers a missing directory or a failing GetFiles, so nothing
                // propagates to the caller.
                Trace.WriteLine("DeleteDubiousFiles: " + ex.Message);
            }
        }
    }
}
