using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MelriZa
{
    /// <summary>
    /// Turns WM_DEVICECHANGE arrivals and removals of HID device interfaces into RaiseDeviceEvent
    /// for the devices added with AddDevice. Start registers the window for the notifications and
    /// Stop ends them; the window passes every message to Process.
    /// </summary>
    public class DeviceListener
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        /// <summary>
        /// dbcc_name follows the 12-byte header and the 16-byte class GUID.
        /// </summary>
        private const int DBCC_NAME_OFFSET = 28;
        private static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, int Flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr Handle);

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        private List<VidPid> devices = new List<VidPid>();

        private IntPtr notification = IntPtr.Zero;

        public void AddDevice(VidPid device)
        {
            devices.Add(device);
        }

        public void Start(IntPtr hwnd)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = GUID_DEVINTERFACE_HID;
            notification = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
            if (notification == IntPtr.Zero)
            {
                Common._logger.Error("RegisterDeviceNotification failed: " + Marshal.GetLastWin32Error().ToString());
            }
        }

        /// <summary>
        /// Ends the notifications that Start registered.
        /// </summary>
        public void Stop()
        {
            if (notification != IntPtr.Zero)
            {
                UnregisterDeviceNotification(notification);
                notification = IntPtr.Zero;
            }
        }

        public void Process(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero)
            {
                return;
            }
            int eventType = m.WParam.ToInt32();
            if ((eventType != DBT_DEVICEARRIVAL && eventType != DBT_DEVICEREMOVECOMPLETE) || Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }

            // e.g. \\?\HID#VID_1532&PID_0A64#...
            string name = Marshal.PtrToStringUni(IntPtr.Add(m.LParam, DBCC_NAME_OFFSET));
            Match vid = Regex.Match(name, "VID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            Match pid = Regex.Match(name, "PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            if (!vid.Success || !pid.Success)
            {
                return;
            }

            foreach (VidPid device in devices)
            {
                if (string.Equals(device.GetVID(), vid.Groups[1].Value, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(device.GetPID(), pid.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                {
                    RaiseDeviceEvent?.Invoke(this, new DeviceListenerEvent(device, eventType == DBT_DEVICEARRIVAL));
                }
            }
        }
    }
}
