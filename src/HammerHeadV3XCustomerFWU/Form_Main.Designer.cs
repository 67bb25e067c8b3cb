namespace HammerHeadV3XCustomerFWU
{
    partial class Form_Main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Main));
            this.labelPrompt2 = new System.Windows.Forms.Label();
            this.labelStep1 = new System.Windows.Forms.Label();
            this.labelStep2 = new System.Windows.Forms.Label();
            this.labelPromptMessage = new System.Windows.Forms.Label();
            this.labelUpdatefw = new System.Windows.Forms.Label();
            this.labelUpdateprogress = new System.Windows.Forms.Label();
            this.label_dongle_version = new System.Windows.Forms.Label();
            this.label_dg_target_version = new System.Windows.Forms.Label();
            this.progressBarupdate = new CustomProgressBar.CustomProgressBar();
            this.labelHeader = new System.Windows.Forms.Label();
            this.pictureBox_Close = new System.Windows.Forms.PictureBox();
            this.backgroundWorker_update_process = new System.ComponentModel.BackgroundWorker();
            this.label_earbuds_version = new System.Windows.Forms.Label();
            this.label_eb_target_version = new System.Windows.Forms.Label();
            this.timer_progress = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker_check_update_result = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_chargercase_update = new System.ComponentModel.BackgroundWorker();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.buttonUpdate = new CustomerFirmwareUpdater.MyButton();
            this.backgroundWorker_check_earbuds_conn = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_case_switch_mode = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).BeginInit();
            this.SuspendLayout();
            // 
            // labelPrompt2
            // 
            this.labelPrompt2.BackColor = System.Drawing.Color.Transparent;
            this.labelPrompt2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPrompt2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPrompt2.Location = new System.Drawing.Point(78, 437);
            this.labelPrompt2.Name = "labelPrompt2";
            this.labelPrompt2.Size = new System.Drawing.Size(568, 23);
            this.labelPrompt2.TabIndex = 71;
            this.labelPrompt2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPrompt2.Visible = false;
            this.labelPrompt2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelPrompt2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // labelStep1
            // 
            this.labelStep1.BackColor = System.Drawing.Color.Transparent;
            this.labelStep1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStep1.ForeColor = System.Drawing.Color.LightGray;
            this.labelStep1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStep1.Location = new System.Drawing.Point(300, 82);
            this.labelStep1.Name = "labelStep1";
            this.labelStep1.Size = new System.Drawing.Size(361, 117);
            this.labelStep1.TabIndex = 70;
            this.labelStep1.Text = "Power on your device.";
            this.labelStep1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelStep1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelStep1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // labelStep2
            // 
            this.labelStep2.BackColor = System.Drawing.Color.Transparent;
            this.labelStep2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStep2.ForeColor = System.Drawing.Color.LightGray;
            this.labelStep2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelStep2.Location = new System.Drawing.Point(300, 242);
            this.labelStep2.Name = "labelStep2";
            this.labelStep2.Size = new System.Drawing.Size(361, 117);
            this.labelStep2.TabIndex = 69;
            this.labelStep2.Text = "Power on your device.";
            this.labelStep2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelStep2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelStep2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // labelPromptMessage
            // 
            this.labelPromptMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelPromptMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPromptMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPromptMessage.Location = new System.Drawing.Point(2, 395);
            this.labelPromptMessage.Name = "labelPromptMessage";
            this.labelPromptMessage.Size = new System.Drawing.Size(716, 23);
            this.labelPromptMessage.TabIndex = 64;
            this.labelPromptMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelPromptMessage.Visible = false;
            this.labelPromptMessage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelPromptMessage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // labelUpdatefw
            // 
            this.labelUpdatefw.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdatefw.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdatefw.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdatefw.Location = new System.Drawing.Point(34, 443);
            this.labelUpdatefw.Name = "labelUpdatefw";
            this.labelUpdatefw.Size = new System.Drawing.Size(101, 20);
            this.labelUpdatefw.TabIndex = 68;
            this.labelUpdatefw.Text = "Updating...";
            this.labelUpdatefw.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelUpdatefw.Visible = false;
            this.labelUpdatefw.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelUpdatefw.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // labelUpdateprogress
            // 
            this.labelUpdateprogress.BackColor = System.Drawing.Color.Transparent;
            this.labelUpdateprogress.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpdateprogress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelUpdateprogress.Location = new System.Drawing.Point(616, 443);
            this.labelUpdateprogress.Name = "labelUpdateprogress";
            this.labelUpdateprogress.Size = new System.Drawing.Size(69, 18);
            this.labelUpdateprogress.TabIndex = 67;
            this.labelUpdateprogress.Text = "0%";
            this.labelUpdateprogress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelUpdateprogress.Visible = false;
            this.labelUpdateprogress.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelUpdateprogress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // label_dongle_version
            // 
            this.label_dongle_version.BackColor = System.Drawing.Color.Transparent;
            this.label_dongle_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_dongle_version.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_dongle_version.Location = new System.Drawing.Point(37, 505);
            this.label_dongle_version.Name = "label_dongle_version";
            this.label_dongle_version.Size = new System.Drawing.Size(244, 30);
            this.label_dongle_version.TabIndex = 65;
            this.label_dongle_version.Text = "Dongle Version:";
            this.label_dongle_version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_dg_target_version
            // 
            this.label_dg_target_version.BackColor = System.Drawing.Color.Transparent;
            this.label_dg_target_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_dg_target_version.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_dg_target_version.Location = new System.Drawing.Point(37, 540);
            this.label_dg_target_version.Name = "label_dg_target_version";
            this.label_dg_target_version.Size = new System.Drawing.Size(244, 30);
            this.label_dg_target_version.TabIndex = 66;
            this.label_dg_target_version.Text = "Latest Version:";
            this.label_dg_target_version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBarupdate
            // 
            this.progressBarupdate.BackColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.IsIndeterminate = false;
            this.progressBarupdate.Location = new System.Drawing.Point(35, 466);
            this.progressBarupdate.Margin = new System.Windows.Forms.Padding(0);
            this.progressBarupdate.Maximum = 100;
            this.progressBarupdate.Minimum = 0;
            this.progressBarupdate.Name = "progressBarupdate";
            this.progressBarupdate.ProgressBarBorderColor = System.Drawing.Color.Transparent;
            this.progressBarupdate.ProgressBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(214)))), ((int)(((byte)(44)))));
            this.progressBarupdate.ProgressFont = new System.Drawing.Font("Arial", 10F);
            this.progressBarupdate.Size = new System.Drawing.Size(651, 15);
            this.progressBarupdate.TabIndex = 72;
            this.progressBarupdate.Value = 0;
            this.progressBarupdate.Visible = false;
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("IxtelinF5", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.ForeColor = System.Drawing.Color.LightGray;
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(18, 7);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(268, 19);
            this.labelHeader.TabIndex = 75;
            this.labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.labelHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            // 
            // pictureBox_Close
            // 
            this.pictureBox_Close.BackColor = System.Drawing.Color.Black;
            this.pictureBox_Close.BackgroundImage = global::HammerHeadV3XCustomerFWU.Properties.Resources.Close;
            this.pictureBox_Close.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox_Close.Location = new System.Drawing.Point(671, 1);
            this.pictureBox_Close.Name = "pictureBox_Close";
            this.pictureBox_Close.Size = new System.Drawing.Size(48, 32);
            this.pictureBox_Close.TabIndex = 76;
            this.pictureBox_Close.TabStop = false;
            this.pictureBox_Close.Click += new System.EventHandler(this.pictureBox_Close_Click);
            this.pictureBox_Close.MouseEnter += new System.EventHandler(this.pictureBox_Close_MouseEnter);
            this.pictureBox_Close.MouseLeave += new System.EventHandler(this.pictureBox_Close_MouseLeave);
            // 
            // backgroundWorker_update_process
            // 
            this.backgroundWorker_update_process.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_update_process_DoWork);
            this.backgroundWorker_update_process.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_update_process_RunWorkerCompleted);
            // 
            // label_earbuds_version
            // 
            this.label_earbuds_version.BackColor = System.Drawing.Color.Transparent;
            this.label_earbuds_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_earbuds_version.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_earbuds_version.Location = new System.Drawing.Point(287, 505);
            this.label_earbuds_version.Name = "label_earbuds_version";
            this.label_earbuds_version.Size = new System.Drawing.Size(194, 30);
            this.label_earbuds_version.TabIndex = 77;
            this.label_earbuds_version.Text = "Current Version:";
            this.label_earbuds_version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_eb_target_version
            // 
            this.label_eb_target_version.BackColor = System.Drawing.Color.Transparent;
            this.label_eb_target_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_eb_target_version.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_eb_target_version.Location = new System.Drawing.Point(287, 540);
            this.label_eb_target_version.Name = "label_eb_target_version";
            this.label_eb_target_version.Size = new System.Drawing.Size(194, 30);
            this.label_eb_target_version.TabIndex = 78;
            this.label_eb_target_version.Text = "Latest Version:";
            this.label_eb_target_version.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timer_progress
            // 
            this.timer_progress.Tick += new System.EventHandler(this.timer_progress_Tick);
            // 
            // backgroundWorker_check_update_result
            // 
            this.backgroundWorker_check_update_result.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_check_update_result_DoWork);
            this.backgroundWorker_check_update_result.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_check_update_result_RunWorkerCompleted);
            // 
            // backgroundWorker_chargercase_update
            // 
            this.backgroundWorker_chargercase_update.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_chargercase_update_DoWork);
            this.backgroundWorker_chargercase_update.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_chargercase_update_RunWorkerCompleted);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.buttonCancel.BackgroundImage = global::HammerHeadV3XCustomerFWU.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.2F);
            this.buttonCancel.ForeColor = System.Drawing.Color.Black;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(491, 540);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.Size = new System.Drawing.Size(90, 28);
            this.buttonCancel.TabIndex = 62;
            this.buttonCancel.TabStop = false;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.AutoSize = true;
            this.buttonUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.buttonUpdate.BackgroundImage = global::HammerHeadV3XCustomerFWU.Properties.Resources.button_update_normal;
            this.buttonUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonUpdate.Cursor = System.Windows.Forms.Cursors.Default;
            this.buttonUpdate.EnabledSet = true;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.2F);
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonUpdate.Location = new System.Drawing.Point(604, 540);
            this.buttonUpdate.Margin = new System.Windows.Forms.Padding(0);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.ShowFocusRect = false;
            this.buttonUpdate.Size = new System.Drawing.Size(90, 28);
            this.buttonUpdate.TabIndex = 63;
            this.buttonUpdate.TabStop = false;
            this.buttonUpdate.Text = "UPDATE";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            this.buttonUpdate.MouseEnter += new System.EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonUpdate.MouseLeave += new System.EventHandler(this.buttonUpdate_MouseLeave);
            // 
            // backgroundWorker_check_earbuds_conn
            // 
            this.backgroundWorker_check_earbuds_conn.WorkerSupportsCancellation = true;
            this.backgroundWorker_check_earbuds_conn.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_check_earbuds_conn_DoWork);
            // 
            // backgroundWorker_case_switch_mode
            // 
            this.backgroundWorker_case_switch_mode.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_case_switch_mode_DoWork);
            // 
            // Form_Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::HammerHeadV3XCustomerFWU.Properties.Resources.Amelia_T3V3_updater__Screen_1;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(720, 600);
            this.Controls.Add(this.label_earbuds_version);
            this.Controls.Add(this.label_eb_target_version);
            this.Controls.Add(this.pictureBox_Close);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.progressBarupdate);
            this.Controls.Add(this.labelPrompt2);
            this.Controls.Add(this.labelStep1);
            this.Controls.Add(this.labelStep2);
            this.Controls.Add(this.labelPromptMessage);
            this.Controls.Add(this.labelUpdatefw);
            this.Controls.Add(this.labelUpdateprogress);
            this.Controls.Add(this.label_dongle_version);
            this.Controls.Add(this.label_dg_target_version);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonUpdate);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Main_FormClosing);
            this.Load += new System.EventHandler(this.Form_Main_Load);
            this.Shown += new System.EventHandler(this.Form_Main_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form_Main_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Close)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private CustomerFirmwareUpdater.MyButton buttonUpdate;
        private System.Windows.Forms.Label labelPrompt2;
        private System.Windows.Forms.Label labelStep1;
        private System.Windows.Forms.Label labelStep2;
        private System.Windows.Forms.Label labelPromptMessage;
        private System.Windows.Forms.Label labelUpdatefw;
        private System.Windows.Forms.Label labelUpdateprogress;
        private System.Windows.Forms.Label label_dongle_version;
        private System.Windows.Forms.Label label_dg_target_version;
        private CustomProgressBar.CustomProgressBar progressBarupdate;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.PictureBox pictureBox_Close;
        private System.ComponentModel.BackgroundWorker backgroundWorker_update_process;
        private System.Windows.Forms.Label label_earbuds_version;
        private System.Windows.Forms.Label label_eb_target_version;
        private System.Windows.Forms.Timer timer_progress;
        private System.ComponentModel.BackgroundWorker backgroundWorker_check_update_result;
        private System.ComponentModel.BackgroundWorker backgroundWorker_chargercase_update;
        private System.ComponentModel.BackgroundWorker backgroundWorker_check_earbuds_conn;
        private System.ComponentModel.BackgroundWorker backgroundWorker_case_switch_mode;
    }
}
