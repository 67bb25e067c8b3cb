/*
 * Drives the main window through detection, flashing, the switch into case mode, the case update,
 * failure dialogs and hot-plugging. Every test follows the same path: set the device's reported
 * versions with Ui.Device, start the program, open Form_Main, then click UPDATE/NEXT or answer
 * dialogs. After that it checks labels, button states and the device state read back through
 * Ui.State. Enabled, Visible and Ready read control state through Ui.On with the form. Each test's
 * Ui lives in a using block, so it is disposed before the next test starts.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelriZa;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    /// <summary>The updater's jobs, run through appContextDevice on the stand-in device.</summary>
    public class UpdaterTests
    {
        /// <summary>
        /// Finds the control by name anywhere in the form's tree, children included, and takes the
        /// first match. A name with no match throws IndexOutOfRangeException rather than giving
        /// false.
        /// </summary>
        static bool Enabled(Form form, string name)
        {
            return Ui.On(form, () => form.Controls.Find(name, true)[0].Enabled);
        }

        /// <summary>
        /// Same lookup as Enabled. In Windows Forms, Visible also reads false when a parent is
        /// hidden, not only when the control itself is.
        /// </summary>
        static bool Visible(Form form, string name)
        {
            return Ui.On(form, () => form.Controls.Find(name, true)[0].Visible);
        }

        /// <summary>Waits until the UPDATE/NEXT button can be pressed, and tells its text.</summary>
        static string Ready(Form form)
        {
            // The text is read only once the button can be pressed, so the result is the label for
            // the state a click would act on.
            Ui.WaitFor(() => Enabled(form, "buttonUpdate"));
            return Ui.Text(form, "buttonUpdate");
        }

        /// <summary>
        /// The case and dongle are expected at 1.2.0 and the earbuds target at 1.3.0. In the first
        /// row the right earbud's 1.2.5 is below 1.3.0, so the button reads UPDATE. In the second
        /// row the left earbud is ahead at 1.3.1, yet the label shows 1.3.0 and the button reads
        /// NEXT: a newer part counts as current.
        /// </summary>
        [Theory]
        [InlineData("right=1.2.5", "UPDATE", "An update is required.", "Earbuds Version: 1.2.5")]
        [InlineData("left=1.3.1", "NEXT", "No update required. Your device has the latest firmware.", "Earbuds Version: 1.3.0")]
        public void DetectionShowsTheVersionsAndUpdateWhenSomethingIsOlder(string earbud, string button, string prompt, string earbuds)
        {
            Ui.Device(earbud);
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal(button, Ready(form));
                Assert.Equal(prompt, Ui.Text(form, "labelPromptMessage"));
                Assert.Equal("Charging Case Version: 1.2.0", Ui.Text(form, "label_dongle_version"));
                Assert.Equal("Latest Version: 1.2.0", Ui.Text(form, "label_dg_target_version"));
                Assert.Equal(earbuds, Ui.Text(form, "label_earbuds_version"));
                Assert.Equal("Latest Version: 1.3.0", Ui.Text(form, "label_eb_target_version"));
                // The second prompt shows only on the nothing-to-update page, that is, when the
                // button reads NEXT.
                Assert.Equal(button == "NEXT", Visible(form, "labelPrompt2"));
            }
        }

        /// <summary>
        /// The last row runs with Windows Forms' cross-thread checks on, as under a debugger: a
        /// worker that touches a control off the form's thread fails there, and the program writes
        /// the failure to the console.
        /// </summary>
        [Theory]
        [InlineData("dongle=1.0.0", "left=1.0.0", "right=1.1.0", false)]
        [InlineData("dongle=1.2.0", "left=1.3.0", "right=1.0.0", false)]
        [InlineData("dongle=1.0.0", "left=1.3.0", "right=1.3.0", true)]
        public void UpdateFlashesTheEarbudsAndDongleThenStartsTheCaseStep(string dongle, string left, string right, bool checkThreads)
        {
            // Each row has at least one of dongle, left and right below its target (1.2.0 and
            // 1.3.0 for the earbuds). Afterwards all three must be at target, whichever were old,
            // and the mode must be case.
            Ui.Device(dongle, left, right, "case=1.0.0");
            // The writer is synchronized because the program's threads may write to it while the
            // test runs. The original writer goes back in finally.
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(written));
            // This flag is static for the whole process, so finally sets it back to false for the
            // tests that follow.
            Control.CheckForIllegalCrossThreadCalls = checkThreads;
            try
            {
                using (Ui ui = Ui.StartApp())
                {
                    Form_Main form = Ui.Open<Form_Main>();
                    Assert.Equal("UPDATE", Ready(form));
                    Ui.Click(form, "buttonUpdate");
                    // Straight after the click the flash is under way: Cancel is disabled and the
                    // progress bar is shown.
                    Assert.False(Enabled(form, "buttonCancel"));
                    Assert.True(Visible(form, "progressBarupdate"));

                    // Verified, then the case step reads the case on its own.
                    Ui.WaitFor(() => Ui.Text(form, "label_dongle_version") == "Case Version: 1.0.0");
                    // Once the case is read, the target label switches to the case's 1.1.0 target
                    // and the button offers UPDATE again.
                    Assert.Equal("UPDATE", Ready(form));
                    Assert.Equal("Latest Version: 1.1.0", Ui.Text(form, "label_dg_target_version"));
                    Assert.Equal("1.2.0", Ui.State("dongle"));
                    Assert.Equal("1.3.0", Ui.State("left"));
                    Assert.Equal("1.3.0", Ui.State("right"));
                    Assert.Equal("case", Ui.State("mode"));
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
                Console.SetOut(console);
            }
            // Checked after the console is restored, over everything written during the run. Only
            // the third row runs with the cross-thread checks on.
            Assert.DoesNotContain("Cross-thread", written.ToString());
        }

        /// <summary>
        /// A case at 1.0.0 is below its 1.1.0 target, so UPDATE stays enabled and the mode stays
        /// case. At 1.1.0 nothing is flashed and the device goes back to dongle mode.
        /// </summary>
        [Theory]
        [InlineData("case=1.0.0", "An update is required.", true)]
        [InlineData("case=1.1.0", "No update required. Your device has the latest firmware.", false)]
        public void NextSwitchesToCaseModeAndReadsTheCase(string chargingCase, string prompt, bool update)
        {
            Ui.Device(chargingCase);
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal("NEXT", Ready(form));
                Ui.Click(form, "buttonUpdate");

                // Read at one time: with nothing to flash, the case is switched back at once.
                Assert.Equal("Case Version: " + chargingCase.Substring(5), Ui.WaitFor(() => Ui.On(form, () => Ui.Text(form, "labelPromptMessage") == prompt ? Ui.Text(form, "label_dongle_version") : null)));
                Assert.Equal(update, Enabled(form, "buttonUpdate"));
                // Waits for the mode rather than asserting it at once, since the switch back to
                // dongle can land after the labels change.
                Assert.Equal(update ? "case" : "dongle", Ui.WaitFor(() => Ui.State("mode") == (update ? "case" : "dongle") ? Ui.State("mode") : null));
            }
        }

        [Fact]
        public void ACurrentCaseIsSwitchedBackOnceAndTheResultStays()
        {
            Ui.Device("case=1.1.0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal("NEXT", Ready(form));
                // Arrivals are counted before the click, so the wait below only ends on an arrival
                // logged after it.
                int arrivals = Ui.Logged("PID-0A64 Connection:True");
                Ui.Click(form, "buttonUpdate");

                // The first dongle that comes back from case mode, once its handler has run: no
                // second switch, and the result stays.
                Ui.WaitFor(() => Ui.Logged("PID-0A64 Connection:True") > arrivals);
                // By the time that arrival is logged, the case-switch worker must no longer be
                // busy, meaning no second switch is running.
                Assert.False(Ui.On(form, () => ((BackgroundWorker)Ui.Field(form, "backgroundWorker_case_switch_mode")).IsBusy));
                Assert.Equal("No update required. Your device has the latest firmware.", Ui.Text(form, "labelPromptMessage"));
                Assert.Equal("dongle", Ui.State("mode"));
            }
        }

        [Fact]
        public void ACaseSwitchThatFailsEveryRoundAsksRetryAndAReplugSwitchesAgain()
        {
            Ui.Device("case=1.0.0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal("NEXT", Ready(form));
                // Unplugged before NEXT, but told to the window only after it.
                Ui.On(form, () => { Ui.Device("present=0"); Ui.Click(form, "buttonUpdate"); });
                // Retry on the failure dialog keeps the window waiting for the device, and the
                // replug below then lets the switch go through.
                Ui.Answer("Retry");

                Ui.Device("case=1.0.0");
                Ui.WaitFor(() => Ui.Text(form, "label_dongle_version") == "Case Version: 1.0.0");
                Assert.Equal("UPDATE", Ready(form));
                Assert.Equal("case", Ui.State("mode"));
            }
        }

        /// <summary>
        /// Two clicks are needed. NEXT switches to case mode and reads 1.0.0, then UPDATE flashes
        /// the case to 1.1.0. That closes the main form, opens Form_Main's successor Form_Success,
        /// and leaves the device in dongle mode.
        /// </summary>
        [Fact]
        public void CaseUpdateFlashesWaitsForTheRebootVerifiesAndShowsTheSuccessPage()
        {
            Ui.Device("case=1.0.0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Assert.Equal("NEXT", Ready(form));
                Ui.Click(form, "buttonUpdate");
                Ui.WaitFor(() => Ui.Text(form, "label_dongle_version") == "Case Version: 1.0.0");
                Assert.Equal("UPDATE", Ready(form));
                Ui.Click(form, "buttonUpdate");

                Form_Success success = Ui.Open<Form_Success>();
                Assert.Equal("UPDATE SUCCESSFUL", Ui.Text(success, "labelResult"));
                // The success page shows two versions joined by a dash, 1.2.0 then the case's new
                // 1.1.0.
                Assert.Equal("Charging Case Version: 1.2.0-1.1.0", Ui.Text(success, "label_case_target_ver"));
                Assert.Equal("Earbuds Version: 1.3.0", Ui.Text(success, "label_earbuds_target_version"));
                Assert.Equal("1.1.0", Ui.State("case"));
                Assert.Equal("dongle", Ui.State("mode"));
                Assert.True(form.IsDisposed);

                Ui.Click(success, "buttonClose");
                // Closing the success page ends the whole program.
                Assert.True(ui.Ended());
            }
        }

        [Fact]
        public void AFailedFlashAsksRetryWhichRedrawsOrCancelWhichCloses()
        {
            Ui.Device("dongle=1.0.0");
            try
            {
                using (Ui ui = Ui.StartApp())
                {
                    Form_Main form = Ui.Open<Form_Main>();
                    Assert.Equal("UPDATE", Ready(form));
                    // With the unpacked dongle image gone, the flash has nothing to write and
                    // fails.
                    File.Delete(Common.Info.dongle_temp_fw_path);
                    Ui.Click(form, "buttonUpdate");
                    Ui.Answer("Retry");
                    // After Retry the page is reset: the progress bar is hidden, UPDATE is
                    // disabled, Cancel is enabled, and the version label stays hidden until the
                    // device is found again.
                    Ui.WaitFor(() => !Visible(form, "progressBarupdate"));
                    Assert.False(Enabled(form, "buttonUpdate"));
                    Assert.True(Enabled(form, "buttonCancel"));
                    Assert.False(Visible(form, "label_dongle_version"));

                    // Plugged in again, found again, failing again.
                    Ui.Unplug();
                    Ui.Device("dongle=1.0.0");
                    Assert.Equal("UPDATE", Ready(form));
                    Ui.Click(form, "buttonUpdate");
                    Ui.Answer("Cancel");
                    Assert.True(ui.Ended());
                    // Cancel ends the program with the dongle never flashed, still at 1.0.0.
                    Assert.Equal("1.0.0", Ui.State("dongle"));
                }
            }
            finally
            {
                // The next run unpacks the images again.
                Common.Info = null;
            }
        }

        [Fact]
        public void ADongleVersionBelowTheTargetAfterTheFlashFailsTheUpdate()
        {
            Ui.Device("dongle=1.0.0");
            try
            {
                using (Ui ui = Ui.StartApp())
                {
                    Form_Main form = Ui.Open<Form_Main>();
                    Assert.Equal("UPDATE", Ready(form));
                    // The flash itself goes through and the dongle then reports 1.1.9. That is
                    // below the 1.2.0 target, so the check after the flash fails.
                    File.WriteAllBytes(Common.Info.dongle_temp_fw_path, new byte[] { 1, 1, 9 });
                    Ui.Click(form, "buttonUpdate");
                    Ui.Answer("Cancel");
                    Assert.True(ui.Ended());
                    Assert.Equal("1.1.9", Ui.State("dongle"));
                }
            }
            finally
            {
                // The next run unpacks the images again.
                Common.Info = null;
            }
        }

        [Fact]
        public void HotPlugDetectsResetsAndInTheCaseStepSwitchesAgain()
        {
            // Nothing is present at start, so detection only happens when the device arrives after
            // the window is open.
            Ui.Device("present=0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Ui.Device("case=1.0.0");
                Assert.Equal("NEXT", Ready(form));
                Ui.Unplug();
                // Pulling the device resets the page: UPDATE is disabled and the version label
                // hidden.
                Ui.WaitFor(() => !Enabled(form, "buttonUpdate") && !Visible(form, "label_dongle_version"));

                Ui.Device("case=1.0.0");
                Assert.Equal("NEXT", Ready(form));
                Ui.Click(form, "buttonUpdate");
                Ui.WaitFor(() => Ui.Text(form, "label_dongle_version") == "Case Version: 1.0.0");
                Assert.Equal("UPDATE", Ready(form));

                // The case is pulled, then comes back as the dongle: the mode switch runs again.
                Ui.Unplug();
                // Both labels must be hidden before replugging, so the reappearing case version
                // comes from the new arrival.
                Ui.WaitFor(() => !Visible(form, "label_dongle_version") && !Visible(form, "labelPromptMessage"));
                Ui.Device("case=1.0.0");
                Ui.WaitFor(() => Ui.Text(form, "label_dongle_version") == "Case Version: 1.0.0");
                Assert.Equal("UPDATE", Ready(form));
                Assert.Equal("case", Ui.State("mode"));
            }
        }
    }
}
