using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace CalriVia.UsbClass
{
    /// <summary>
    /// Lists the devices of a device interface class through the Win32 setupapi, with the friendly
    /// name of each one. With GUID_SERIAL_PORT these are the serial ports, whose friendly names end
    /// in "(COMn)", as FastComClass.SetName reads them.
    /// </summary>
    public class UsbClass
    {
        private const uint DIGCF_PRESENT = 0x0002;          //-only devices present in the system now
        private const uint DIGCF_DEVICEINTERFACE = 0x0010;  //-the guid is a device interface class
        private const uint SPDRP_FRIENDLYNAME = 0x000C;

        public enum SeekType
        {
            SEEK_PRESENT_COM,   // ports present now
            SEEK_TOTAL_COM      // ports ever installed
        }

        /// <summary>
        /// What SeekUsb keeps of one device.
        /// </summary>
        public struct UsbDescribe
        {
            public string FriendlyName;
        }

        public Guid GUID_SERIAL_PORT = new Guid("86E0D1E0-8089-11D0-9CE4-08003E301F73");

        public CalriVia.IniFileName.LanguageClass Language = new CalriVia.IniFileName.LanguageClass();

        public BufferT<char> Report = new BufferT<char>();

        private List<UsbDescribe> devices = new List<UsbDescribe>();

        private void LanguageInit()
        {
            Language.Append("found", "Serial ports found:");
            Language.Append("notFound", "No serial port was found.");
        }
        public int LanguageSet(string filename)
        {
            return Language.AlternateLanguageSet("USB_CLASS", filename);
        }
        public int LanguageDefaultFileSet(string filename)
        {
            return Language.DefaultFileSet("USB_CLASS", filename);
        }
        public int LanguageAlternateFileSet(string filename)
        {
            return Language.AlternateFileSet("USB_CLASS", filename);
        }

        public UsbClass()
        {
            LanguageInit();
        }
        /// <summary>
        /// Takes the texts of another instance instead of the built-in ones.
        /// </summary>
        public UsbClass(ref CalriVia.IniFileName.LanguageClass l)
        {
            Language.Read(ref l);
        }

        public void Clear()
        {
            devices.Clear();
            Report.Clear();
        }
        public int GetQuantity()
        {
            return devices.Count;
        }
        public UsbDescribe GetDescribe(int i)
        {
            return devices[i];
        }

        /// <summary>
        /// Appends the devices of the class to the list and returns how many were found.
        /// </summary>
        public int SeekUsb(ref Guid guid, SeekType type)
        {
            int found = 0;
            uint flags = DIGCF_DEVICEINTERFACE;
            if (type == SeekType.SEEK_PRESENT_COM) flags |= DIGCF_PRESENT;

            IntPtr set = SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, flags);
            if (set == IntPtr.Zero || set == (IntPtr)(-1)) return 0;

            SP_DEVINFO_DATA data = new SP_DEVINFO_DATA();
            data.cbSize = (uint)Marshal.SizeOf(data);
            byte[] name = new byte[1024];
            uint regType, size;
            for (uint i = 0; SetupDiEnumDeviceInfo(set, i, ref data); i++)
            {
                if (SetupDiGetDeviceRegistryProperty(set, ref data, SPDRP_FRIENDLYNAME, out regType, name, (uint)name.Length, out size))
                {
                    UsbDescribe d;
                    d.FriendlyName = Encoding.Unicode.GetString(name, 0, (int)size).TrimEnd('\0');
                    devices.Add(d);
                    found++;
                }
            }
            SetupDiDestroyDeviceInfoList(set);
            return found;
        }

        /// <summary>
        /// Appends to Report a line for each device found, or a line saying that none was found.
        /// </summary>
        public void ReportAppend()
        {
            if (devices.Count == 0)
            {
                Report.Append(Language["notFound"]);
                Report.CrLf();
                return;
            }
            Report.Append(Language["found"] + " " + devices.Count.ToString());
            Report.CrLf();
            foreach (UsbDescribe d in devices)
            {
                Report.Append(d.FriendlyName);
                Report.CrLf();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint property, out uint propertyRegDataType, byte[] propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
    }
}
