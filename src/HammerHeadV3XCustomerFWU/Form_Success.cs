/*
 * Shows the page reached after a successful firmware update on a borderless, draggable window.
 * Load fills the labels from localized resource strings and the shared MelriZa.Common.Info
 * versions, and picks a background image by product variant. Shown runs after layout: it shrinks
 * the header font to fit beside the logo and pins the close button to the bottom-right corner.
 * MouseDown and MouseMove share lastPoint so the window can be dragged. Both close controls store
 * PageIndex.Close in the shared NextPage before closing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace HammerHeadV3XCustomerFWU
{
    public class Form_Success : Form
    {
        public Form_Success()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so that every child control already exists when the
            // form is passed in.
            MelriZa.Logger.AttachControlLoggers(this);
        }
        private void Form_Success_Load(object sender, EventArgs e)
        {
            // Double buffering reduces flicker when labels repaint over the stretched background
            // image.
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            // The chained assignment puts the same text in the window title and the header. Title
            // is a format string whose {0} receives the upper-cased product name, so "abc" becomes
            // "ABC".
            this.labelHeader.Text = this.Text = string.Format(Localization.ResourceStr.Title, MelriZa.Common.Info.product_name.ToUpper());
            this.labelHeader.ForeColor = MelriZa.Common.greendarktheme;
            if (MelriZa.Common.fordummy)
            {
                // In dummy mode a marker is appended after the title text, so the header differs
                // from the window title.
                this.labelHeader.Text += " (DUMMY)";
            }
            Console.WriteLine("Form_Success_Load: " + this.labelHeader.Text);
            // The Kuromi check comes first, so it wins if a product also counts as a PS variant.
            if (MelriZa.Common.Info.IsKuromiVariant())
            {
                BackgroundImage = Properties.Resources.Amelia_T3V3_KUROMI;
            }
            else if (MelriZa.Common.Info.IsPsVariant())
            {
                BackgroundImage = Properties.Resources.Amelia_T3V3_PS_updater_Start;
            }
            else
            {
                BackgroundImage = Properties.Resources.Amelia_T3V3_updater_Start;
            }
            this.labelResult.Text = Localization.ResourceStr.updatesuccessful;
            this.labelResult.ForeColor = MelriZa.Common.greendarktheme;
            this.labelPromptMessage.Text = Localization.ResourceStr.devupdatedwithlatestver;
            this.labelPromptMessage.ForeColor = MelriZa.Common.lightgray;
            this.buttonClose.Enabled = true;
            this.buttonClose.Text = Localization.ResourceStr.close;
            this.buttonClose.BackgroundImage = Properties.Resources.button_update_normal;
            this.buttonClose.ForeColor = MelriZa.Common.btnfontcolor;
            // With a dongle version of 1.2 and a case version of 3.4, the label reads as the
            // localized prefix followed by "1.2-3.4".
            this.label_case_target_ver.Text = Localization.ResourceStr.chargecaseversion + " " + MelriZa.Common.Info.dongle_target_version + "-" + MelriZa.Common.Info.chargingcase_target_version;
            this.label_case_target_ver.ForeColor = MelriZa.Common.lightgray;
            this.label_earbuds_target_version.Text = Localization.ResourceStr.earbudsversion + " " + MelriZa.Common.Info.earbuds_target_version;
            this.label_earbuds_target_version.ForeColor = MelriZa.Common.lightgray;
        }
        private void Form_Success_Shown(object sender, EventArgs e)
        {
            // The form is laid out at a width of 720, so this is the actual scale; a width of 1440
            // gives 2.
            float multiple = this.Width / 720f;
            // labelHeader is AutoSize, so its Width grows or shrinks with its font. The font drops
            // one point at a time until the header fits beside the scaled logo width with a 50 px
            // margin.
            while (this.labelHeader.Width > this.Width - MelriZa.Common.logowidth * multiple - 50f)
            {
                this.labelHeader.Font = new Font(this.labelHeader.Font.FontFamily, this.labelHeader.Font.Size - 1f);
            }
            // Uses the outer Size; with no border this matches the client area.
            this.buttonClose.Location = new Point(this.Size.Width - this.buttonClose.Width - 40, this.Size.Height - this.buttonClose.Height - MelriZa.Common.hspacebtnbottom);
        }
        private void Form_Success_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(string.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            // Stores the grab point in form coordinates for the next MouseMove.
            this.lastPoint = new Point(e.X, e.Y);
        }
        private void Form_Success_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Moving the form by the cursor's offset from the grab point keeps that point
                // under the cursor. Grabbing at (10,5) and moving to (14,5) shifts Left by 4.
                base.Left += e.X - this.lastPoint.X;
                base.Top += e.Y - this.lastPoint.Y;
            }
        }
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // NextPage is set before Close so it already holds the value when the form shuts.
            MelriZa.Common.NextPage = MelriZa.PageIndex.Close;
            this.Close();
        }
        private void buttonClose_MouseEnter(object sender, EventArgs e)
        {
            // Hover and leave swap between the two button images; leave restores the image set in
            // Load.
            this.buttonClose.BackgroundImage = Properties.Resources.button_update_hover;
        }
        private void buttonClose_MouseLeave(object sender, EventArgs e)
        {
            this.buttonClose.BackgroundImage = Properties.Resources.button_update_normal;
        }
        private void pictureBox_Close_MouseEnter(object sender, EventArgs e)
        {
            this.pictureBox_Close.BackgroundImage = Properties.Resources.CloseHover;
        }
        private void pictureBox_Close_MouseLeave(object sender, EventArgs e)
        {
            this.pictureBox_Close.BackgroundImage = Properties.Resources.Close;
        }
        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            MelriZa.Common.NextPage = MelriZa.PageIndex.Close;
            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form_Success));
            this.labelResult = new Label();
            this.labelPromptMessage = new Label();
            this.labelHeader = new Label();
            this.label_case_target_ver = new Label();
            this.buttonClose = new CustomerFirmwareUpdater.MyButton();
            this.pictureBox_Close = new PictureBox();
            this.label_earbuds_target_version = new Label();
            ((ISupportInitialize)this.pictureBox_Close).BeginInit();
            base.SuspendLayout();
            this.labelResult.BackColor = Color.Transparent;
            this.labelResult.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelResult.ImeMode = ImeMode.NoControl;
            this.labelResult.Location = new Point(35, 347);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new Size(651, 29);
            this.labelResult.TabIndex = 64;
            this.labelResult.TextAlign = ContentAlignment.MiddleCenter;
            this.labelPromptMessage.BackColor = Color.Transparent;
            this.labelPromptMessage.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelPromptMessage.ImeMode = ImeMode.NoControl;
            this.labelPromptMessage.Location = new Point(127, 398);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new Size(467, 23);
            this.labelPromptMessage.TabIndex = 63;
            this.labelPromptMessage.TextAlign = ContentAlignment.MiddleCenter;
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = Color.Transparent;
            this.labelHeader.Font = new Font("IxtelinF5", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelHeader.ForeColor = Color.LightGray;
            this.labelHeader.ImeMode = ImeMode.NoControl;
            this.labelHeader.Location = new Point(18, 7);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new Size(268, 19);
            this.labelHeader.TabIndex = 61;
            this.labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.TextAlign = ContentAlignment.MiddleLeft;
            this.label_case_target_ver.BackColor = Color.Transparent;
            this.label_case_target_ver.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label_case_target_ver.ImeMode = ImeMode.NoControl;
            this.label_case_target_ver.Location = new Point(41, 489);
            this.label_case_target_ver.Name = "label_case_target_ver";
            this.label_case_target_ver.Size = new Size(471, 30);
            this.label_case_target_ver.TabIndex = 62;
            this.label_case_target_ver.Text = "Device Version:";
            this.label_case_target_ver.TextAlign = ContentAlignment.MiddleLeft;
            this.buttonClose.AutoSize = true;
            this.buttonClose.BackColor = Color.FromArgb(34, 34, 34);
            this.buttonClose.BackgroundImage = Properties.Resources.button_update_normal;
            this.buttonClose.BackgroundImageLayout = ImageLayout.Stretch;
            this.buttonClose.Cursor = Cursors.Default;
            this.buttonClose.EnabledSet = true;
            this.buttonClose.FlatAppearance.BorderSize = 0;
            this.buttonClose.FlatStyle = FlatStyle.Flat;
            this.buttonClose.Font = new Font("Microsoft Sans Serif", 11.2f);
            this.buttonClose.ForeColor = Color.White;
            this.buttonClose.ImeMode = ImeMode.NoControl;
            this.buttonClose.Location = new Point(607, 544);
            this.buttonClose.Margin = new Padding(0);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.ShowFocusRect = false;
            this.buttonClose.Size = new Size(90, 28);
            this.buttonClose.TabIndex = 70;
            this.buttonClose.TabStop = false;
            this.buttonClose.Text = "CLOSE";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            this.buttonClose.MouseEnter += new EventHandler(this.buttonClose_MouseEnter);
            this.buttonClose.MouseLeave += new EventHandler(this.buttonClose_MouseLeave);
            this.pictureBox_Close.BackColor = Color.Black;
            this.pictureBox_Close.BackgroundImage = Properties.Resources.Close;
            this.pictureBox_Close.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox_Close.Location = new Point(671, 1);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new Size(48, 32);
            this.pictureBox_Close.TabIndex = 73;
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Click += new EventHandler(this.pictureBox_Close_Click);
            this.pictureBox_Close.MouseEnter += new EventHandler(this.pictureBox_Close_MouseEnter);
            this.pictureBox_Close.MouseLeave += new EventHandler(this.pictureBox_Close_MouseLeave);
            this.label_earbuds_target_version.BackColor = Color.Transparent;
            this.label_earbuds_target_version.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label_earbuds_target_version.ImeMode = ImeMode.NoControl;
            this.label_earbuds_target_version.Location = new Point(41, 531);
            this.label_earbuds_target_version.Name = "label_earbuds_target_version";
            this.label_earbuds_target_version.Size = new Size(384, 30);
            this.label_earbuds_target_version.TabIndex = 74;
            this.label_earbuds_target_version.Text = "Device Version:";
            this.label_earbuds_target_version.TextAlign = ContentAlignment.MiddleLeft;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = Color.FromArgb(34, 34, 34);
            base.BackgroundImage = Properties.Resources.Amelia_T3V3_updater_Start;
            base.BackgroundImageLayout = ImageLayout.Stretch;
            base.ClientSize = new Size(720, 600);
            base.Controls.Add(this.label_earbuds_target_version);
            base.Controls.Add(this.pictureBox_Close);
            base.Controls.Add(this.buttonClose);
            base.Controls.Add(this.labelResult);
            base.Controls.Add(this.labelPromptMessage);
            base.Controls.Add(this.labelHeader);
            base.Controls.Add(this.label_case_target_ver);
            this.DoubleBuffered = true;
            this.Font = new Font("Microsoft Sans Serif", 8.25f);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Form_Success";
            this.Text = "Form_Success";
            base.Load += new EventHandler(this.Form_Success_Load);
            base.Shown += new EventHandler(this.Form_Success_Shown);
            base.MouseDown += new MouseEventHandler(this.Form_Success_MouseDown);
            base.MouseMove += new MouseEventHandler(this.Form_Success_MouseMove);
            ((ISupportInitialize)this.pictureBox_Close).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
        /// <summary>
        /// Written by MouseDown and read by MouseMove.
        /// </summary>
        private Point lastPoint;
        private IContainer components;
        private Label labelResult;
        private Label labelPromptMessage;
        private Label labelHeader;
        private Label label_case_target_ver;
        private CustomerFirmwareUpdater.MyButton buttonClose;
        private PictureBox pictureBox_Close;
        private Label label_earbuds_target_version;
    }
}
