/*
 * Reads the machine's installed physical memory, from the Windows API where available and
 * otherwise from the Linux proc file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace OblaRa.XYScanner.Model
{
    internal static class Utils
    {
        /// <summary>
        /// Binds the Win32 function under a private name so the public wrapper can keep the
        /// original name.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPhysicallyInstalledSystemMemory")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetInstalledMemory(out long totalMemoryInKilobytes);

        /// <summary>
        /// Installed memory in kilobytes: from Windows, elsewhere the MemTotal line of
        /// /proc/meminfo. False (and 0) when neither answers.
        /// </summary>
        public static bool GetPhysicallyInstalledSystemMemory(out long totalMemoryInKilobytes)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return GetInstalledMemory(out totalMemoryInKilobytes);

            // Set before any early return, so every non-Windows failure leaves 0.
            totalMemoryInKilobytes = 0;
            if (!File.Exists("/proc/meminfo"))
                return false;
            // Substring(9) skips "MemTotal:"; after trimming, the first space-separated token is
            // the kilobyte count, e.g. 16318100.
            foreach (string line in File.ReadLines("/proc/meminfo"))
            {
                // e.g. "MemTotal:       16318100 kB"
                if (line.StartsWith("MemTotal:"))
                    return long.TryParse(line.Substring(9).Trim().Split(' ')[0], out totalMemoryInKilobytes);
            }
            return false;
        }
    }
}
