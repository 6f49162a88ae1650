/*
 * Static helpers that report environment details as strings: the common desktop path, the computer
 * name, a readable OS name and the OS bitness. The desktop lookup picks a native API by the major
 * OS version. On any exception it falls back to the current user's desktop directory. The computer
 * name prefers a configured value over the machine name. OS name and platform return text only;
 * unknown versions or architectures yield generic strings.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Liefert verschiedene Environment-Informationen.
    /// </summary>
    internal class EnvironmentInfo
    {
        /// <summary>
        /// Sequential layout keeps the fields in the order of the native structure that
        /// GetNativeSystemInfo fills. The unnamed reserved field keeps the later fields at their
        /// offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_INFO
        {
            public ushort processorArchitecture;
            ushort reserved;
            public uint pageSize;
            public IntPtr minimumApplicationAddress;
            public IntPtr maximumApplicationAddress;
            public IntPtr activeProcessorMask;
            public uint numberOfProcessors;
            public uint processorType;
            public uint allocationGranularity;
            public ushort processorLevel;
            public ushort processorRevision;
        }
        
        /// <summary>
        /// Buffer capacity for SHGetFolderPath, which writes into a buffer supplied by the caller.
        /// </summary>
        private const int MAX_PATH = 260;

        /// <summary>
        /// GetPlatform maps the INTEL and AMD64 values. Any other architecture value yields the
        /// unknown text.
        /// </summary>
        private const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        private const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        private const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        private const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;

        /// <summary>
        /// The HRESULT comes back as uint, and the caller casts it to int for ThrowExceptionForHR.
        /// The path is a COM-allocated string that the caller must free.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint SHGetKnownFolderPath(
            ref Guid rfid,
            uint dwFlags,
            IntPtr hToken,
            out IntPtr path);

        /// <summary>
        /// The older folder API fills the caller's StringBuilder instead of returning an allocated
        /// string.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(
            IntPtr hwndOwner,
            int nFolder,
            IntPtr hToken,
            int dwFlags,
            [Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszPath);

        /// <summary>
        /// GetNativeSystemInfo reports the architecture of the OS itself, so a 32-bit process on
        /// 64-bit Windows still sees AMD64.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        /// <summary>
        /// Liefert den Pfad des Desktops für alle Benutzer.
        /// </summary>
        public static string GetAllUsersDesktopFolder()
        {
            try
            {
                // Major versions below 6 use the CSIDL API; 6 and above use the known-folder API.
                // Any exception from either, such as a failing HRESULT, returns the current user's
                // desktop directory instead.
                if (Environment.OSVersion.Version.Major < 6) // Windows XP or Lower
                {
                    return GetAllUsersDesktopFolderPath();
                }
                else // Windows Vista or higher
                {
                    return GetSharedDesktop();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
        }
        private static string GetAllUsersDesktopFolderPath()
        {
            // Capacity is MAX_PATH (260) characters, the buffer length SHGetFolderPath writes
            // into.
            var result = new StringBuilder(MAX_PATH);
            const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;

            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, result);

            return result.ToString();
        }
        private static string GetSharedDesktop()
        {
            IntPtr result;
            var guidSharedDesktop = new Guid(0xC4AA340D, 0xF20F, 0x4863, 0xAF, 0xEF, 0xF8, 0x7E, 0xF2, 0xE6, 0xBA, 0x25);

            // Die Funktion legt den Text selbst an; er muss auch bei einem Fehler freigegeben werden.
            uint hresult = SHGetKnownFolderPath(ref guidSharedDesktop, 0, IntPtr.Zero, out result);
            try
            {
                // A failing HRESULT throws here. The finally still frees the pointer, and
                // GetAllUsersDesktopFolder catches the exception.
                Marshal.ThrowExceptionForHR((int)hresult);
                return Marshal.PtrToStringUni(result);
            }
            finally
            {
                Marshal.FreeCoTaskMem(result);
            }
        }
       
        /// <summary>
        /// Liefert den Rechnernamen.
        /// </summary>
        public static string ComputerName
        {
            // The configured "ComputerName" value wins. An exception while reading the config, or
            // a null or empty value, falls back to Environment.MachineName.
            get
            {
                string compName;
                try
                {
                    compName = V6ConfigReader.Instance.GetValue("ComputerName");
                }
                catch (Exception)
                {
                    compName = null;
                }
                if (string.IsNullOrEmpty(compName))
                {
                    compName = Environment.MachineName;
                }
                return compName;
            }
        }

        /// <summary>
        /// Liefert Informationen über das laufende Betriebssystem.
        /// </summary>
        public static string GetOSInfo()
        {
            var os = new StringBuilder();
            os.Append("Microsoft Windows ");

            OperatingSystem winInfo = Environment.OSVersion;
            // Known major/minor pairs map to names, for example 5.1 gives "Microsoft Windows XP"
            // and 6.1 gives "Microsoft Windows 7". Any pair not listed, including 6.2 and later,
            // returns OperatingSystem.ToString() without the prefix or the service pack.
            switch (winInfo.Version.Major)
            {
                case 4: // Win95, 98, NT
                    switch (winInfo.Version.Minor)
                    {
                        case 0:
                            // Version 4.0 is shared by NT 4.0 and 95, and Platform tells them
                            // apart.
                            os.Append(winInfo.Platform == PlatformID.Win32NT ? "NT 4.0" : "95");
                            break;
                        case 10:
                            os.Append("98");
                            break;
                        case 90:
                            os.Append("Me");
                            break;
                        default:
                            return winInfo.ToString();
                    }
                    break;
                case 5: // Windows 2000/XP
                    switch (winInfo.Version.Minor)
                    {
                        case 0:
                            os.Append("2000");
                            break;
                        case 1:
                            os.Append("XP");
                            break;
                        case 2:
                            os.Append("Server 2003");
                            break;
                        default:
                            return winInfo.ToString();
                    }
                    break;
                case 6: // Windows Vista/7
                    switch (winInfo.Version.Minor)
                    {
                        case 0:
                            os.Append("Vista");
                            break;
                        case 1:
                            os.Append("7");
                            break;
                        default:
                            return winInfo.ToString();
                    }
                    break;
                default:
                    return winInfo.ToString();
            }

            // For example, "Microsoft Windows XP (Service Pack 3)". An empty service pack string
            // adds nothing.
            string servicePack = winInfo.ServicePack;
            if (!string.IsNullOrEmpty(servicePack))
            {
                os.Append(' ');
                os.Append('(');
                os.Append(servicePack);
                os.Append(')');
            }

            return os.ToString();
        }

        /// <summary>
        /// Liefert Architektur des Betriebssystems: 32 Bit oder 64 Bit.
        /// </summary>
        public static string GetPlatform()
        {
            const string errBitOS = "(unbekannt)";

            // The struct starts zeroed and is filled by the native call before its architecture
            // field is read.
            var sysInfo = new SYSTEM_INFO();
            GetNativeSystemInfo(ref sysInfo);
            switch (sysInfo.processorArchitecture)
            {
                case PROCESSOR_ARCHITECTURE_INTEL:
                    return "32 Bit-Betriebssystem";
                case PROCESSOR_ARCHITECTURE_AMD64:
                    return "64 Bit-Betriebssystem";
            }

            return errBitOS;
        }
    }
}
