/*
 * Checks the borderless main window's own controls and the success page. Cancel and the close box
 * end the program, hovering swaps background images, and dragging the header moves the window. The
 * success page's background width follows the dongle and case PIDs set on Info. Log counts are
 * taken before and after a run, so only lines written during that run are compared.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelriZa;
using Xunit;

namespace HammerHeadV3XCustomerFWU.Tests
{
    /// <summary>The borderless window's own controls, and the log they write to.</summary>
    public class WindowTests
    {
        [Fact]
        public void CancelEndsTheProgramAndTheClickAndCallsAreLogged()
        {
            Ui.Device("present=0");
            // Counted before the program starts, so entries left by earlier tests don't affect the
            // assertions; the run must add exactly one of each.
            int clicks = Ui.Logged("Button clicked: buttonCancel, Button Text: CANCEL");
            int calls = Ui.Logged("INFO  Method: CheckDeviceIsRequiredupdated, Parameters: bCase = False");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Ui.Click(form, "buttonCancel");
                Assert.True(ui.Ended());
                // NextPage being Close means no further page opens after the main window.
                Assert.Equal(PageIndex.Close, Common.NextPage);
            }
            Assert.Equal(clicks + 1, Ui.Logged("Button clicked: buttonCancel, Button Text: CANCEL"));
            Assert.Equal(calls + 1, Ui.Logged("INFO  Method: CheckDeviceIsRequiredupdated, Parameters: bCase = False"));
        }

        [Fact]
        public void TheCloseBoxEndsTheProgram()
        {
            Ui.Device("present=0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                Ui.Raise(Ui.Get<PictureBox>(form, "pictureBox_Close"), "OnClick", EventArgs.Empty);
                Assert.True(ui.Ended());
            }
        }

        [Fact]
        public void HoverImagesAndDraggingTheWindow()
        {
            Ui.Device("present=0");
            using (Ui ui = Ui.StartApp())
            {
                Form_Main form = Ui.Open<Form_Main>();
                // Hovering must set a different, non-null image. Leaving must leave some image
                // set, not necessarily the same object as before.
                foreach (string name in new[] { "buttonCancel", "buttonUpdate", "pictureBox_Close" })
                {
                    Control c = Ui.Get<Control>(form, name);
                    Image before = Ui.On(form, () => c.BackgroundImage);
                    Ui.Raise(c, "OnMouseEnter", EventArgs.Empty);
                    Image hover = Ui.On(form, () => c.BackgroundImage);
                    Ui.Raise(c, "OnMouseLeave", EventArgs.Empty);
                    Assert.NotNull(hover);
                    Assert.NotSame(before, hover);
                    Assert.NotNull(Ui.On(form, () => c.BackgroundImage));
                }

                // Grabbed on the header and moved by (30, 20), the window follows.
                Point start = Ui.On(form, () => form.Location);
                Label header = Ui.Get<Label>(form, "labelHeader");
                // Down at (10, 5), then moved with the left button held to (40, 25), gives an
                // offset of (30, 20).
                Ui.Raise(header, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
                Ui.Raise(header, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 40, 25, 0));
                // No button is held for this move, so going to (90, 95) must not move the window
                // any further.
                Ui.Raise(header, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 90, 95, 0));
                Assert.Equal(new Point(start.X + 30, start.Y + 20), Ui.On(form, () => form.Location));
            }
        }
    }

    public class SuccessPageTests
    {
        [Theory]
        [InlineData("0A81", "0A83", 240)]
        [InlineData("0a6c", "0A6E", 360)]
        [InlineData("0A6C", "0A66", 720)]
        public void TheBackgroundFollowsTheVariantAndCloseEnds(string donglePid, string casePid, int width)
        {
            // The PIDs are set on the unpacked Info before the page is built. Finally puts back
            // 0A64 and 0A66 so later tests see those values.
            Info info = Ui.Unpacked();
            info.dongle_pid = donglePid;
            info.chargingcase_pid = casePid;
            try
            {
                Form_Success page = null;
                // The callback builds the page and runs it with Application.Run, which returns
                // once the page closes. The page is captured so the test can read it.
                using (Ui ui = new Ui(() => { page = new Form_Success(); Application.Run(page); }))
                {
                    Ui.Open<Form_Success>();
                    // The rows differ in dongle PID, case PID and letter case. Each pair is
                    // expected to give a background 240, 360 or 720 pixels wide.
                    Assert.Equal(width, Ui.On(page, () => page.BackgroundImage.Width));
                    Assert.Equal("Your device has been updated with the latest firmware.", Ui.Text(page, "labelPromptMessage"));
                    Ui.Raise(Ui.Get<PictureBox>(page, "pictureBox_Close"), "OnClick", EventArgs.Empty);
                    Assert.True(ui.Ended());
                }
            }
            finally
            {
                info.dongle_pid = "0A64";
                info.chargingcase_pid = "0A66";
            }
        }
    }
}
