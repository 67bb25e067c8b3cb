using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelriZa;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainReadsCFUResourcesUnpacksTheImagesAndShowsTheUpdater()
        {
            Ui.Device("present=0");
            MethodInfo main = typeof(Form_Main).Assembly.GetType("HammerHeadV3XCustomerFWU.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            File.Delete(Path.Combine(Ui.ExeDir, "FW", "dongle.bin"));

            using (Ui ui = new Ui(() => main.Invoke(null, new object[] { new string[0] })))
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal("AMELIA T3V3 FIRMWARE UPDATER", Ui.Text(form, "labelHeader"));
                Assert.Equal(new byte[] { 1, 2, 0 }, Ui.WaitFor(() => File.ReadAllBytes(Path.Combine(Ui.ExeDir, "FW", "dongle.bin"))).AnyTake(3));
                Assert.Equal("1.1.0", Common.Info.chargingcase_target_version);
                Ui.Click(form, "buttonCancel");
                Assert.True(ui.Ended());
            }
        }
    }

    static class Bytes
    {
        public static byte[] AnyTake(this byte[] b, int n) { byte[] r = new byte[n]; Array.Copy(b, r, n); return r; }
    }
}
