using System;

namespace MelriZa
{
    /// <summary>
    /// Raised by DeviceListener for a registered device; carries the registered VidPid instance
    /// itself, so callers may compare it with == against the one they added.
    /// </summary>
    public class DeviceListenerEvent : EventArgs
    {
        private VidPid vidPid;
        private bool bConnected;

        public DeviceListenerEvent(VidPid vidPid, bool bConnected)
        {
            this.vidPid = vidPid;
            this.bConnected = bConnected;
        }

        public VidPid GetVidPid() { return this.vidPid; }

        public bool IsConnected() { return this.bConnected; }
    }
}
