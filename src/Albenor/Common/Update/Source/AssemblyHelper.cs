using System;
using System.IO;
using System.Reflection;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Hilfsfunktionen für Assemblies.
    /// </summary>
    internal static class AssemblyHelper
    {
        /// <summary>
        /// Liefert den Build-Zeitpunkt, d. h. die letzte Änderung der Assembly-Datei.
        /// </summary>
        public static DateTime GetBuildDateTime(Assembly assembly)
        {
            return File.GetLastWriteTime(assembly.Location);
        }
    }
}
