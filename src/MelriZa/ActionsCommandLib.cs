/*
 * Declares managed entry points into several native device libraries and into the Windows
 * file-mapping API; the class holds no state, so each call goes straight to its DLL, which is
 * loaded on first use. Device calls either take an opaque IntPtr handle from an open call or find
 * the device by vendor and product ID. Buffers cross as byte arrays with a separate length.
 */
using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    public static class ActionsCommandLib
    {
        /// <summary>
        /// C# picks between this OpenDevice and the two-argument one from ChargingCaseUpdateLib by
        /// argument count, so passing a state routes the call here.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "Open", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid, Int32 state);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "Close", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CloseDevice(IntPtr handle);

        /// <summary>
        /// The length is a byte, so buffers are capped at 255 bytes; (byte)buffer.Length on a
        /// 256-byte array wraps to 0. The same cap holds for every byte len parameter in this
        /// class.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetFWVersionEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetVersionEx(IntPtr handle, byte[] version, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetDongleFWVersionEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDongleVersionEx(IntPtr handle, byte[] version, byte len);

        /// <summary>
        /// This, GetUpdateResult and ReBoot locate the device by vendor and product ID on each
        /// call, so they need no open handle.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "EnterUpdateMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool EnterUpdateMode(ushort vid, ushort pid, int nIndex);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "SendUpdateData", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendUpdateData(IntPtr handle, byte[] data, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetUpdateResult", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetUpdateResult(ushort vid, ushort pid);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "ReBoot", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReBoot(ushort vid, ushort pid, Int32 nIndex);

        /// <summary>
        /// Each call carries one chunk of at most 255 bytes, alongside an index and a
        /// remaining-packet count passed as 32-bit ints.
        /// </summary>
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "DownloadFirmware", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DownloadFirmware(IntPtr handle, Int32 nIndex, Int32 remain_pkt, byte[] data, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "delay", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Delay(float ms);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "ReadNotifyMsg", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadNotifyMsg(IntPtr handle, byte[] data, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetDSPFWVersionEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDSPFWVersionEx(IntPtr handle, byte[] version, byte len);

        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetWirelessConnectionStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetWirelessConnectionStatus(IntPtr handle, ref bool bConnect);
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "SetDevicePairingMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetDevicePairingMode(IntPtr handle, byte pairing_status, byte device);
        [DllImport("ActionsSolutionCommandLib.dll", EntryPoint = "GetDeviceChargingStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDeviceChargingStatus(IntPtr handle, ref byte charging_status);

        /// <summary>
        /// Shares its managed name with the three-argument OpenDevice but binds to another library;
        /// nothing in the IntPtr type ties the handle to the library that made it.
        /// </summary>
        [DllImport("ChargingCaseUpdateLib.dll", EntryPoint = "OpenDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid);

        /// <summary>
        /// The path string is marshaled as ANSI, the default when no CharSet is given, as are the
        /// paths for ActHID_DownFW and ActHID_UpdateFirmwareHybrid.
        /// </summary>
        [DllImport("ChargingCaseUpdateLib.dll", EntryPoint = "StartUpgrade", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 StartUpgrade(UInt16 vid, UInt16 pid, string filePath);

        /// <summary>
        /// Native code receives a function pointer for the delegate; if it keeps that pointer, the
        /// caller must hold a reference to the delegate until the last report.
        /// </summary>
        [DllImport("ChargingCaseUpdateLib.dll", EntryPoint = "SetUpgradeProgressCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetUpgradeProgressCallback(SDK_ProgressCallback callback);

        [DllImport("CommandsLib.dll", EntryPoint = "openDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenCCDevice(UInt16 vid, UInt16 pid);

        [DllImport("CommandsLib.dll", EntryPoint = "openDeviceEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenCCDeviceEx(UInt16 vid, UInt16 pid, byte reportId);

        [DllImport("CommandsLib.dll", EntryPoint = "closeDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseCCDevice(IntPtr handle);

        [DllImport("CommandsLib.dll", EntryPoint = "getChargingCaseFirmwareVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getChargingCaseFirmwareVersion(IntPtr handle, byte[] version, byte length);

        [DllImport("CommandsLib.dll", EntryPoint = "switchChargingCaseToDongleMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool switchChargingCaseToDongleMode(IntPtr handle);

        [DllImport("CommandsLib.dll", EntryPoint = "switchDongleToChargingCaseMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool switchDongleToChargingCaseMode(IntPtr handle);

        /// <summary>
        /// Only pointers to the two arrays reach native code; their lengths are not passed along.
        /// </summary>
        [DllImport("ActHID.dll", EntryPoint = "ActHID_IniDev", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_IniDev(UInt16 vid, UInt16 pid, byte[] report_ids, byte[] report_nums);

        [DllImport("ActHID.dll", EntryPoint = "ActHID_ReleaseDev", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_ReleaseDev();

        [DllImport("ActHID.dll", EntryPoint = "ActHID_DownFW", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_DownFW(string path, int dev_index);

        [DllImport("ActHID.dll", EntryPoint = "ActHID_UpdateFirmwareHybrid", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_UpdateFirmwareHybrid(string path, int dev_index, UInt32 file_map, IntPtr param);

        [DllImport("ActHID.dll", EntryPoint = "ActHID_Write", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_Write(byte[] buffer, int length);

        /// <summary>
        /// The length travels apart from the array, so it has to match the buffer's real size.
        /// </summary>
        [DllImport("ActHID.dll", EntryPoint = "ActHID_Read", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ActHID_Read(byte report_id, byte[] buffer, int length, int timeout, int cycle_times);

        // Kernel32:
        [Flags]
        public enum FileMapProtection : uint
        {
            /// <summary>
            /// These are the Win32 page protection values; as flags they combine with the Section
            /// values, so PageReadWrite | SectionCommit gives 0x08000004.
            /// </summary>
            PageReadonly = 0x02,
            PageReadWrite = 0x04,
            PageWriteCopy = 0x08,
            PageExecuteRead = 0x20,
            PageExecuteReadWrite = 0x40,
            SectionCommit = 0x8000000,
            SectionImage = 0x1000000,
            SectionNoCache = 0x10000000,
            SectionReserve = 0x4000000,
        }

        [Flags]
        public enum FileMapAccess : uint
        {
            FileMapCopy = 0x0001,
            FileMapWrite = 0x0002,
            FileMapRead = 0x0004,
            /// <summary>
            /// 0x1f sets the low five bits: FileMapCopy, FileMapWrite and FileMapRead plus the 0x08
            /// and 0x10 bits.
            /// </summary>
            FileMapAllAccess = 0x001f,
            fileMapExecute = 0x0020,
        }

        /// <summary>
        /// The mapping size arrives as two 32-bit halves, so 4096 bytes is high 0 and low 4096.
        /// Returns IntPtr.Zero on failure, and SetLastError lets Marshal.GetLastWin32Error report
        /// why.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr CreateFileMapping(int hFile,
           IntPtr lpFileMappingAttributes, FileMapProtection flProtect,
           uint dwMaximumSizeHigh, uint dwMaximumSizeLow,
           [MarshalAs(UnmanagedType.LPTStr)] string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns the view's base address or IntPtr.Zero; the offset is split like the mapping
        /// size, and a byte count of 0 maps to the end of the mapping.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess,
            uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        public delegate void SDK_ProgressCallback(int nProgress);

    }

}
