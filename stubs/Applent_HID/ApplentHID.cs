// Stand-in: a small replacement for Applent's USB-HID library (Applent_HID.ApplentHID), which is not
// in the repository and can't be had. Written from its one caller, ctlAT826, with only the members
// that it calls. Instead of USB devices it finds the stand-in meters of StandInAT826.cs.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Applent_HID
{
    public class ApplentHID
    {
        /// <summary>
        /// Windows message numbers; the caller reads them through its instance.
        /// </summary>
        public int WM_DEVICECHANGE = 0x0219;
        public int DBT_DEVICEARRIVAL = 0x8000;
        public int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DbccNameOffset = 28;

        private StandInAT826 device;

        /// <summary>
        /// Hexadecimal text, with or without "0x".
        /// </summary>
        public string VID { get; set; }
        public string PID { get; set; }

        /// <summary>
        /// The window that receives device notifications; it is kept, nothing more.
        /// </summary>
        public IntPtr Handle { get; set; }

        /// <summary>
        /// Searches the plugged devices for VID and PID and opens the one found.
        /// </summary>
        public bool FindTheHid()
        {
            ushort vid, pid;
            device = null;
            if (TryParseHex(VID, out vid) && TryParseHex(PID, out pid))
                device = StandInAT826.Find(vid, pid);
            return device != null;
        }

        public void CloseApplentHID()
        {
            device = null;
        }

        public void SendCMD(string command)
        {
            Opened().Receive(command);
        }

        public string GetData(string query)
        {
            return Opened().Receive(query);
        }

        /// <summary>
        /// True when lParam points at a DEV_BROADCAST_DEVICEINTERFACE whose dbcc_name holds
        /// VID_xxxx&amp;PID_xxxx of this VID and PID.
        /// </summary>
        public bool DeviceNameMatch(IntPtr lParam)
        {
            ushort vid, pid;
            if (lParam == IntPtr.Zero || Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
                return false;
            if (!TryParseHex(VID, out vid) || !TryParseHex(PID, out pid))
                return false;
            string name = Marshal.PtrToStringUni(IntPtr.Add(lParam, DbccNameOffset));
            string wanted = string.Format("VID_{0:X4}&PID_{1:X4}", vid, pid);
            return name.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal static bool TryParseHex(string text, out ushort value)
        {
            value = 0;
            if (text == null)
                return false;
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(2);
            return ushort.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        private StandInAT826 Opened()
        {
            if (device == null)
                throw new InvalidOperationException("No Applent HID device is open.");
            return device;
        }
    }
}
