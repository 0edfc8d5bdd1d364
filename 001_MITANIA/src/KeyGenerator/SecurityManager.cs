using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace KeyGenerator
{
    /// <summary>
    /// This machine's serial: the volume serial number of the system drive (on Windows), else the
    /// first eight hex digits of /etc/machine-id, cut to the eight digits that the System Key carries.
    /// </summary>
    public class SecurityManager
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

        public long GetSerial()
        {
            uint serial, maxLength, flags;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                serial = System.Convert.ToUInt32(File.ReadAllText("/etc/machine-id").Substring(0, 8), 16);
            else
                GetVolumeInformation(Path.GetPathRoot(Environment.SystemDirectory), null, 0, out serial, out maxLength, out flags, null, 0);
            while (serial > 99999999)
                serial = serial / 10;
            return serial;
        }
    }
}
