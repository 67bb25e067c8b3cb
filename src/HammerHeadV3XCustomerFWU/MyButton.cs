using System.Windows.Forms;

namespace CustomerFirmwareUpdater
{
    /// <summary>
    /// The updater's flat image button; ShowFocusRect decides whether the focus rectangle is
    /// drawn.
    /// </summary>
    public class MyButton : Button
    {
        public bool ShowFocusRect { get; set; }

        public bool EnabledSet
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        protected override bool ShowFocusCues
        {
            get { return this.ShowFocusRect && base.ShowFocusCues; }
        }
    }
}
