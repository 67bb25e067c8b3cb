/*
 * Binds native firmware-update and device-control functions from three libraries and wraps three
 * device queries in retry loops. Each wrapper parses hexadecimal VID and PID strings and calls the
 * native function up to three times, sleeping between busy replies. It turns the integer result
 * into a string or bool and catches any exception. The _ex entries bind the same export names in
 * UpAudioFWLib_old.dll, so a caller picks the library by picking the method.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MelriZa
{
    public static class UpdatingCommandLib
    {
        /// <summary>
        /// Pack = 1 with sequential layout marshals the five uints as 20 contiguous bytes in
        /// declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FIRMWARE_VERSIONs
        {
            public uint ver1;
            public uint ver2;
            public uint ver3;
            public uint ver4;
            public uint ver5;
        };


        //UpAudioFWLib.dll file name
        [DllImport("UpAudioFWLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool	GetVIDPID			( ushort index, ushort[] _vids, ushort[] _pids);
        [DllImport("UpAudioFWLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool	GetDevFirmwareVer	( ushort vid, ushort pid, string pSerielNum, ref FIRMWARE_VERSIONs _versions);
        [DllImport("UpAudioFWLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool   GetFileFirmwareVer	(byte[] bin_data, uint bin_data_size, ref FIRMWARE_VERSIONs _versions);
        [DllImport("UpAudioFWLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool	GetFileFirmwareVIDPID(byte[] bin_data, uint bin_data_size, ushort[] _vids, ushort[] _pids);
        [DllImport("UpAudioFWLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int 	UpdateDeviceFW		( ushort vid, ushort pid, string pSerielNum, byte[] fw_data, uint data_size);
        [DllImport("UpAudioFWLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int	GetUpdateProgress	( );

        //IxtelinEffectInterface.dll  - get fw version
        [DllImport("IxtelinEffectInterface.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        internal static extern int GetDeviceFWversion(ushort vid, ushort pid, byte[] fw_version, bool is_dongle);
        
        //extension_unit for switch Auto_AID
        [DllImport("IxtelinEffectInterface.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        internal static extern int SetAuidoExtentionUnit(ushort vid, ushort pid, byte flag);
        [DllImport("IxtelinEffectInterface.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        internal static extern int GetAudioExtentionUnit(ushort vid, ushort pid, ref byte flag);
        
        //report ID support
        [DllImport("IxtelinEffectInterface.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void SetFeatureReportLen   ( int nLength );
        [DllImport("IxtelinEffectInterface.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void OnChangedReportID( byte report_id);


        //////////////////////////////////////////////////////////////////////////////
        //UpAudioFWLib_old.dll file name
        [DllImport("UpAudioFWLib_old.dll", EntryPoint = "GetDevFirmwareVer", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetDevFirmwareVer_ex(ushort vid, ushort pid, string pSerielNum, ref FIRMWARE_VERSIONs _versions);
        [DllImport("UpAudioFWLib_old.dll", EntryPoint = "GetFileFirmwareVer", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetFileFirmwareVer_ex(byte[] bin_data, uint bin_data_size, ref FIRMWARE_VERSIONs _versions);
        [DllImport("UpAudioFWLib_old.dll", EntryPoint = "GetFileFirmwareVIDPID", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetFileFirmwareVIDPID_ex(byte[] bin_data, uint bin_data_size, ushort[] _vids, ushort[] _pids);
        [DllImport("UpAudioFWLib_old.dll", EntryPoint = "UpdateDeviceFW", CallingConvention = CallingConvention.Cdecl)]
        public static extern int UpdateDeviceFW_ex(ushort vid, ushort pid, string pSerielNum, byte[] fw_data, uint data_size);
        [DllImport("UpAudioFWLib_old.dll", EntryPoint = "GetUpdateProgress", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUpdateProgress_ex();



        /// <summary>
        /// Formats the first three of the five bytes as text, so {1, 4, 12, …} gives "1.4.12".
        /// Returns an empty string on an error code or bad hex, or when all three attempts report
        /// busy.
        /// </summary>
        public static string GetDevFwVersion( string sVID, string sPID, bool isDongle)
        {
            string strVer = string.Empty;
            
            try
            {
                // ToInt32 followed by a cast keeps only the low 16 bits, so "0A64" gives 0x0A64
                // (2660) and "1FFFF" wraps to 0xFFFF.
                ushort vid = (ushort)System.Convert.ToInt32(sVID, 16);
                ushort pid = (ushort)System.Convert.ToInt32(sPID, 16);

                for (int i = 0; i < 3; i++)
                {
                    byte[] version = new byte[5];

                    int nRet = GetDeviceFWversion(vid, pid, version, isDongle);

                    
                    if (nRet == 2) //get fw success
                    {
                        strVer = string.Format("{0:D}.{1:D}.{2:D}", version[0], version[1], version[2]);
                        break;
                    }
                    else if (nRet == 1) //device busy
                    {
                        // Busy is the only code that is retried; after a third busy reply the loop
                        // ends with strVer still empty.
                        Thread.Sleep(100);
                    }
                    else //error
                    {
                        return "";
                    }
                }
            }
            catch(System.Exception )
            {
                return "";
            }
           
            return strVer;
        }


        //AID control
        public static bool SetAudioExtentionUnitFlag(string sVID, string sPID, bool bEnable)
        {
            try
            {
                // ToUInt16 throws on values above FFFF, so such IDs reach the catch and return
                // false before any device call.
                ushort vid = System.Convert.ToUInt16(sVID, 16);
                ushort pid = System.Convert.ToUInt16(sPID, 16);
                byte setting = (byte)(bEnable ? 1 : 0);

                // Success returns at once and codes 3 to 5 stop retrying. Busy waits 100 ms before
                // retrying, and any other code waits 50 ms.
                for (int i = 0; i < 3; i++)
                {
                    int nRet = SetAuidoExtentionUnit(vid, pid, setting);
                    if (nRet == 1) //busy need retry
                    {
                        Thread.Sleep(100);
                    }
                    else if (nRet == 2) //success
                    {
                        return true;
                    }
                    else if (nRet >= 3 && nRet <= 5) //error  1) Invalid vid/pid 2) set command failed 3) get command failed, no need retry
                    {
                        break;
                    }
                    else
                    {
                        // Codes outside 1 to 5, such as 0 or negative values, are still retried,
                        // with a shorter pause.
                        Thread.Sleep(50);
                    }
                }
                return false;
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine("SetAudioExtentionUnitFlg error: " + e.Message);
                return false;
            }
        }

        public static bool GetAudioExtentionUnitFlag(string sVID, string sPID, ref bool bEnable)
        {
            try
            {
                ushort vid = System.Convert.ToUInt16(sVID, 16);
                ushort pid = System.Convert.ToUInt16(sPID, 16);
                byte flag = 0;
                for (int i = 0; i < 3; i++)
                {
                    int nRet = GetAudioExtentionUnit(vid, pid, ref flag);
                    if (nRet == 1) //busy need retry
                    {
                        Thread.Sleep(100);
                    }
                    else if (nRet == 2) //success
                    {
                        // Only a flag of exactly 1 counts as enabled. bEnable is written only on
                        // success, so when the method returns false the caller's value is
                        // unchanged.
                        bEnable = (flag == 1) ? true : false;
                        return true;
                    }
                    else if (nRet >= 3 && nRet <= 5) //error  1) Invalid vid/pid 2) set command failed 3) get command failed, no need retry
                    {
                        break;
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
                return false;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("SetAudioExtentionUnitFlg error: " + e.Message);
                return false;
            }
        }
    }
}
