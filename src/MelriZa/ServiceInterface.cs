/*
 * Thin instance wrappers over two FWUpdaterDLL.dll exports: one stops a named service, the other
 * fills three flags for Bluetooth presence, whether it is on, and BLE support.
 */
using System.Runtime.InteropServices;

namespace MelriZa
{
    public class ServiceInterface
    {
        [DllImport("FWUpdaterDLL.dll", EntryPoint = "DoStopSvc", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        internal static extern bool DoStopSvc(string servicename);
        [DllImport("FWUpdaterDLL.dll", EntryPoint = "HaveBT", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern void HaveBT(ref bool havebt, ref bool bton, ref bool supportble);

        public bool StopSvc(string servicename)
        {
            return DoStopSvc(servicename);
        }

        public void haveBT(ref bool havebt, ref bool bton, ref bool supportble)
        {
            HaveBT(ref havebt, ref bton, ref supportble);
        }
    }
}
