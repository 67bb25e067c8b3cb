using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    /// <summary>Form_Main's rules that the update jobs rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void VersionsCompareAsNumbersAndTheLowerEarbudDecides()
        {
            Form_Main form = Ui.Run(() => new Form_Main());
            Assert.True((bool)Ui.Call(form, "OnCompareVersion", "1.9.0", "1.10.0"));
            Assert.False((bool)Ui.Call(form, "OnCompareVersion", "1.10.0", "1.9.0"));
            Assert.False((bool)Ui.Call(form, "OnCompareVersion", "1.3.0", "1.3.0"));
            Assert.Equal("1.9.0", Ui.Call(form, "OnChooseLowestVersion", "1.10.0", "1.9.0"));
            Assert.Equal("1.03.0", Ui.Call(form, "OnChooseLowestVersion", "1.03.0", "1.3.0"));
            Ui.Run(() => { form.Dispose(); return 0; });
        }

        /// <summary>
        /// The progress text the flashing library writes, as the timer shows it on the bar. Each
        /// row: the device index, the earbud counter, whether the dongle needs the update too,
        /// then raw texts and the bar after the last one.
        /// </summary>
        [Theory]
        // Both updating: left earbud firmware 0-16, its voice prompts 17-33.
        [InlineData(1, 1, true, "60", 10)]
        [InlineData(1, 1, true, "100|0|60", 27)]
        // Right earbud's voice prompts, the documented example: 33 + 17 + 10.
        [InlineData(1, 2, true, "100|0|60", 60)]
        // Dongle last: 67 + raw / 3, held at 99.
        [InlineData(0, 2, true, "90", 97)]
        [InlineData(0, 2, true, "100", 99)]
        // Earbuds only: halves, each a firmware and a voice-prompt quarter, held at 99.
        [InlineData(1, 1, false, "40", 10)]
        [InlineData(1, 2, false, "100|0|100", 99)]
        // A text that is not a number, or that repeats, leaves the bar.
        [InlineData(1, 1, true, "60|updating|60", 10)]
        public void TheTimerMapsTheProgressTextOntoOneBar(int device, int counter, bool dongle, string texts, int bar)
        {
            Ui.Device("present=0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Ui.SetField(form, "m_nDeviceIndex", device);
                Ui.SetField(form, "m_nEarbudsUpdateCounter", counter);
                Ui.SetField(form, "is_dongle_required_updated", dongle);
                Ui.SetField(form, "is_earbuds_required_updated", true);
                Ui.SetField(form, "is_dongle_earbuds_updating", true);
                foreach (string text in texts.Split('|'))
                {
                    Tick(form, text);
                }
                Assert.Equal(bar, Ui.On(form, () => Ui.Get<CustomProgressBar.CustomProgressBar>(form, "progressBarupdate").Value));
                Assert.Equal(bar + "%", Ui.Text(form, "labelUpdateprogress"));
            }
        }

        [Fact]
        public void AfterTheEarbudSwitchTheFirstOldHundredLeavesTheBar()
        {
            Ui.Device("present=0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Ui.SetField(form, "m_nDeviceIndex", 1);
                Ui.SetField(form, "m_nEarbudsUpdateCounter", 2);
                Ui.SetField(form, "is_earbuds_required_updated", true);
                Ui.SetField(form, "is_dongle_earbuds_updating", true);
                Ui.SetField(form, "m_bSwitchEarbud", true);
                Tick(form, "100");
                Assert.Equal(0, Ui.On(form, () => Ui.Get<CustomProgressBar.CustomProgressBar>(form, "progressBarupdate").Value));
                Assert.False((bool)Ui.Field(form, "m_bSwitchEarbud"));
                Assert.Equal(100, Ui.Field(form, "m_nUpdatingLastProgress"));
            }
        }

        /// <summary>Writes the text into the shared mapping and lets the timer read it once.</summary>
        static void Tick(Form_Main form, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
            Marshal.Copy(bytes, 0, (IntPtr)Ui.Field(form, "m_pDataMem"), bytes.Length);
            Ui.On(form, () => { Ui.Call(form, "timer_progress_Tick", form, EventArgs.Empty); });
            Ui.On(form, () => { });
        }
    }
}
