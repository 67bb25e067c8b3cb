/*
 * Binds the protocol library's functions with Cdecl calling. A caller opens a device by vendor and
 * product ID, passes the returned pointer to each command, and ends with closeDevice. Commands
 * return a uint status whose meaning is set on the native side, while values come back through
 * byte arrays or ref parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace MelriZa
{
    /// <summary>
    /// Imports from melriza_protocol_sdk.dll. The setters below take no handle, so they change
    /// settings that apply to every later command.
    /// </summary>
    public static class RzCPLib
    {
        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "openDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr openDevice(ushort vendor_id, ushort product_id);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "closeDevice", CallingConvention = CallingConvention.Cdecl)]
        public static extern void closeDevice(IntPtr device_handle);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setCommandDelay", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setCommandDelay(float delay_time);

        /// <summary>
        /// Fixes the report ID, the protocol length as a 16-bit value and the report type for later
        /// commands; the bool crosses as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setProtocolGlobalSettings", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setProtocolGlobalSettings(byte report_id, ushort protocol_length, bool is_feature_report_type);

        /// <summary>
        /// The managed name differs from the native one: calls to setTransactionId reach the export
        /// setGlobalTransactionId, since binding goes by EntryPoint.
        /// </summary>
        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setGlobalTransactionId", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setTransactionId(byte transaction_id);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setRemoteCommand", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setRemoteCommand(bool bRemote);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setGlobalProfileId", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setGlobalProfileId(byte profile_id);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "getDeviceFirmwareVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint getDeviceFirmwareVersion(IntPtr handle, byte[] version, byte length);

        /// <summary>
        /// Takes layout, edition and OS by value; getDeviceEditionID below returns the same three
        /// in the same order through ref bytes written by native code.
        /// </summary>
        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setDeviceEditionID", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint setDeviceEditionID(IntPtr handle, byte kbLayout, byte edition_id, byte os);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "getDeviceEditionID", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint getDeviceEditionID(IntPtr handle, ref byte kbLayout, ref byte editionId, ref byte os);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "setDeviceSerialNumber", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint setDeviceSerialNumber(IntPtr handle, byte[] serial_number, byte length);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "getDeviceSerialNumber", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint getDeviceSerialNumber(IntPtr handle, byte[] serial_number, byte length);

        /// <summary>
        /// devType selects the device to ask about, and native code writes the two link states into
        /// the ref ushorts.
        /// </summary>
        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "getAudioWirelessConnectionStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint getAudioWirelessConnectionStatus(IntPtr handle, ushort devType, ref ushort dongelLinkStatus , ref ushort btLinkStatus);

        [DllImport("melriza_protocol_sdk.dll", EntryPoint = "switchEarbudsDongleToCaseMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint switchEarbudsDongleToCaseMode(IntPtr handle);
    }
}
