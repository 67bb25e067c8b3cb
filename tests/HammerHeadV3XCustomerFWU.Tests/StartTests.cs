using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelriZa;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    public class StartTests
    {
        static readonly MethodInfo Main = typeof(Form_Main).Assembly.GetType("HammerHeadV3XCustomerFWU.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void MainReadsCFUResourcesUnpacksTheImagesAndShowsTheUpdaterOnce()
        {
            Ui.Device("present=0");
            string image = Ui.Unpacked().dongle_temp_fw_path;
            Ui.DeleteImages();

            // Another instance holds the mutex: Main ends without a window.
            using (Mutex other = new Mutex(true, "IxtelinAmelia T3V3DeviceUpdater"))
            {
                Assert.True(new Ui(() => Main.Invoke(null, new object[] { new string[0] })).Ended());
                other.ReleaseMutex();
                // That instance's process would end here, and its handle with it.
                ((Mutex)Main.DeclaringType.GetField("deviceMutex", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Dispose();
            }
            // That Main unpacked too: one unpack at a time, as in Ui.Unpacked.
            Ui.UnpackEnded();
            Ui.DeleteImages();

            using (Ui ui = new Ui(() => Main.Invoke(null, new object[] { new string[] { "-silent" } })))
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal("AMELIA T3V3 FIRMWARE UPDATER", Ui.Text(form, "labelHeader"));
                Ui.UnpackEnded();
                Assert.Equal(new byte[] { 1, 2, 0, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }, File.ReadAllBytes(image));
                Assert.Equal("1.1.0", Common.Info.chargingcase_target_version);
                Assert.False(Common.fordummy);
                Ui.Click(form, "buttonCancel");
                Assert.True(ui.Ended());
            }
        }

        [Fact]
        public void AnUnpackThatFailsShowsAnErrorBoxAndTheProgramGoesOn()
        {
            Ui.Device("present=0");
            Ui.Unpacked();
            string folder = Path.Combine(Ui.ExeDir, "FW");
            Directory.Move(folder, folder + ".away");
            try
            {
                using (Ui ui = new Ui(() => { Common.Info = new Info(); Application.Run(new appContextDevice(new string[0])); }))
                {
                    Ui.Answer("OK");
                    Form_Main form = Ui.Open<Form_Main>();
                    Assert.Equal("AMELIA T3V3 FIRMWARE UPDATER", Ui.Text(form, "labelHeader"));
                    Assert.False(File.Exists(Common.Info.dongle_temp_fw_path));
                }
            }
            finally
            {
                Directory.Move(folder + ".away", folder);
                Common.Info = null;
            }
        }

        [Fact]
        public void WithoutCFUResourcesAnErrorBoxComesThenTheWindowWithTheDefaults()
        {
            string resfile = Info.resfile;
            Info.resfile = Path.Combine(Ui.ExeDir, "missing.resources");
            Ui.Device("present=0");
            try
            {
                using (Ui ui = new Ui(() => { Common.Info = new Info(); Application.Run(new appContextDevice(new string[0])); }))
                {
                    Ui.Answer("OK");
                    Form_Main form = Ui.Open<Form_Main>();
                    Assert.Equal(" FIRMWARE UPDATER", Ui.Text(form, "labelHeader"));
                    Assert.Equal("0A64", Common.Info.dongle_pid);
                    Assert.Equal("0A66", Common.Info.chargingcase_pid);
                }
            }
            finally
            {
                Info.resfile = resfile;
                Common.Info = null;
            }
        }
    }
}
