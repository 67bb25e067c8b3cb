using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using MelriZa;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    public class DeviceListenerTests
    {
        /// <summary>WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE naming the device.</summary>
        static void Send(DeviceListener listener, int eventType, string name, int deviceType = 5)
        {
            byte[] text = Encoding.Unicode.GetBytes(name + "\0");
            IntPtr broadcast = Marshal.AllocHGlobal(28 + text.Length);
            try
            {
                Marshal.WriteInt32(broadcast, 0, 28 + text.Length);
                Marshal.WriteInt32(broadcast, 4, deviceType);
                Marshal.WriteInt32(broadcast, 8, 0);
                Marshal.Copy(text, 0, IntPtr.Add(broadcast, 28), text.Length);
                Message m = Message.Create(IntPtr.Zero, 0x0219, new IntPtr(eventType), broadcast);
                listener.Process(ref m);
            }
            finally
            {
                Marshal.FreeHGlobal(broadcast);
            }
        }

        [Fact]
        public void WmDeviceChangeRaisesTheEventForARegisteredDeviceOnly()
        {
            VidPid dongle = new VidPid("1532", "0A64");
            VidPid chargingCase = new VidPid("1532", "0A66");
            DeviceListener listener = new DeviceListener();
            listener.AddDevice(dongle);
            listener.AddDevice(chargingCase);
            List<DeviceListenerEvent> events = new List<DeviceListenerEvent>();
            listener.RaiseDeviceEvent += (sender, e) => events.Add(e);

            Send(listener, 0x8000, @"\\?\HID#VID_1532&PID_0A66#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}");
            Send(listener, 0x8004, @"\\?\hid#vid_1532&pid_0a64#7&1a2b3c&0&0000");
            Send(listener, 0x8000, @"\\?\HID#VID_046D&PID_C52B#7&1a2b3c&0&0000");
            Send(listener, 0x8006, @"\\?\HID#VID_1532&PID_0A64#custom event");
            Send(listener, 0x8000, @"\\?\HID#VID_1532&PID_0A64#a volume", 2);

            Assert.Equal(2, events.Count);
            Assert.Same(chargingCase, events[0].GetVidPid());
            Assert.True(events[0].IsConnected());
            Assert.Same(dongle, events[1].GetVidPid());
            Assert.False(events[1].IsConnected());
        }
    }
}
