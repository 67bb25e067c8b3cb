/*
 * Runs a two-stage firmware update wizard in one borderless window. Stage 0 flashes the earbuds
 * and/or the dongle over HID; stage 1 switches the linked charging case into upgrade mode, flashes
 * it and verifies it. Device arrivals and removals reach DevListener_RaiseDeviceEvent through
 * WndProc and decide when version checks run, and those checks set the is_*_required_updated flags
 * that OnStartUpdatingProcess reads. Long work runs on BackgroundWorkers that start one another
 * from their RunWorkerCompleted handlers, while timer_progress reads a percentage string from a
 * named shared-memory block. Guard flags such as is_dongle_earbuds_updating and
 * is_in_switching_case_mode are shared by the workers and the device handler, and they stop device
 * events from resetting the screen mid-operation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.IO.Pipes;

using MelriZa;
using static MelriZa.Common;

namespace HammerHeadV3XCustomerFWU
{
    public partial class Form_Main : Form
    {
        /// <summary>
        /// Shortcut to the shared Common.Info, which supplies the VID/PID hex strings, firmware
        /// file paths and target versions used throughout this class.
        /// </summary>
        MelriZa.Info Info { get { return Common.Info; } }
        /// <summary>
        /// Raises DevListener_RaiseDeviceEvent for the two VID/PID pairs registered in
        /// Form_Main_Load. It only sees the window messages that WndProc passes to it.
        /// </summary>
        DeviceListener devListener = new DeviceListener();
        IntPtr mDevHandle = IntPtr.Zero;

        /// <summary>
        /// Built in Form_Main_Load from Info's hex strings. Each device event is compared with
        /// these to tell the dongle from the charging case.
        /// </summary>
        VidPid dgVidPid;
        VidPid csVidPid;

        /// <summary>
        /// Milliseconds to wait after an arrival before opening the device, giving it time to
        /// finish enumerating.
        /// </summary>
        int delayforcheckdev = 800;
        /// <summary>
        /// Set by backgroundWorker_update_process_DoWork and cleared by InitializeControlDatas,
        /// OnUpdatingException and the result check. While it is true, device events are ignored.
        /// </summary>
        bool is_dongle_earbuds_updating = false;
        bool is_charging_case_updating = false;
        /// <summary>
        /// Each of these three flags is true when that device's current version is below its
        /// target, as decided by OnCompareVersion.
        /// </summary>
        bool is_dongle_required_updated = false;
        bool is_earbuds_required_updated = false;
        bool is_case_required_updated = false;
        /// <summary>
        /// Handles and mapped views of the two named shared-memory blocks created in
        /// Form_Main_Load. m_pDataMem carries the progress text that timer_progress_Tick reads. A
        /// handle is reset to zero when its view cannot be mapped.
        /// </summary>
        IntPtr m_hMem = IntPtr.Zero;
        IntPtr m_hDataMem = IntPtr.Zero;
        IntPtr m_pMem;
        IntPtr m_pDataMem;
        /// <summary>
        /// Device targeted by the current flash: 0 for the dongle, 1 for the earbuds, 3 for the
        /// charging case. It chooses the native call in the update worker, the success code and the
        /// progress formula.
        /// </summary>
        int m_nDeviceIndex;
        /// <summary>
        /// Number of earbud flashes started: 1 while the left earbud is written, 2 for the right.
        /// It is incremented before the native call, so the progress formula sees 1 during the
        /// first flash.
        /// </summary>
        int m_nEarbudsUpdateCounter = 0;
        /// <summary>
        /// Keeps backgroundWorker_check_earbuds_conn polling. Clearing it from the device handler
        /// ends that loop.
        /// </summary>
        bool is_checking_earbuds_connection = false;
        /// <summary>
        /// Last raw percentage read from shared memory. It is used to skip repeated readings and to
        /// spot the drop from 100 to 0 that starts the second phase of an earbud flash.
        /// </summary>
        int m_nUpdatingLastProgress = 0;
        /// <summary>
        /// 0 during the dongle/earbuds stage and 1 during the charging-case stage. It picks the
        /// screen layout in InitializeControlDatas and the branch in OnStartUpdatingProcess.
        /// </summary>
        int m_nDeviceUpdateStep = 0;
        /// <summary>
        /// True while backgroundWorker_case_switch_mode sits between sending the switch command and
        /// reading the case version, so device events cannot restart the step.
        /// </summary>
        bool is_in_switching_case_mode = false;
        /// <summary>
        /// Set once the case step finds the case current and switches it back to dongle mode; the
        /// unit's arrivals and removals that follow no longer restart the step.
        /// </summary>
        bool is_case_already_updated = false;

        /// <summary>
        /// Holds an event only for the duration of WaitForCaseReboot, so the device handler can
        /// signal the case's removal. Otherwise it is null and the handler's ?.Set() does nothing.
        /// </summary>
        ManualResetEventSlim _caseRebootRemoved;
        /// <summary>
        /// Time limits in milliseconds for the post-upgrade waits: seeing the removal edge, getting
        /// the case reachable, and reading back the target version. ProbeIntervalMs is the pause
        /// between probes.
        /// </summary>
        const int CaseRebootRemoveTimeoutMs = 15000;
        const int ProbeIntervalMs = 300;
        const int SwitchToCaseTotalTimeoutMs = 30000;
        const int VerifyCaseVersionTotalTimeoutMs = 30000;

        /// <summary>
        /// Buffers passed to ActHID_IniDev when the dongle is prepared for flashing.
        /// </summary>
        byte[] report_ids = new byte[20];
        byte[] report_nums = new byte[1];
        /// <summary>
        /// m_bVoicePromptUpdating marks the second phase of the current earbud flash for the
        /// progress formula. m_bSwitchEarbud is raised when moving from the left to the right
        /// earbud, so one stale reading of 100 is absorbed.
        /// </summary>
        bool m_bVoicePromptUpdating = false;
        bool m_bSwitchEarbud = false;

        /// <summary>
        /// Report id that EnterCaseMode passes to OpenCCDeviceEx.
        /// </summary>
        const byte CaseModeReportId = 65;
        /// <summary>
        /// Mouse position at the last press, in the pressed control's coordinates. It is used to
        /// drag the borderless window.
        /// </summary>
        Point lastPoint;

        public Form_Main()
        {
            InitializeComponent();

            // Called after InitializeComponent so that the controls it attaches to already exist.
            Logger.AttachControlLoggers(this);
        }

        private void Form_Main_Load(object sender, EventArgs e)
        {
            // Extra double-buffering styles reduce flicker when the transparent labels repaint
            // over the stretched background image.
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // The product name is upper-cased and inserted into the localized title. The same text
            // becomes the window caption and the header label, and the retry MessageBox uses it as
            // its title.
            labelHeader.Text = this.Text = string.Format(HammerHeadV3XCustomerFWU.Localization.ResourceStr.Title, Common.Info.product_name.ToUpper());
            labelHeader.ForeColor = Common.greendarktheme;

            if (Common.fordummy)
            {
                labelHeader.Text += " (DUMMY)";
            }

            dgVidPid = new VidPid(Info.dongle_vid, Info.dongle_pid);
            csVidPid = new VidPid(Info.chargingcase_vid, Info.chargingcase_pid);

            // The handler is attached and both pairs are registered before Start, which takes this
            // window's handle. From then on WndProc forwards every message to the listener.
            devListener.RaiseDeviceEvent += DevListener_RaiseDeviceEvent;
            devListener.AddDevice(dgVidPid);
            devListener.AddDevice(csVidPid);
            devListener.Start(this.Handle);

            // Draws the step-0 screen before any device is checked, because m_nDeviceUpdateStep
            // starts at 0.
            InitializeControlDatas();

            // Passing -1 as the file handle creates a 128-byte mapping backed by the paging file
            // rather than a disk file. It is named so that other code opening the same name shares
            // the block.
            m_hMem = ActionsCommandLib.CreateFileMapping(-1, IntPtr.Zero, ActionsCommandLib.FileMapProtection.PageReadWrite, 0, 128, "ACTIONS_EXE_HID");
            if (m_hMem != IntPtr.Zero)
            {
                // A length of 0 maps the whole section. If mapping fails, the error is logged and
                // the handle is closed and zeroed so that the block is not left half set up.
                m_pMem = ActionsCommandLib.MapViewOfFile(m_hMem, ActionsCommandLib.FileMapAccess.FileMapAllAccess, 0, 0, 0);
                if (m_pMem == IntPtr.Zero)
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    MelriZa.Common._logger.Error("MapViewOfFile failed: " + errorCode.ToString());
                    ActionsCommandLib.CloseHandle(m_hMem);
                    m_hMem = IntPtr.Zero;
                }
            }

            // Second block of the same size. timer_progress_Tick reads it as ANSI text holding the
            // flashing percentage.
            m_hDataMem = ActionsCommandLib.CreateFileMapping(-1, IntPtr.Zero, ActionsCommandLib.FileMapProtection.PageReadWrite, 0, 128, "ACTIONS_EXE_HID_DATA_MEMERY");
            if (m_hDataMem != IntPtr.Zero)
            {
                m_pDataMem = ActionsCommandLib.MapViewOfFile(m_hDataMem, ActionsCommandLib.FileMapAccess.FileMapAllAccess, 0, 0, 0);
                if (m_pDataMem == IntPtr.Zero)
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    MelriZa.Common._logger.Error("MapViewOfFile failed: " + errorCode.ToString());
                    ActionsCommandLib.CloseHandle(m_hDataMem);
                    m_hDataMem = IntPtr.Zero;
                }
            }

            // Covers a dongle that was plugged in before the window loaded, since no arrival event
            // would come for it.
            CheckDeviceIsRequiredupdated();
        }

        protected override void WndProc(ref Message m)
        {
            // Lets the listener inspect device-change messages before normal handling; without
            // this call no device events are raised.
            devListener.Process(ref m);

            base.WndProc(ref m);
        }

        private void DevListener_RaiseDeviceEvent(object sender, DeviceListenerEvent e)
        {
            Common._logger.Info("DeviceListener_RaiseDeviceEvent: VID-" + e.GetVidPid().GetVID().ToString() + " PID-" + e.GetVidPid().GetPID().ToString() + " Connection:" + e.IsConnected().ToString());
            System.Console.WriteLine("DeviceListener_RaiseDeviceEvent: VID-" + e.GetVidPid().GetVID().ToString() + " PID-" + e.GetVidPid().GetPID().ToString() + " Connection:" + e.IsConnected().ToString());

            // Signalled before the guard below, so a case removal still wakes WaitForCaseReboot
            // while is_charging_case_updating is true.
            if (e.GetVidPid() == csVidPid && !e.IsConnected())
            {
                _caseRebootRemoved?.Set();
            }

            // While flashing or switching modes, or once the case is found current, arrival and
            // removal events are ignored. This keeps them from resetting the UI or starting a
            // second check.
            if (is_dongle_earbuds_updating || is_charging_case_updating || is_in_switching_case_mode || is_case_already_updated)
            {
                return;
            }

            // Dongle events count only in step 0. An arrival waits delayforcheckdev and then reads
            // the dongle version; a removal stops the earbud polling loop and resets the screen.
            if (e.GetVidPid() == dgVidPid && m_nDeviceUpdateStep == 0)
            {
                if (e.IsConnected())
                {
                    Thread.Sleep(delayforcheckdev);
                    CheckDeviceIsRequiredupdated();
                }
                else
                {
                    is_checking_earbuds_connection = false;
                    InitializeControlDatas();
                }
            }
            
            // In step 1, the arrival of either device restarts the switch into case upgrade mode.
            // The IsBusy check keeps a second switch worker from starting.
            if (e.GetVidPid() == csVidPid || e.GetVidPid() == dgVidPid)
            {
                if (m_nDeviceUpdateStep == 1 && e.IsConnected())
                {
                    Thread.Sleep(delayforcheckdev);
                    OnUpdateLabelText(labelStep1, HammerHeadV3XCustomerFWU.Localization.ResourceStr.connectchargingcase, 0);
                    labelPromptMessage.Visible = true;
                    if (!backgroundWorker_case_switch_mode.IsBusy) { backgroundWorker_case_switch_mode.RunWorkerAsync(); }
                }
            }
            // Removing the case in step 1 resets to the step-1 screen, then redraws labelStep1 in
            // green with the prompt hidden, asking for the case again.
            if (e.GetVidPid() == csVidPid && m_nDeviceUpdateStep == 1 && !e.IsConnected())
            {
                InitializeControlDatas();
                labelStep1.Visible = true;
                OnUpdateLabelText(labelStep1, HammerHeadV3XCustomerFWU.Localization.ResourceStr.connectchargingcase, 1);
                labelPromptMessage.Visible = false;
            }
        }

        private void InitializeControlDatas()
        {
            // Both steps share this reset: default cursor, progress widgets and version labels
            // cleared and hidden, Cancel enabled, and Update disabled with its disabled image.
            this.Cursor = System.Windows.Forms.Cursors.Default;

            // Step 0 shows both instructions in green; step 1 shows only the case instruction in
            // gray plus a prompt. m_nDeviceUpdateStep itself is not changed here, so a Retry stays
            // on the same step.
            if (m_nDeviceUpdateStep == 0)
            {
                this.BackgroundImage = Properties.Resources.Amelia_T3V3_updater__Screen_1;
                labelStep1.Visible = true;
                labelStep2.Visible = true;
                OnUpdateLabelText(labelStep1, HammerHeadV3XCustomerFWU.Localization.ResourceStr.connectchargingcase, 1);
                OnUpdateLabelText(labelStep2, HammerHeadV3XCustomerFWU.Localization.ResourceStr.connectearbudstodongle, 1);
                OnUpdateLabelText(labelPromptMessage, string.Empty, 1);
                labelPromptMessage.Visible = false;
            }
            else if (m_nDeviceUpdateStep == 1)
            {
                this.BackgroundImage = Properties.Resources.step1;
                labelStep1.Visible = true;
                OnUpdateLabelText(labelStep1, HammerHeadV3XCustomerFWU.Localization.ResourceStr.connectchargingcase, 0);
                labelStep2.Visible = false;
                labelPromptMessage.Visible = true;
                labelPrompt2.Visible = false;
                OnUpdateLabelText(labelPromptMessage, HammerHeadV3XCustomerFWU.Localization.ResourceStr.chargingcaseisconn, 1);
            }
            
            OnUpdateLabelText(labelPrompt2, string.Empty, 1);
            OnUpdateLabelText(labelUpdatefw, string.Empty, 1);
            OnUpdateLabelText(labelUpdateprogress, string.Empty, 1);

            labelPrompt2.Visible = false;
            labelUpdatefw.Visible = false;
            labelUpdateprogress.Visible = false;
            progressBarupdate.Value = 0;
            progressBarupdate.Visible = false;

            label_dongle_version.Visible = false;
            label_dg_target_version.Visible = false;
            label_earbuds_version.Visible = false;
            label_eb_target_version.Visible = false;
            OnUpdateLabelText(label_dongle_version, string.Empty, 1);
            OnUpdateLabelText(label_dg_target_version, string.Empty, 1);
            OnUpdateLabelText(label_earbuds_version, string.Empty, 1);
            OnUpdateLabelText(label_eb_target_version, string.Empty, 1);

            buttonCancel.Enabled = true;
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;
            buttonCancel.Text = HammerHeadV3XCustomerFWU.Localization.ResourceStr.cancel;
            buttonUpdate.Text = HammerHeadV3XCustomerFWU.Localization.ResourceStr.update;
            buttonUpdate.Enabled = false;
            buttonUpdate.ForeColor = MelriZa.Common.btnfontcolor;

            // Clearing these flags lets device events be handled again.
            is_dongle_earbuds_updating = false;
            is_charging_case_updating = false;
        }

        /// <summary>
        /// Posts the change with BeginInvoke so it can be called from worker threads, which means
        /// the text and color change after the caller has moved on. A state of 0 gives light gray,
        /// 1 gives the green theme color, and any other value gives silver.
        /// </summary>
        private void OnUpdateLabelText(Label lab, string text, int state)
        {
            this.BeginInvoke(new Action(() =>
            {
                lab.Text = text;
                if (state == 0)
                {
                    lab.ForeColor = MelriZa.Common.lightgray;
                }
                else if (state == 1)
                {
                    lab.ForeColor = MelriZa.Common.greendarktheme;
                }
                else
                {
                    lab.ForeColor = Color.Silver;
                }
            }));
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // The button text decides the action: the update text starts flashing for the current
            // step, and the next text moves from step 0 to the case step. Both texts come from the
            // same resource strings that set them, so the comparison follows the current
            // localization.
            if (buttonUpdate.Text == HammerHeadV3XCustomerFWU.Localization.ResourceStr.update)
            {
                labelUpdatefw.Visible = true;
                labelUpdateprogress.Visible = true;
                progressBarupdate.Visible = true;
                labelPromptMessage.Visible = true;

                OnUpdateLabelText(labelPromptMessage, HammerHeadV3XCustomerFWU.Localization.ResourceStr.Nounplug, 1);
                OnUpdateLabelText(labelUpdatefw, HammerHeadV3XCustomerFWU.Localization.ResourceStr.updatefw, 0);
                OnUpdateLabelText(labelUpdateprogress, "0%", 0);

                // Both buttons are disabled so the flash cannot be started twice or cancelled
                // midway.
                buttonCancel.Enabled = false;
                buttonCancel.BackgroundImage = Properties.Resources.button_cancel_disabled;
                buttonUpdate.Enabled = false;
                buttonUpdate.BackgroundImage = Properties.Resources.button_update_disabled;

                OnStartUpdatingProcess();
            }
            else if (buttonUpdate.Text == HammerHeadV3XCustomerFWU.Localization.ResourceStr.next)
            {
                // Moving to step 1 redraws the screen and starts switching the case into upgrade
                // mode at once.
                m_nDeviceUpdateStep = 1;
                InitializeControlDatas();
                if (!backgroundWorker_case_switch_mode.IsBusy) { backgroundWorker_case_switch_mode.RunWorkerAsync(); }
            }
        }

        /// <summary>
        /// Returns true when an update is needed, that is, when curr_ver is lower than target_ver.
        /// Example: "1.2.3" against "1.3.0" gives true, while "1.3.0" against "1.3.0" gives false.
        /// Strings that System.Version cannot parse throw.
        /// </summary>
        private bool OnCompareVersion(string curr_ver, string target_ver)
        {
            Version ver1 = new Version(curr_ver);
            Version ver2 = new Version(target_ver);

            if (ver1 >= ver2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares with System.Version, so "1.10.0" counts as higher than "1.9.0". Example:
        /// "1.4.0" and "1.3.9" return "1.3.9"; equal values return ver1.
        /// </summary>
        private string OnChooseLowestVersion(string ver1, string ver2)
        {
            Version ver1_tmp = new Version(ver1);
            Version ver2_tmp = new Version(ver2);

            if (ver1_tmp <= ver2_tmp)
            {
                return ver1;
            }

            return ver2;
        }

        /// <summary>
        /// Reads one device's version and sets the matching required flag: the case through
        /// ActionsCommandLib when bCase is true, otherwise the dongle through RzCPLib. It runs on
        /// the UI thread from Load and from device events, and on a worker thread from
        /// backgroundWorker_case_switch_mode, so control changes go through Invoke or BeginInvoke.
        /// Any exception, including an unparsable version, is caught and written to the console.
        /// </summary>
        private void CheckDeviceIsRequiredupdated(bool bCase = false)
        {
            Logger.logExpressionEx((Form_Main x) => x.CheckDeviceIsRequiredupdated(bCase), 1);

            string device_current_ver = string.Empty;

            try
            {
                if (bCase)
                {
                    ushort dev_vid = Convert.ToUInt16(Info.chargingcase_vid, 16);
                    ushort dev_pid = Convert.ToUInt16(Info.chargingcase_pid, 16);
                    IntPtr hDev = ActionsCommandLib.OpenCCDevice(dev_vid, dev_pid);
                    System.Console.WriteLine("OpenCCDevice handle: " + hDev.ToString());
                    // If the case cannot be opened or its version cannot be read, the method
                    // returns without changing the flag or the screen.
                    if (hDev == IntPtr.Zero) { return; }

                    Byte[] version = new Byte[4];
                    bool ret = ActionsCommandLib.getChargingCaseFirmwareVersion(hDev, version, 4);
                    if (!ret)
                    {
                        ActionsCommandLib.CloseCCDevice(hDev);
                        return;
                    }

                    // Only the first three of the four bytes form the version; for example, bytes
                    // 1, 2, 3 give "1.2.3".
                    device_current_ver = string.Format("{0:D}.{1:D}.{2:D}", version[0], version[1], version[2]);
                    ActionsCommandLib.CloseCCDevice(hDev);

                    is_case_required_updated = OnCompareVersion(device_current_ver, Info.chargingcase_target_version);

                    // In step 1 the dongle-version labels are reused to show the case's current
                    // and target versions.
                    OnUpdateLabelText(label_dongle_version, Localization.ResourceStr.hyperspeedcasever + " " + device_current_ver, 0);
                    this.BeginInvoke(new Action(() =>
                    {
                        label_dongle_version.Visible = true;
                        label_dg_target_version.Visible = true;
                        labelPromptMessage.Visible = true;
                        OnUpdateLabelText(labelStep1, HammerHeadV3XCustomerFWU.Localization.ResourceStr.connectchargingcase, 0);

                        // A case below its target enables Update with the update text. A case at
                        // or above its target is marked is_case_already_updated and switched back
                        // to dongle mode, after which device events are ignored.
                        if (is_case_required_updated)
                        {
                            buttonUpdate.Text = HammerHeadV3XCustomerFWU.Localization.ResourceStr.update;
                            buttonUpdate.Enabled = true;
                            buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
                            OnUpdateLabelText(labelPromptMessage, HammerHeadV3XCustomerFWU.Localization.ResourceStr.anupdaterequired, 1);
                        }
                        else
                        {
                            OnUpdateLabelText(labelPromptMessage, HammerHeadV3XCustomerFWU.Localization.ResourceStr.noupdaterequiredex, 0);
                            is_case_already_updated = true;
                            LeaveCaseMode();
                        }
                    }));
                    OnUpdateLabelText(label_dg_target_version, Localization.ResourceStr.newver + " " + Info.chargingcase_target_version, is_case_required_updated ? 1 : 0);
                }
                else
                {
                    // These protocol settings are applied before each RzCPLib open in this class,
                    // always with the same three values.
                    RzCPLib.setProtocolGlobalSettings(2, 64, false);

                    ushort dev_vid = Convert.ToUInt16(Info.dongle_vid, 16);
                    ushort dev_pid = Convert.ToUInt16(Info.dongle_pid, 16);
                    IntPtr hDev = RzCPLib.openDevice(dev_vid, dev_pid);
                    if (hDev == IntPtr.Zero) { return; }

                    Byte[] version = new Byte[4];
                    RzCPLib.setTransactionId(0xe0); // read dongle firmware version
                    // Every RzCPLib call in this class treats a return of 2 as success. Any other
                    // value closes the handle here and leaves the flags unchanged.
                    if (RzCPLib.getDeviceFirmwareVersion(hDev, version, 4) != 2)
                    {
                        RzCPLib.closeDevice(hDev);
                        return;
                    }
                    device_current_ver = string.Format("{0:D}.{1:D}.{2:D}", version[0], version[1], version[2]);

                    // Invoke runs synchronously, so labelStep1 is grayed before the version label
                    // update is posted.
                    this.Invoke(new Action(() =>
                    {
                        labelStep1.ForeColor = MelriZa.Common.lightgray;
                    }));

                    OnUpdateLabelText(label_dongle_version, Localization.ResourceStr.chargecaseversion + " " + device_current_ver, 0);
                    is_dongle_required_updated = OnCompareVersion(device_current_ver, Info.dongle_target_version);

                    RzCPLib.closeDevice(hDev);

                    // The earbud polling worker starts once per dongle arrival. The flag stays
                    // true until the worker finds both earbuds or the dongle is removed.
                    if (!is_checking_earbuds_connection)
                    {
                        is_checking_earbuds_connection = true;
                        if (!backgroundWorker_check_earbuds_conn.IsBusy) { backgroundWorker_check_earbuds_conn.RunWorkerAsync(); }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Stops device notifications, then unmaps and closes both shared-memory blocks.
        /// </summary>
        private void Form_Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            devListener.Stop();
            ActionsCommandLib.UnmapViewOfFile(m_pMem);
            ActionsCommandLib.CloseHandle(m_hMem);
            ActionsCommandLib.UnmapViewOfFile(m_pDataMem);
            ActionsCommandLib.CloseHandle(m_hDataMem);
        }

        /// <summary>
        /// Shared failure path for the three flashes and the case switch. Retry redraws the current
        /// step's screen so the user can press Update again; Cancel closes the window with Close as
        /// the next page.
        /// </summary>
        private void OnUpdatingException()
        {
            is_dongle_earbuds_updating = false;
            is_charging_case_updating = false;

            if (MessageBox.Show(HammerHeadV3XCustomerFWU.Localization.ResourceStr.updatefail, labelHeader.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Retry)
            {
                InitializeControlDatas();
            }
            else
            {
                Common.NextPage = PageIndex.Close;
                Close();
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
            Thread.Sleep(200);
        }

        private void OnStartUpdatingProcess()
        {
            Logger.logExpressionEx((Form_Main x) => x.OnStartUpdatingProcess(), 1);

            // Stage 0 flashes only when the dongle, the earbuds or both are out of date. The
            // earbuds go first when they need it (index 1); otherwise only the dongle is flashed
            // (index 0).
            if ((m_nDeviceUpdateStep == 0) && (is_dongle_required_updated || is_earbuds_required_updated))
            {
                Common._logger.Info("Starting to update Dongle/Earbuds FW.");

                    m_nDeviceIndex = Convert.ToInt32(is_earbuds_required_updated);

                // Counters and phase flags are reset so the progress formula starts from 0 for
                // this run.
                m_nEarbudsUpdateCounter = 0;
                m_nUpdatingLastProgress = 0;
                m_bVoicePromptUpdating = false;

                ushort vid = Convert.ToUInt16(Info.dongle_vid, 16);
                ushort pid = Convert.ToUInt16(Info.dongle_pid, 16);

                // ActHID_IniDev prepares the dongle for flashing. Zero or a negative result is a
                // failure and goes straight to the retry box before any worker starts.
                int ret = ActionsCommandLib.ActHID_IniDev(vid, pid, report_ids, report_nums);
                System.Console.WriteLine(Marshal.PtrToStringAnsi(m_pMem));
                if (ret <= 0)
                {
                    Common._logger.Error("Failed to initialize device for updating. Return value: " + ret.ToString());
                    OnUpdatingException();
                    return;
                }

                // Polls the shared progress text every 500 ms. The timer keeps running across the
                // left, right and dongle flashes.
                timer_progress.Interval = 500;
                timer_progress.Enabled = true;
                timer_progress.Start();

                if (!backgroundWorker_update_process.IsBusy) { backgroundWorker_update_process.RunWorkerAsync(); }
            }
            else if ((m_nDeviceUpdateStep == 1) && is_case_required_updated)
            {
                // Index 3 marks the case flash. Setting the flag here makes device events ignored
                // until the case worker completes.
                m_nDeviceIndex = 3;
                Common._logger.Info("Starting to update Charging Case FW.");
                is_charging_case_updating = true;
                if (!backgroundWorker_chargercase_update.IsBusy) { backgroundWorker_chargercase_update.RunWorkerAsync(); }
            }
        }
        
        /// <summary>
        /// Runs one flash per call; RunWorkerCompleted starts the next one. ret starts at a value
        /// that matches neither success code, so a thrown exception still ends as a failure result.
        /// </summary>
        private void backgroundWorker_update_process_DoWork(object sender, DoWorkEventArgs e)
        {
            Common._logger.Info("Updating process started.");
            is_dongle_earbuds_updating = true;
            int ret = 555;
            DateTime start = DateTime.Now;

            try
            {
                // Short pause before any flash in a run that includes the earbuds.
                if (is_earbuds_required_updated) { ActionsCommandLib.Delay(300); }

                if (m_nDeviceIndex == 0)
                {
                    // A dongle flash that follows two earbud flashes waits 2 s more before
                    // starting.
                    if (m_nEarbudsUpdateCounter >= 2) { ActionsCommandLib.Delay(2000); }
                    ret = ActionsCommandLib.ActHID_DownFW(Info.dongle_temp_fw_path, m_nDeviceIndex);
                }
                else if (m_nDeviceIndex == 1)
                {
                    // Before the right earbud (counter already 1), the timer is paused on the UI
                    // thread, the stale-reading flag is raised and the progress state is reset,
                    // then polling resumes.
                    if (m_nEarbudsUpdateCounter == 1)
                    {
                        this.Invoke(new Action(() =>
                        {
                            timer_progress.Stop();
                            m_bSwitchEarbud = true;
                            ActionsCommandLib.Delay(5000);
                            m_nUpdatingLastProgress = 0;
                            m_bVoicePromptUpdating = false;
                            timer_progress.Start();
                        }));
                    }

                    uint port = 3;
                    m_nEarbudsUpdateCounter += 1;
                    ret = ActionsCommandLib.ActHID_UpdateFirmwareHybrid(Info.earbuds_temp_fw_path, m_nDeviceIndex, port, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                Common._logger.Error("Updating process encountered an exception: " + ex.Message);
                System.Console.WriteLine(ex.Message);
                e.Result = false;
            }

            TimeSpan duration = DateTime.Now - start;
            double total = duration.TotalSeconds;

            // Success codes differ: the dongle download reports 1 and the earbud hybrid update
            // reports 0. The counter chooses between the left and right log lines.
            if (m_nDeviceIndex == 0)
            {
                if (ret == 1)
                {
                    System.Console.WriteLine(String.Format("Dongle Transferred Success.({0:f}s)", total));
                    Common._logger.Info("Dongle FW update successful.");
                    e.Result = true;
                }
                else
                {
                    System.Console.WriteLine(String.Format("FW Update Failed. Error Code: {0:D}.({1:f}s)", ret, total));
                    Common._logger.Error(String.Format("FW update failed. Error Code:{0}.", ret));
                    e.Result = false;
                }
            }
            else if (m_nDeviceIndex == 1)
            {
                if (ret == 0)
                {
                    if (m_nEarbudsUpdateCounter == 1)
                    {
                        System.Console.WriteLine(String.Format("Left Earbud Transferred Success.({0:f}s)", total));
                        Common._logger.Info("Left Earbud FW update successful.");
                    }
                    else if (m_nEarbudsUpdateCounter == 2)
                    {
                        System.Console.WriteLine(String.Format("Right Earbud Transferred Success.({0:f}s)", total));
                        Common._logger.Info("Right Earbud FW update successful.");
                    }
                    e.Result = true;
                }
                else
                {
                    System.Console.WriteLine(String.Format("FW Update Failed. Error Code: {0:D}.({1:f}s)", ret, total));
                    Common._logger.Error(String.Format("FW update failed. Error Code:{0}.", ret));
                    e.Result = false;
                }
            }
            else
            {
                System.Console.WriteLine(String.Format("FW Update Failed. Error Code: {0:D}.({1:f}s)", ret, total));
                Common._logger.Error(String.Format("FW update failed. Error Code:{0}.", ret));
                e.Result = false;
            }
        }

        /// <summary>
        /// Reads the shared progress text on each tick and maps the raw 0–100 value of the current
        /// flash onto a single bar for the whole run. Strings that do not start with a digit are
        /// only logged.
        /// </summary>
        private void timer_progress_Tick(object sender, EventArgs e)
        {
            int progress;
            string str = Marshal.PtrToStringAnsi(m_pDataMem);
            System.Console.WriteLine(str);
            // 创建正则表达式，匹配以数字开头的字符串
            Regex regex = new Regex(@"^[0-9]");

            if (regex.IsMatch(str))
            {
                double val = double.Parse(str);
                // Raw values above 100 are capped, then truncated to int; for example, "57.8"
                // becomes 57.
                if (val > 100.0) { val = 100.0; }
                progress = (int)(val);

                // The first 100 seen after switching earbuds is stored as the last value without
                // moving the bar, and the switch flag drops.
                if (m_bSwitchEarbud && progress == 100)
                {
                    m_nUpdatingLastProgress = 100;
                    m_bSwitchEarbud = false;
                    return;
                }

                // Unchanged readings skip the redraw. A fall from 100 to 0 during an earbud flash
                // starts its second phase, which fills the second half of that earbud's share.
                if (progress == m_nUpdatingLastProgress) { return; }
                if (m_nDeviceIndex == 1 && m_nUpdatingLastProgress == 100 && progress == 0) { m_bVoicePromptUpdating = true; }
                m_nUpdatingLastProgress = progress;

                // With the dongle and the earbuds both out of date, each earbud gets 33 points
                // (two phases of 17 and 16) and the dongle gets the last third. Example: right
                // earbud (counter 2) in its second phase at raw 60 gives 33 + 17 + 10 = 60; the
                // dongle at raw 60 gives 67 + 20 = 87.
                if (is_dongle_required_updated && is_dongle_earbuds_updating && is_earbuds_required_updated)
                {
                    if (m_nDeviceIndex == 1)
                    {
                        if (m_bVoicePromptUpdating)
                        {
                            progress = (m_nEarbudsUpdateCounter - 1) * 33 + 17 + progress / 6;
                        }
                        else
                        {
                            progress = (m_nEarbudsUpdateCounter - 1) * 33 + progress / 6;
                        }
                    }
                    else if (m_nDeviceIndex == 0)
                    {
                        progress = 67 + progress / 3;
                    }
                }
                else if (!is_dongle_required_updated && is_dongle_earbuds_updating && is_earbuds_required_updated && m_nDeviceIndex == 1)
                {
                    if (m_bVoicePromptUpdating)
                    {
                        progress = (m_nEarbudsUpdateCounter - 1) * 50 + 25 + progress / 4;
                    }
                    else
                    {
                        progress = (m_nEarbudsUpdateCounter - 1) * 50 + progress / 4;
                    }
                }

                // Capped at 99 so the bar does not reach 100 before the result has been verified.
                if (progress >= 100) { progress = 99; }

                this.BeginInvoke(new Action(() =>
                {
                    System.Console.WriteLine(String.Format("Updating progress: {0}%. Earbuds updating counter: {1}.", progress, m_nEarbudsUpdateCounter));
                    progressBarupdate.Value = progress;
                    labelUpdateprogress.Text = progress + "%";

                }));
            }
            else
            {
                System.Console.WriteLine("Progress string is not a number: " + str);
            }
        }

        /// <summary>
        /// Chains the stage-0 flashes: left earbud, right earbud, then the dongle if it needs it,
        /// and finally the read-back check. Any failure stops the timer and shows the retry box.
        /// </summary>
        private void backgroundWorker_update_process_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!Convert.ToBoolean(e.Result))
            {
                timer_progress.Enabled = false;
                timer_progress.Stop();
                m_nUpdatingLastProgress = 0;
                OnUpdatingException();
            }
            else
            {
                // After the dongle flash, or after the right earbud when the dongle is current,
                // the timer stops and verification begins.
                if (m_nDeviceIndex == 0)
                {
                    timer_progress.Enabled = false;
                    timer_progress.Stop();

                    System.Console.WriteLine("Starting to check dongle update result.");
                    if (!backgroundWorker_check_update_result.IsBusy) { backgroundWorker_check_update_result.RunWorkerAsync(); }
                }
                else if (m_nDeviceIndex == 1)
                {
                    if (m_nEarbudsUpdateCounter >= 2)
                    {
                        if (is_dongle_required_updated)
                        {
                            // Switching the index to 0 makes the next DoWork call the dongle
                            // download.
                            m_nDeviceIndex = 0;
                            Common._logger.Info("Starting to update Dongle FW.");

                            System.Console.WriteLine("Starting to update Dongle FW.");
                            if (!backgroundWorker_update_process.IsBusy) { backgroundWorker_update_process.RunWorkerAsync(); }
                        }
                        else
                        {
                            timer_progress.Enabled = false;
                            timer_progress.Stop();

                            System.Console.WriteLine("Starting to check earbuds update result.");
                            if (!backgroundWorker_check_update_result.IsBusy) { backgroundWorker_check_update_result.RunWorkerAsync(); }
                        }
                    }
                    else
                    {
                        // A counter below 2 means only the left earbud is done, so the same worker
                        // runs again for the right one.
                        Common._logger.Info("Starting to update Right Earbud FW.");
                        System.Console.WriteLine("Starting to update Right Earbud FW.");
                        if (!backgroundWorker_update_process.IsBusy) { backgroundWorker_update_process.RunWorkerAsync(); }
                    }
                }
            }
        }

        /// <summary>
        /// Verifies the whole stage by reading versions back: the dongle must be at or above its
        /// target, both earbuds must be connected, and the lower earbud version must be at or above
        /// its target. Every failed step closes the handle and retries after 1 s. Retries run for
        /// up to 51 rounds after a first 3 s wait.
        /// </summary>
        private void backgroundWorker_check_update_result_DoWork(object sender, DoWorkEventArgs e)
        {
            m_nUpdatingLastProgress = 0;
            ActionsCommandLib.Delay(3000);
            Common._logger.Info("Checking update result.");

            ushort vid = Convert.ToUInt16(Info.dongle_vid, 16);
            ushort pid = Convert.ToUInt16(Info.dongle_pid, 16);

            string dev_version = string.Empty;
            int attempts = 0;

            while (true)
            {
                if (attempts++ > 50) // 50000ms
                {
                    Common._logger.Error("Exceeded maximum attempts to check update result.");
                    System.Console.WriteLine("Exceeded maximum attempts to check update result.");
                    e.Result = false;
                    return;
                }

                System.Console.WriteLine("Checking update result, attempt " + attempts.ToString() + "...");
                ActionsCommandLib.Delay(1000);

                try
                {
                    IntPtr hDev = RzCPLib.openDevice(vid, pid);
                    if (hDev == IntPtr.Zero)
                    {
                        Common._logger.Error("Failed to open device to check update result.");
                        continue;
                    }

                    Byte[] version = new Byte[4];
                    RzCPLib.setTransactionId(0xe0); // read dongle firmware version
                    if (RzCPLib.getDeviceFirmwareVersion(hDev, version, 4) != 2)
                    {
                        RzCPLib.closeDevice(hDev);
                        continue;
                    }

                    dev_version = string.Format("{0:D}.{1:D}.{2:D}", version[0], version[1], version[2]);
                    this.BeginInvoke(new Action(() => { labelStep1.ForeColor = MelriZa.Common.lightgray; }));
                    OnUpdateLabelText(label_dongle_version, HammerHeadV3XCustomerFWU.Localization.ResourceStr.chargecaseversion + " " + dev_version, 0);

                    // A dongle still below its target is treated as not yet rebooted rather than
                    // as a failure, until the attempts run out.
                    if (OnCompareVersion(dev_version, Info.dongle_target_version))
                    {
                        RzCPLib.closeDevice(hDev);
                        continue;
                    }

                    ushort nAudioDevCount = 0;
                    ushort nPedDevCount = 0;
                    ushort port = 1;
                    bool bConnected = false;

                    RzCPLib.setTransactionId(0x60);
                    uint res = RzCPLib.getAudioWirelessConnectionStatus(hDev, port, ref nAudioDevCount, ref nPedDevCount);
                    if (port == 1)
                    {
                        bConnected = (nAudioDevCount == 3) ? true : false; // if (TWS BOTH LEFT AND RIGHT HEADPHONES ARE CONNECTED)
                    }
                    else if (port == 0)
                    {
                        bConnected = (nPedDevCount == 1) ? true : false; // if headphones connected
                    }

                    if (res != 2 || !bConnected)
                    {
                        RzCPLib.closeDevice(hDev);
                        continue;
                    }

                    // The 8-byte reply holds the left version in bytes 0–2 and the right version
                    // in bytes 4–6.
                    Byte[] earbuds_version = new Byte[8];
                    if (RzCPLib.getDeviceFirmwareVersion(hDev, earbuds_version, 8) != 2)
                    {
                        RzCPLib.closeDevice(hDev);
                        continue;
                    }

                    string eb_lt_version = string.Format("{0:D}.{1:D}.{2:D}", earbuds_version[0], earbuds_version[1], earbuds_version[2]);
                    string eb_rt_version = string.Format("{0:D}.{1:D}.{2:D}", earbuds_version[4], earbuds_version[5], earbuds_version[6]);

                    // The lower of the two versions must reach the target, so one earbud left
                    // behind keeps the loop going.
                    dev_version = OnChooseLowestVersion(eb_lt_version, eb_rt_version);
                    if (OnCompareVersion(dev_version, Info.earbuds_target_version))
                    {
                        RzCPLib.closeDevice(hDev);
                        continue;
                    }

                    RzCPLib.closeDevice(hDev);
                    OnUpdateLabelText(label_earbuds_version, HammerHeadV3XCustomerFWU.Localization.ResourceStr.earbudsversion + " " + dev_version, 0);

                    System.Console.WriteLine("FW Update Verified. Dongle FW: " + Info.dongle_target_version + ", Earbuds FW: " + Info.earbuds_target_version + ".");
                    Common._logger.Info("FW update verified. Dongle FW: " + Info.dongle_target_version + ", Earbuds FW: " + Info.earbuds_target_version + ".");
                    e.Result = true;
                    break;
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    continue;
                }
            }
        }

        private void backgroundWorker_check_update_result_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so device events are handled again. On success the wizard moves to
            // step 1 and starts switching the case into upgrade mode without waiting for a click.
            is_dongle_earbuds_updating = false;

            if (!Convert.ToBoolean(e.Result))
            {
                OnUpdatingException();
            }
            else
            {
                m_nDeviceUpdateStep = 1;
                InitializeControlDatas();
                if (!backgroundWorker_case_switch_mode.IsBusy) { backgroundWorker_case_switch_mode.RunWorkerAsync(); }
            }
        }

        /// <summary>
        /// Asks the dongle, over RzCPLib with transaction id 0xfc, to switch the case into upgrade
        /// mode. Only a reply of 2 counts as success, and the finally block closes the handle on
        /// every exit.
        /// </summary>
        private bool EnterCaseUpgradeMode()
        {
            Common._logger.Info("EnterCaseUpgradeMode: sending switchEarbudsDongleToCaseMode.");
            ushort dev_vid = Convert.ToUInt16(Info.dongle_vid, 16);
            ushort dev_pid = Convert.ToUInt16(Info.dongle_pid, 16);

            RzCPLib.setProtocolGlobalSettings(2, 64, false);
            IntPtr hDev = RzCPLib.openDevice(dev_vid, dev_pid);
            if (hDev == IntPtr.Zero)
            {
                Common._logger.Info("EnterCaseUpgradeMode: failed to open dongle.");
                return false;
            }
            try
            {
                RzCPLib.setTransactionId(0xfc);
                uint res = RzCPLib.switchEarbudsDongleToCaseMode(hDev);
                if (res != 2)
                {
                    Common._logger.Info("EnterCaseUpgradeMode: switchEarbudsDongleToCaseMode returned " + res.ToString());
                    return false;
                }
            }
            finally
            {
                RzCPLib.closeDevice(hDev);
            }
            Common._logger.Info("EnterCaseUpgradeMode: succeeded.");
            return true;
        }

        /// <summary>
        /// Opens the dongle through ActionsCommandLib with report id CaseModeReportId (0x41).
        /// </summary>
        private bool EnterCaseMode()
        {
            Common._logger.Info("EnterCaseMode: sending switchDongleToChargingCaseMode.");
            ushort dev_vid = Convert.ToUInt16(Info.dongle_vid, 16);
            ushort dev_pid = Convert.ToUInt16(Info.dongle_pid, 16);

            // Returns false at once when the dongle cannot be opened this way;
            // WaitForCaseModeReady keeps probing and calls this method again.
            IntPtr hDev = ActionsCommandLib.OpenCCDeviceEx(dev_vid, dev_pid, CaseModeReportId);
            if (hDev == IntPtr.Zero)
            {
                Common._logger.Info("EnterCaseMode: failed to open dongle by report id 0x41.");
                return false;
            }
            try
            {
                // The finally block closes the handle whether the switch succeeds, fails or
                // throws.
                bool ret = ActionsCommandLib.switchDongleToChargingCaseMode(hDev);
                if (!ret)
                {
                    Common._logger.Info("EnterCaseMode: switchDongleToChargingCaseMode returned false.");
                    return false;
                }
            }
            finally
            {
                ActionsCommandLib.CloseCCDevice(hDev);
            }
            Common._logger.Info("EnterCaseMode: succeeded.");
            return true;
        }

        /// <summary>
        /// Switches the case back to dongle mode, opening it by the case's own VID/PID. It is
        /// called once a case is found current and after a verified case flash; false covers both a
        /// failed open and a rejected command.
        /// </summary>
        private bool LeaveCaseMode()
        {
            Common._logger.Info("LeaveCaseMode: sending switchChargingCaseToDongleMode.");
            ushort dev_vid = Convert.ToUInt16(Info.chargingcase_vid, 16);
            ushort dev_pid = Convert.ToUInt16(Info.chargingcase_pid, 16);

            IntPtr hDev = ActionsCommandLib.OpenCCDevice(dev_vid, dev_pid);
            if (hDev == IntPtr.Zero)
            {
                Common._logger.Info("LeaveCaseMode: failed to open charging case.");
                return false;
            }
            try
            {
                bool ret = ActionsCommandLib.switchChargingCaseToDongleMode(hDev);
                if (!ret)
                {
                    Common._logger.Info("LeaveCaseMode: switchChargingCaseToDongleMode returned false.");
                    return false;
                }
            }
            finally
            {
                ActionsCommandLib.CloseCCDevice(hDev);
            }
            Common._logger.Info("LeaveCaseMode: succeeded.");
            return true;
        }

        /// <summary>
        /// Progress callback registered with the case SDK. It posts through BeginInvoke so it works
        /// from any thread, and values of 100 or more show as 99 until verification finishes.
        /// </summary>
        private void OnUpdateProgress(int progress)
        {
            if (progress >= 100) { progress = 99; }

            this.BeginInvoke(new Action(() =>
            {
                System.Console.WriteLine(String.Format("Charging Case Updating progress: {0}%.", progress));
                progressBarupdate.Value = progress;
                labelUpdateprogress.Text = progress + "%";

            }));
        }

        /// <summary>
        /// Flashes the case, then waits for it to reboot, brings it back into case mode, reads back
        /// its version and switches it to dongle mode. A failure at any step sets a non-success
        /// code, which RunWorkerCompleted turns into the retry box; the result is SUCCESS only
        /// after all steps pass.
        /// </summary>
        private void backgroundWorker_chargercase_update_DoWork(object sender, DoWorkEventArgs e)
        {
            is_charging_case_updating = true;

            try
            {
                Common._logger.Info("Charging case FW update started.");

                ushort vid = Convert.ToUInt16(Info.chargingcase_vid, 16);
                ushort pid = Convert.ToUInt16(Info.chargingcase_pid, 16);

                // Set and start SDK pipe
                ActionsCommandLib.SDK_ProgressCallback progressCallback = new ActionsCommandLib.SDK_ProgressCallback(OnUpdateProgress);
                // The GCHandle keeps the delegate alive while native code holds a pointer to it.
                // It is freed after a successful StartUpgrade.
                GCHandle handle = GCHandle.Alloc(progressCallback);
                ActionsCommandLib.SetUpgradeProgressCallback(progressCallback);

                // The integer result is cast to CC_ERROR_CODE and stored at once, so the early
                // return below keeps it.
                CC_ERROR_CODE result = (CC_ERROR_CODE)ActionsCommandLib.StartUpgrade(vid, pid, Info.chargingcase_temp_fw_path);
                e.Result = result;

                if (result == CC_ERROR_CODE.SUCCESS)
                {
                    handle.Free();
                } else
                {
                    Common._logger.Error("Charging case FW update failed with error code: " + result.ToString());
                    return;
                }
            }
            catch (Exception ex)
            {
                e.Result = CC_ERROR_CODE.UNKNOWN_ERROR;
                Common._logger.Error("Charging case updating encountered an exception: " + ex.Message);
                return;
            }

            WaitForCaseReboot();

            // Each of the two waits has its own 30 s budget, so the post-upgrade checks can take
            // up to about a minute after the reboot wait.
            if (!WaitForCaseModeReady(SwitchToCaseTotalTimeoutMs))
            {
                Common._logger.Error("Failed to bring charging case into case mode after upgrade.");
                e.Result = CC_ERROR_CODE.SEND_CMD_FAILED;
                return;
            }

            string verifiedVersion;
            if (!WaitForCaseVersionMatch(Info.chargingcase_target_version, VerifyCaseVersionTotalTimeoutMs, out verifiedVersion))
            {
                Common._logger.Error("Charging case firmware version did not reach target after update. Last seen: " + (verifiedVersion ?? "<none>"));
                e.Result = CC_ERROR_CODE.SEND_CMD_FAILED;
                return;
            }

            // The verified version replaces the pre-update value on the step-1 version label.
            OnUpdateLabelText(label_dongle_version, HammerHeadV3XCustomerFWU.Localization.ResourceStr.hyperspeedcasever + " " + verifiedVersion, 0);
            Common._logger.Info("Charging case FW update verified successfully: " + verifiedVersion);

            if (!LeaveCaseMode())
            {
                Common._logger.Error("LeaveCaseMode failed after successful version verification.");
                e.Result = CC_ERROR_CODE.SEND_CMD_FAILED;
                return;
            }

            e.Result = CC_ERROR_CODE.SUCCESS;
        }

        /// <summary>
        /// Waits up to 15 s for the case's removal event. A timeout is logged and treated as a
        /// reboot that already happened; another 2 s then pass before probing starts.
        /// </summary>
        private void WaitForCaseReboot()
        {
            using (var caseRemoved = new ManualResetEventSlim(false))
            {
                // Publishing the event lets DevListener_RaiseDeviceEvent set it. The field is
                // cleared in finally before the using block disposes the event, so later removals
                // find null.
                _caseRebootRemoved = caseRemoved;
                try
                {
                    Common._logger.Info("Waiting for charging case to reboot after upgrade...");
                    if (!caseRemoved.Wait(CaseRebootRemoveTimeoutMs))
                    {
                        Common._logger.Info("Did not observe charging-case remove edge within " +
                                            CaseRebootRemoveTimeoutMs.ToString() + " ms — assuming already rebooted.");
                    }
                    else
                    {
                        Common._logger.Info("Charging case removed — reboot in progress.");
                    }
                }
                finally
                {
                    _caseRebootRemoved = null;
                }
            }

            ActionsCommandLib.Delay(2000);
        }

        /// <summary>
        /// Repeats rounds until totalTimeoutMs: it returns as soon as the case opens, otherwise it
        /// sends EnterCaseMode and probes every ProbeIntervalMs for about 2 s. Example: with a
        /// quick send, one round sleeps 7 × 300 = 2100 ms, so a 30 s budget allows about 14 rounds.
        /// </summary>
        private bool WaitForCaseModeReady(int totalTimeoutMs)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // sentAtLeastOnce only feeds the timeout log line.
            bool sentAtLeastOnce = false;

            while (sw.ElapsedMilliseconds < totalTimeoutMs)
            {
                if (IsCaseHidReachable())
                {
                    Common._logger.Info("Case HID reachable, considered in case-mode.");
                    return true;
                }

                if (EnterCaseMode())
                {
                    sentAtLeastOnce = true;
                    Common._logger.Info("Sent switchDongleToChargingCaseMode; probing case HID...");
                }
                else
                {
                    Common._logger.Info("EnterCaseMode did not succeed; will retry after probe.");
                }

                var probeUntil = sw.ElapsedMilliseconds + 2000;
                while (sw.ElapsedMilliseconds < probeUntil && sw.ElapsedMilliseconds < totalTimeoutMs)
                {
                    Thread.Sleep(ProbeIntervalMs);
                    if (IsCaseHidReachable())
                    {
                        Common._logger.Info("Case HID reachable after " + sw.ElapsedMilliseconds.ToString() + " ms.");
                        return true;
                    }
                }
            }

            Common._logger.Error("WaitForCaseModeReady timed out. sentAtLeastOnce=" + sentAtLeastOnce.ToString());
            return false;
        }

        /// <summary>
        /// Polls every ProbeIntervalMs until the case reports a version at or above targetVersion,
        /// reopening it each round. lastSeenVersion stays null if no read succeeds. Example: target
        /// "2.0.1" with reads of "2.0.0" then "2.0.1" returns true on the second read, with
        /// "2.0.1".
        /// </summary>
        private bool WaitForCaseVersionMatch(string targetVersion, int totalTimeoutMs, out string lastSeenVersion)
        {
            lastSeenVersion = null;
            var sw = System.Diagnostics.Stopwatch.StartNew();

            while (sw.ElapsedMilliseconds < totalTimeoutMs)
            {
                ushort vid = Convert.ToUInt16(Info.chargingcase_vid, 16);
                ushort pid = Convert.ToUInt16(Info.chargingcase_pid, 16);
                IntPtr hDev = ActionsCommandLib.OpenCCDevice(vid, pid);
                if (hDev == IntPtr.Zero)
                {
                    Thread.Sleep(ProbeIntervalMs);
                    continue;
                }

                Byte[] version = new Byte[4];
                bool ret = ActionsCommandLib.getChargingCaseFirmwareVersion(hDev, version, 4);
                // The handle is closed before the result is checked, so a failed read does not
                // leave it open.
                ActionsCommandLib.CloseCCDevice(hDev);

                if (!ret)
                {
                    Thread.Sleep(ProbeIntervalMs);
                    continue;
                }

                lastSeenVersion = string.Format("{0:D}.{1:D}.{2:D}", version[0], version[1], version[2]);
                if (!OnCompareVersion(lastSeenVersion, targetVersion))
                {
                    return true;
                }

                Thread.Sleep(ProbeIntervalMs);
            }

            return false;
        }

        /// <summary>
        /// Being able to open and close the case by its VID/PID is taken as the sign that the case
        /// is in case mode.
        /// </summary>
        private bool IsCaseHidReachable()
        {
            ushort vid = Convert.ToUInt16(Info.chargingcase_vid, 16);
            ushort pid = Convert.ToUInt16(Info.chargingcase_pid, 16);
            IntPtr h = ActionsCommandLib.OpenCCDevice(vid, pid);
            if (h == IntPtr.Zero)
            {
                return false;
            }
            ActionsCommandLib.CloseCCDevice(h);
            return true;
        }

        /// <summary>
        /// Success is judged by the numeric value of CC_ERROR_CODE.SUCCESS. Success goes to the
        /// congratulation page; anything else goes to the retry box.
        /// </summary>
        private void backgroundWorker_chargercase_update_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so that device events are handled again before the page change or the
            // retry box.
            is_charging_case_updating = false;

            if (Convert.ToInt32(e.Result) == (int)CC_ERROR_CODE.SUCCESS)
            {
                Common.NextPage = PageIndex.FormCongratulation;
                Close();
            }
            else
            {
                OnUpdatingException();
            }
        }

        /// <summary>
        /// Opens the dongle once and polls every 200 ms until both earbuds report a connection and
        /// nonzero versions, or until a dongle removal clears is_checking_earbuds_connection. On a
        /// good read it closes the handle, fills the version labels and offers Update or Next.
        /// </summary>
        private void backgroundWorker_check_earbuds_conn_DoWork(object sender, DoWorkEventArgs e)
        {
            RzCPLib.setProtocolGlobalSettings(2, 64, false);

            ushort vid = Convert.ToUInt16(Info.dongle_vid, 16);
            ushort pid = Convert.ToUInt16(Info.dongle_pid, 16);
            IntPtr hDev = RzCPLib.openDevice(vid, pid);
            if (hDev == IntPtr.Zero) { return; }

            while (is_checking_earbuds_connection)
            {
                ActionsCommandLib.Delay(200);

                ushort nAudioDevCount = 0;
                ushort nPedDevCount = 0;
                ushort port = 1;
                bool bConnected = false;
                string curr_version = string.Empty;

                RzCPLib.setTransactionId(0x60); // get audioWirelessConnectionStatus
                uint res = RzCPLib.getAudioWirelessConnectionStatus(hDev, port, ref nAudioDevCount, ref nPedDevCount);
                if (port == 1)
                {
                    bConnected = (nAudioDevCount == 3) ? true : false; // if (TWS BOTH LEFT AND RIGHT HEADPHONES ARE CONNECTED)
                }
                else if (port == 0)
                {
                    bConnected = (nPedDevCount == 1) ? true : false; // if headphones connected
                }

                if (res != 2 || !bConnected) { continue; }

                Byte[] version = new Byte[8];
                if (RzCPLib.getDeviceFirmwareVersion(hDev, version, 8) != 2) { continue; }

                if (version[0] == 0 && version[1] == 0 && version[2] == 0) { continue; } // if left earbud not connected
                if (version[4] == 0 && version[5] == 0 && version[6] == 0) { continue; } // if right earbud not connected

                string eb_lt_version = string.Format("{0:D}.{1:D}.{2:D}", version[0], version[1], version[2]);
                string eb_rt_version = string.Format("{0:D}.{1:D}.{2:D}", version[4], version[5], version[6]);

                // The lower of the left and right versions decides whether the earbuds need an
                // update; for example, "2.1.0" and "2.0.5" compare "2.0.5" with the target.
                curr_version = OnChooseLowestVersion(eb_lt_version, eb_rt_version);
                is_earbuds_required_updated = OnCompareVersion(curr_version, Info.earbuds_target_version);

                RzCPLib.closeDevice(hDev);

                OnUpdateLabelText(label_earbuds_version, HammerHeadV3XCustomerFWU.Localization.ResourceStr.earbudsversion + " " + curr_version, 0);
                OnUpdateLabelText(label_dg_target_version, HammerHeadV3XCustomerFWU.Localization.ResourceStr.newver + " " + Info.dongle_target_version, is_dongle_required_updated ? 1 : 0);
                OnUpdateLabelText(label_eb_target_version, HammerHeadV3XCustomerFWU.Localization.ResourceStr.newver + " " + Info.earbuds_target_version, is_earbuds_required_updated ? 1 : 0);
                // Cleared before returning so that a later dongle arrival can start a new poll.
                is_checking_earbuds_connection = false;

                this.BeginInvoke(new Action(() =>
                {
                    labelStep2.ForeColor = MelriZa.Common.lightgray;

                    label_dongle_version.Visible = true;
                    label_dg_target_version.Visible = true;
                    label_earbuds_version.Visible = true;
                    label_eb_target_version.Visible = true;
                    buttonUpdate.Enabled = true;
                    labelPromptMessage.Visible = true;
                    buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;

                    // When everything is current, the button text changes to the next text and a
                    // second prompt asks the user to check the case.
                    if (is_dongle_required_updated || is_earbuds_required_updated)
                    {
                        OnUpdateLabelText(labelPromptMessage, HammerHeadV3XCustomerFWU.Localization.ResourceStr.anupdaterequired, 1);
                        buttonUpdate.Text = HammerHeadV3XCustomerFWU.Localization.ResourceStr.update;
                    }
                    else
                    {
                        OnUpdateLabelText(labelPromptMessage, HammerHeadV3XCustomerFWU.Localization.ResourceStr.noupdaterequiredex, 0);

                        labelPrompt2.Visible = true;
                        OnUpdateLabelText(labelPrompt2, HammerHeadV3XCustomerFWU.Localization.ResourceStr.checkhyperspeedcase, 1);

                        buttonUpdate.Text = HammerHeadV3XCustomerFWU.Localization.ResourceStr.next;
                    }

                }));

                // The handle was already closed above, so this return skips the final close.
                return;
            }

            RzCPLib.closeDevice(hDev);
        }

        /// <summary>
        /// Sends the switch to case upgrade mode for up to 11 rounds. From the third round on, a
        /// case that already opens skips straight to reading its version. is_in_switching_case_mode
        /// keeps device events from resetting the UI during the switch; when every round fails, it
        /// is cleared and the retry box shows.
        /// </summary>
        private void backgroundWorker_case_switch_mode_DoWork(object sender, DoWorkEventArgs e)
        {
            int attempts = 0;

            while (true)
            {
                if (attempts++ > 10)
                {
                    Common._logger.Error("Exceeded maximum attempts to switch charging case mode.");
                    e.Result = false;
                    is_in_switching_case_mode = false;
                    this.BeginInvoke(new Action(OnUpdatingException));
                    return;
                }

                if (attempts > 2)
                {
                    ushort vid = Convert.ToUInt16(Info.chargingcase_vid, 16);
                    ushort pid = Convert.ToUInt16(Info.chargingcase_pid, 16);
                    IntPtr hDev = ActionsCommandLib.OpenCCDevice(vid, pid);
                    if (hDev != IntPtr.Zero)
                    {
                        ActionsCommandLib.CloseCCDevice(hDev);
                        is_in_switching_case_mode = false;
                        // Runs on the worker thread; CheckDeviceIsRequiredupdated posts its screen
                        // changes to the UI thread.
                        CheckDeviceIsRequiredupdated(true);
                        return;
                    }
                }

                // Each attempt pauses 800 ms before sending the command, and another 800 ms after
                // a failed one.
                ActionsCommandLib.Delay(800);
                is_in_switching_case_mode = true;

                bool ret = EnterCaseUpgradeMode();
                System.Console.WriteLine("Switching to charging case upgrade mode, attempt " + attempts.ToString() + "...");
                Common._logger.Info("Switching to charging case upgrade mode, attempt " + attempts.ToString() + "...");

                if (ret) break;

                Thread.Sleep(800);
            }

            // After a successful switch, 3 s are allowed for the case to appear before its version
            // is read.
            ActionsCommandLib.Delay(3000);
            is_in_switching_case_mode = false;
            CheckDeviceIsRequiredupdated(true);
        }

        private void Form_Main_Shown(object sender, EventArgs e)
        {
            // Sets Close as the default next page. Only the verified case flash changes it, to the
            // congratulation page.
            Common.NextPage = PageIndex.Close;

            // Shrinks the auto-sized header font 1 pt at a time until the label fits beside the
            // logo area.
            while (labelHeader.Width > this.Width - Common.logowidth)
            {
                labelHeader.Font = new Font(labelHeader.Font.FontFamily, labelHeader.Font.Size - 1);
            }

            // Places Update 40 px from the right edge and hspacebtnbottom above the bottom edge,
            // with Cancel to its left separated by wspacebutton.
            buttonUpdate.Location = new System.Drawing.Point(this.Size.Width - buttonUpdate.Width - 40, this.Size.Height - buttonUpdate.Height - MelriZa.Common.hspacebtnbottom);
            buttonCancel.Location = new System.Drawing.Point(buttonUpdate.Location.X - MelriZa.Common.wspacebutton - buttonCancel.Width, buttonUpdate.Location.Y);
        }

        private void Form_Main_MouseMove(object sender, MouseEventArgs e)
        {
            // The designer wires this handler to the form and most labels. Because e.X and
            // lastPoint are both in the pressed control's coordinates, their difference is the
            // drag distance for whichever control was pressed.
            if (e.Button == MouseButtons.Left)
            {
                this.Left += e.X - lastPoint.X;
                this.Top += e.Y - lastPoint.Y;
            }
        }

        private void Form_Main_MouseDown(object sender, MouseEventArgs e)
        {
            Trace.WriteLine(String.Format("MouseDown at: {0},{1}.", e.X, e.Y));
            lastPoint = new Point(e.X, e.Y);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_clicked;
            // Close as the next page; FormClosing then stops the listener and releases the shared
            // memory.
            Common.NextPage = PageIndex.Close;
            Close();
        }

        private void buttonCancel_MouseEnter(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_hover;
        }

        private void buttonCancel_MouseLeave(object sender, EventArgs e)
        {
            buttonCancel.BackgroundImage = Properties.Resources.button_cancel_normal;
        }

        private void buttonUpdate_MouseEnter(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_hover;
        }

        private void buttonUpdate_MouseLeave(object sender, EventArgs e)
        {
            buttonUpdate.BackgroundImage = Properties.Resources.button_update_normal;
        }

        private void pictureBox_Close_MouseEnter(object sender, EventArgs e)
        {
            pictureBox_Close.BackgroundImage = Properties.Resources.CloseHover;
        }

        private void pictureBox_Close_MouseLeave(object sender, EventArgs e)
        {
            pictureBox_Close.BackgroundImage = Properties.Resources.Close;
        }

        private void pictureBox_Close_Click(object sender, EventArgs e)
        {
            // Same exit as Cancel: Close as the next page, then the window closes.
            Common.NextPage = PageIndex.Close;
            Close();
        }
    }
}
