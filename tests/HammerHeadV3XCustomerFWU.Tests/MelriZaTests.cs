using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using MelriZa;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    /// <summary>The public calls of src/MelriZa, on the stand-in device.</summary>
    public class MelriZaTests
    {
        [Fact]
        public void ParseFWFileJoinsWholeSectorsUpToTheSizeAndFailsWithoutOne()
        {
            Info info = Ui.Unpacked();
            string resfile = Info.resfile;
            string resources = Path.Combine(Path.GetTempPath(), "fwu-parse.resources");
            using (ResourceWriter writer = new ResourceWriter(resources))
            {
                writer.AddResource("T_Size", "10");
                writer.AddResource("T_Sector_0", new byte[] { 1, 2, 3, 4 });
                writer.AddResource("T_Sector_1", new byte[] { 5, 6, 7, 8 });
                writer.AddResource("T_Sector_2", new byte[] { 9, 10, 11, 12 });
                writer.AddResource("U_Size", "9");
                writer.AddResource("U_Sector_0", new byte[] { 1, 2, 3, 4 });
                writer.AddResource("U_Sector_1", new byte[] { 5, 6, 7, 8 });
            }
            string image = Path.Combine(Path.GetTempPath(), "fwu-parse.bin");
            try
            {
                Info.resfile = resources;
                Assert.True(info.ParseFWFile(image, "T_Size", "T_Sector_"));
                Assert.Equal(Enumerable.Range(1, 12).Select(b => (byte)b), File.ReadAllBytes(image));
                Assert.False(info.ParseFWFile(image, "U_Size", "U_Sector_"));
                Assert.False(info.ParseFWFile(Path.Combine(Path.GetTempPath(), "no-such-folder", "x.bin"), "T_Size", "T_Sector_"));
            }
            finally
            {
                Info.resfile = resfile;
            }

            info.DeleteTemporaryFWFile(image);
            Assert.False(File.Exists(image));
            info.DeleteTemporaryFWFile(image);
        }

        [Theory]
        [InlineData("0A6C", "0A6E", true, false)]
        [InlineData("0a81", "0a83", false, true)]
        [InlineData("0A6C", "0A83", false, false)]
        [InlineData("0A64", "0A66", false, false)]
        public void VariantsNeedBothPidsInAnyCase(string donglePid, string casePid, bool ps, bool kuromi)
        {
            Info info = (Info)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Info));
            info.dongle_pid = donglePid;
            info.chargingcase_pid = casePid;
            Assert.Equal(ps, info.IsPsVariant());
            Assert.Equal(kuromi, info.IsKuromiVariant());
        }

        [Fact]
        public void DeviceVersionsThroughTheEffectInterface()
        {
            Ui.Device("dongle=1.2.7", "left=1.3.4");
            Assert.Equal("1.2.7", UpdatingCommandLib.GetDevFwVersion("1532", "0A64", true));
            Assert.Equal("1.3.4", UpdatingCommandLib.GetDevFwVersion("1532", "0a64", false));
            // Not present (the unit shows up as the dongle), and not hex: no version.
            Assert.Equal("", UpdatingCommandLib.GetDevFwVersion("1532", "0A66", true));
            Assert.Equal("", UpdatingCommandLib.GetDevFwVersion("15Z2", "0A64", true));
        }

        [Fact]
        public void BusyAnswersAreRetriedUpToThreeTries()
        {
            Ui.Device("busy=2");
            Assert.True(UpdatingCommandLib.SetAudioExtentionUnitFlag("1532", "0A64", true));
            Assert.Equal("1", Ui.State("aeu"));
            bool enabled = false;
            Assert.True(UpdatingCommandLib.GetAudioExtentionUnitFlag("1532", "0A64", ref enabled));
            Assert.True(enabled);

            Ui.Device("busy=3", "aeu=1");
            Assert.False(UpdatingCommandLib.SetAudioExtentionUnitFlag("1532", "0A64", false));
            Assert.Equal("1", Ui.State("aeu"));
            Assert.Equal("0", Ui.State("busy"));
            Ui.Device("busy=3");
            Assert.Equal("", UpdatingCommandLib.GetDevFwVersion("1532", "0A64", true));
        }

        [Fact]
        public void ErrorCodesAndBadIdsStopTheExtensionUnitCalls()
        {
            Ui.Device("aeu=1", "busy=0");
            bool enabled = false;
            Assert.False(UpdatingCommandLib.GetAudioExtentionUnitFlag("1532", "0A66", ref enabled));
            Assert.False(UpdatingCommandLib.GetAudioExtentionUnitFlag("1532", "10A64", ref enabled));
            Assert.False(UpdatingCommandLib.SetAudioExtentionUnitFlag("x", "0A64", false));
            Assert.False(enabled);
            Assert.Equal("1", Ui.State("aeu"));
        }

        [Fact]
        public void ServicesStopOnceAndTheRadioIsReported()
        {
            Ui.Device("services=IxtelinAudioSvc,IxtelinSyncSvc", "bt=1", "bton=0", "ble=1");
            ServiceInterface services = new ServiceInterface();
            Assert.True(services.StopSvc("IxtelinSyncSvc"));
            Assert.False(services.StopSvc("IxtelinSyncSvc"));
            Assert.Equal("IxtelinAudioSvc", Ui.State("services"));

            bool havebt = false, bton = true, supportble = false;
            services.haveBT(ref havebt, ref bton, ref supportble);
            Assert.True(havebt);
            Assert.False(bton);
            Assert.True(supportble);
        }

        [Fact]
        public void LoggerWritesTheMethodAndItsArgumentsAtTheLevelGiven()
        {
            string marker = Guid.NewGuid().ToString("N");
            int before = Ui.Logged("INFO  Method: Substring");
            Logger.logExpression(() => "abc".Substring(2));
            Assert.Equal(before + 1, Ui.Logged("INFO  Method: Substring"));
            for (int level = 1; level <= 4; level++)
            {
                Logger.logExpressionEx((string s) => s.Insert(level, marker), level);
            }
            Assert.Equal(1, Ui.Logged("INFO  Method: Insert, Parameters: level = 1, marker = " + marker));
            Assert.Equal(1, Ui.Logged("DEBUG Method: Insert, Parameters: level = 2, marker = " + marker));
            Assert.Equal(1, Ui.Logged("ERROR Method: Insert, Parameters: level = 3, marker = " + marker));
            Assert.Equal(0, Ui.Logged("level = 4, marker = " + marker));
        }

        [Fact]
        public void AttachControlLoggersLogsClicksAndTextInNestedControls()
        {
            string marker = Guid.NewGuid().ToString("N");
            Ui.Run(() =>
            {
                Panel panel = new Panel();
                Button button = new Button { Name = "go" + marker, Text = "GO" };
                TextBox box = new TextBox { Name = "box" + marker };
                panel.Controls.Add(button);
                panel.Controls.Add(box);
                Form form = new Form();
                form.Controls.Add(panel);
                Logger.AttachControlLoggers(form);
                typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
                box.Text = "typed";
                form.Dispose();
                return 0;
            });
            Assert.Equal(1, Ui.Logged("Button clicked: go" + marker + ", Button Text: GO"));
            Assert.Equal(1, Ui.Logged("Text changed in TextBox: box" + marker + ", New Text: typed"));
        }
    }
}
