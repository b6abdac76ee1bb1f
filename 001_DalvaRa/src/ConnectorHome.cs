/*
 * Shows the home window of a connector application, where the user logs in, logs out or opens
 * guest setup, and runs modal open-file and save-file flows that copy files between a local cache
 * path and a mapped drive. A login goes from BtnLogin_Click to a background maintenance check,
 * then to RunWorkerCompleted and ShowLoginScreen. After a successful login, ShowLoginScreen
 * resumes whichever flow OperationType names. OperationType, dialogResult, maintenancedata and the
 * static ispensoftCall flag carry state between these steps. The public ShowOpenFileDialog and
 * ShowSaveFileDialog set ispensoftCall and OperationType before anything else, so a login they
 * start returns to them. Cancelling the file dialog in either flow, or an exception inside either
 * flow, ends the process with exit code 1.
 */
namespace DalvaRa
{
    using DalvaRa.Common;
    using DalvaRa.Utils;
    using DalvaRa.Utils.Common;
    using BrideNia;
    using log4net;
    using log4net.Config;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Management;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Windows.Forms;

    public class ConnectorHome : Form
    {
        /// <summary>
        /// Replaced by a new worker on every login click, and BtnLogin stays disabled until that
        /// worker's completion handler runs.
        /// </summary>
        private BackgroundWorker getScheduleUpdtaes;
        private IContainer components;
        /// <summary>
        /// Shared by the login dialog, both file dialogs and the network message box.
        /// ClearPensoftCache reads the value left by the login dialog, so no other dialog may run
        /// between the login dialog closing and that read.
        /// </summary>
        private DialogResult dialogResult;
        /// <summary>
        /// Written on the worker thread in getScheduleUpdtaes_DoWork and by
        /// CheckForOpenWinElseLoginWin, and read on the UI thread once the worker has completed.
        /// </summary>
        private MaintenanceData maintenancedata;
        private Button BtnLogin;
        private Button BtnGuestSetup;
        private Button BtnLogout;
        private NotifyIcon notifyIcon1;
        protected static readonly ILog log = LogManager.GetLogger(typeof(ConnectorHome));

        /// <summary>
        /// Static, so it holds for every form in the process. Once ShowOpenFileDialog or
        /// ShowSaveFileDialog sets it, later login and guest-setup windows open TopMost and loading
        /// the home starts the tray process check.
        /// </summary>
        public static bool ispensoftCall = false;
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Picks the save filter. With a value other than SWS or PDF, the dialog gets no filter.
        /// </summary>
        public PensoftSaveFileType SaveFileType { get; set; }
        /// <summary>
        /// New and Existing share the whiteboard filters and InsertImage uses image filters. It
        /// also decides how the copy's destination path is built.
        /// </summary>
        public PensoftOpenFileType OpenFileType { get; set; }
        private string OperationType { get; set; }
        /// <summary>
        /// A file path for saving and for New or Existing opens. For InsertImage it is used as a
        /// folder that the chosen image is copied into.
        /// </summary>
        public string PensoftCachePath { get; set; }
        /// <summary>
        /// A fixed folder under the user's local application data. Only ClearPensoftCache uses it,
        /// and it is separate from PensoftCachePath.
        /// </summary>
        private static string PesoftCache = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"\Sharp\IWBConnector\PensoftCache");

        public ConnectorHome()
        {
            // Logged before log4net is configured below, so this line goes to whatever logging
            // setup is already active.
            log.Info("ShowConnectorHome - ConnectorHome");
            try
            {
                this.InitializeComponent();

                //Double Buffering
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                // Applies the style flags set just above right away, so painting is
                // double-buffered from the first paint.
                this.UpdateStyles();

                string ModuleFilePath = Assembly.GetExecutingAssembly().Location;
                // Resolved next to the executing assembly rather than the working directory. When
                // the file is missing, logging keeps its existing configuration without raising an
                // error.
                String LogConfigPath = Path.Combine(Path.GetDirectoryName(ModuleFilePath), "LogConfig\\LogDalvaRa.config");
                if (File.Exists(LogConfigPath))
                {
                    XmlConfigurator.Configure(new FileInfo(LogConfigPath));
                }
            }
            catch (Exception ex)
            {
                log.Error(" Exception in ConnectorHome: " + ex.Message);
            }

        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"> </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectorHome));
            this.BtnLogin = new Button();
            this.BtnGuestSetup = new Button();
            this.BtnLogout = new Button();
            this.notifyIcon1 = new NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // BtnLogin
            // 
            resources.ApplyResources(this.BtnLogin, "BtnLogin");
            this.BtnLogin.BackColor = Color.Transparent;
            this.BtnLogin.FlatAppearance.BorderColor = Color.DodgerBlue;
            this.BtnLogin.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.BtnLogin.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.BtnLogin.Image = Properties.Resources.Login_bg_active;
            this.BtnLogin.Name = "BtnLogin";
            this.BtnLogin.UseVisualStyleBackColor = false;
            this.BtnLogin.Click += new EventHandler(this.BtnLogin_Click);
            // 
            // BtnGuestSetup
            // 
            resources.ApplyResources(this.BtnGuestSetup, "BtnGuestSetup");
            this.BtnGuestSetup.BackColor = Color.Transparent;
            this.BtnGuestSetup.Cursor = Cursors.Hand;
            this.BtnGuestSetup.FlatAppearance.BorderColor = Color.DodgerBlue;
            this.BtnGuestSetup.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.BtnGuestSetup.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.BtnGuestSetup.Image = Properties.Resources.Guest_BG_noactive;
            this.BtnGuestSetup.Name = "BtnGuestSetup";
            this.BtnGuestSetup.UseVisualStyleBackColor = false;
            this.BtnGuestSetup.Click += new EventHandler(this.BtnGuestSetup_Click);
            // 
            // BtnLogout
            // 
            resources.ApplyResources(this.BtnLogout, "BtnLogout");
            this.BtnLogout.BackColor = Color.Transparent;
            this.BtnLogout.Cursor = Cursors.Hand;
            this.BtnLogout.FlatAppearance.BorderColor = Color.DodgerBlue;
            this.BtnLogout.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.BtnLogout.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.BtnLogout.Image = Properties.Resources.Login_bg_active1;
            this.BtnLogout.Name = "BtnLogout";
            this.BtnLogout.UseVisualStyleBackColor = false;
            this.BtnLogout.Click += new EventHandler(this.BtnLogout_Click);
            // 
            // notifyIcon1
            // 
            resources.ApplyResources(this.notifyIcon1, "notifyIcon1");
            // 
            // ConnectorHome
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.BG_Screen;
            this.Controls.Add(this.BtnLogout);
            this.Controls.Add(this.BtnGuestSetup);
            this.Controls.Add(this.BtnLogin);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectorHome";
            this.FormClosing += new FormClosingEventHandler(this.ConnectorHome_FormClosing);
            this.Load += new EventHandler(this.ConnectorHome_Load);
            this.ResumeLayout(false);
        }

        #region EvetHandlers

        private void ConnectorHome_Load(object sender, EventArgs e)
        {
            log.Info("ConnectorHome_Load");
            this.ShowConnectorHome();
        }

        private void NetworkChange_NetworkAvailabilityChanged(
            object sender, NetworkAvailabilityEventArgs e)
        {
            // Only the loss of the network is reported; regaining it shows nothing.
            if (e.IsAvailable == false)
            {
                // A throwaway TopMost owner keeps the error box above other windows, and disposing
                // it once the box closes leaves nothing behind.
                using (Form frm = new Form() { TopMost = true })
                {
                    this.dialogResult = MessageBox.Show(frm, Localization.IWBConnector.NetworkConnectionError, Localization
                  .IWBConnector.NetworkErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                }
            }
        }

        /// <summary>
        /// A second launch broadcasts WM_SHOWME instead of opening another home; this home then
        /// comes to the front.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // On WM_SHOWME the form is restored first, because Show and Activate alone do not take
            // a minimized window out of the taskbar.
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                this.Show();
                this.Activate();
            }
            // Every message, WM_SHOWME included, still reaches the base handler, so normal window
            // behaviour is kept.
            base.WndProc(ref m);
        }

        #endregion EvetHandlers
        #region ButtonClickHandlers
        private void ShowConnectorHome()
        {
            log.Info("ShowConnectorHome");
            this.Text = Localization.IWBConnector.HomeTitle;
            
            // When the flag is set, the tray process is checked and the home is kept above other
            // windows.
            if(ispensoftCall == true)
            {
                log.Info("======== Pensoft Call ==> ShowConnectorHome =========");
                LaunchSystemTrayInstance();
                this.TopMost = true;
            }
            log.Info("ConnectorHome Loaded!");

            this.Refresh();
            this.Invalidate();

            // With no session object the buttons keep the state set in the designer: login
            // visible, logout visible, guest setup enabled with its inactive image.
            CDSessionData sessiondata = CDSessionData.GetCDSessionObject();

            if (sessiondata != null)
            {
                if (sessiondata.IsUserLoggedIn == true)
                {
                    BtnLogin.Visible = false;
                    BtnLogout.Visible = true;
                    BtnGuestSetup.Enabled = true;
                    BtnGuestSetup.Image = Properties.Resources.Guest_BG_active;
                }
                else
                {
                    BtnLogin.Visible = true;
                    BtnLogout.Visible = false;
                    BtnGuestSetup.Enabled = false;
                    BtnGuestSetup.Image = Properties.Resources.Guest_BG_noactive;
                }
            }
        }

        private void BtnLogin_Click(object sender, EventArgs e)
        {
            log.Info("ShowConnectorHome - BtnLogin_Click");
            this.Cursor = Cursors.WaitCursor;
            // Disabling the button stops a second click from starting a second worker while the
            // maintenance check runs.
            BtnLogin.Enabled = false;
            log.Info("Requesting Login Screen!");

            getScheduleUpdtaes = new BackgroundWorker();
            getScheduleUpdtaes.DoWork += new DoWorkEventHandler(getScheduleUpdtaes_DoWork);
            getScheduleUpdtaes.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getScheduleUpdtaes_RunWorkerCompleted);
            // Only the network fetch runs off the UI thread. Every window is shown from the
            // completion handler, which runs back on the UI thread.
            getScheduleUpdtaes.RunWorkerAsync();
        }

        /// <summary>
        /// Decides what closing the maintenance screen does. With OperationType "OpenFileDialog",
        /// the close event hides the form and exits, and any other event only hides it. With
        /// another non-empty OperationType, such as "SaveFileDialog", nothing happens. With no
        /// OperationType, the close event exits and any other event toggles visibility.
        /// </summary>
        private void cdScheduledMaintenance_EvenHandlerCloseScreen(string Fromevent)
        {
            try
            {
              if(!string.IsNullOrEmpty(OperationType))
                {

                    if (OperationType.Equals("OpenFileDialog") && Fromevent == "Schedule_Maintenance_Close")
                    {
                        this.Visible = false;
                        Environment.Exit(1);
                    }
                    else if (OperationType.Equals("OpenFileDialog"))
                    {
                        this.Visible = false;
                    }
                }
              else  if (Fromevent == "Schedule_Maintenance_Close")
                {

                    this.Visible = false;
                    Environment.Exit(1);
                }
                else
                {

                    // A toggle, so one event hides the home and the next one shows it again.
                    this.Visible = !this.Visible;
                }

            }
            catch (Exception Ex)
            {
                log.Error("cdScheduledMaintenance_EvenHandlerCloseScreen" + Ex.Message);
            }

        }

        private void getScheduleUpdtaes_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                log.Info("Fetching Maintenance data from ConnectorHome:UpcommingMaintenance.UpcommingMaintenanceSchedule()");
                // On an exception, maintenancedata keeps its previous value, which is null on the
                // first click, and the completion handler acts on that value.
                maintenancedata = UpcommingMaintenance.UpcommingMaintenanceSchedule();

            }
            catch (Exception Ex)
            {

                log.Error("Exception in ConnectorHome:getScheduleUpdtaes_DoWork::" + Ex.Message);
            }



        }
        private void getScheduleUpdtaes_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // When the home is under maintenance the login screen is not offered at all; the
                // user only sees the maintenance screen.
                if ((maintenancedata != null) && maintenancedata.IsUnderMaintanance)
                {
                    ScheduledMaintenance Maintenance = new ScheduledMaintenance(maintenancedata);
                    Maintenance.EvenHandlerCloseScreen += new ScheduledMaintenance.ClosePreviousScreendelegate(cdScheduledMaintenance_EvenHandlerCloseScreen);

                    Maintenance.ShowDialog();
                    // Reached only when closing the maintenance screen did not end the program.
                    this.BtnLogin.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    this.BtnLogin.Enabled = true;
                    this.Cursor = Cursors.Default;
                    // The button is re-enabled before the login dialog opens, because
                    // ShowLoginScreen blocks until the dialog and any file flow it starts have
                    // finished.
                    this.ShowLoginScreen();
                }

            }
            catch (Exception Ex)
            {
                log.Error("Exception in getScheduleUpdtaes_RunWorkerCompleted::" + Ex.Message);
            }

            // Runs even after an exception, so the cursor never stays busy.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

        }

        /// <summary>
        /// Shows the login dialog modally, then updates the buttons from the session. On a
        /// successful login it dispatches on OperationType: open and save resume their file flows
        /// after hiding the home, and every other value closes the home. A failed or cancelled
        /// login goes to ClearPensoftCache.
        /// </summary>
        private void ShowLoginScreen()
        {
            CDLogin login = null;

            if(ispensoftCall == true)
            {
                login = new CDLogin();
                login.TopMost = true;
            }
            else
            {
                login = new CDLogin();
            }

            log.Info("ShowConnectorHome - ShowLoginScreen");
            login.EventHandelerLogin += new CDLogin.ClosseLoginScreen(cdLogin_EventHandelerLogin);
            if (ispensoftCall == true)
            {
                // The home may have been hidden by a file flow; it is shown again so the TopMost
                // login dialog has a visible owner.
                this.Visible = true;
            }
            // Kept in the dialogResult field because ClearPensoftCache reads it to tell a cancel
            // apart from other outcomes.
            dialogResult=login.ShowDialog();

            // The session is read again after the dialog, because the dialog is what changes the
            // login state.
            CDSessionData sessiondata = CDSessionData.GetCDSessionObject();
            if (sessiondata != null)
            {
                if (sessiondata.IsUserLoggedIn == true)
                {
                    this.BtnLogin.Visible = false;
                    this.BtnLogout.Visible = true;
                    this.BtnGuestSetup.Enabled = true;
                    BtnGuestSetup.Image = Properties.Resources.Guest_BG_active;
                    // This can recurse: ShowOpenFileDialog with no login calls
                    // CheckForOpenWinElseLoginWin, which calls this method, which calls
                    // ShowOpenFileDialog again once the user is logged in.
                    if (!string.IsNullOrEmpty(OperationType) && OperationType.Equals("OpenFileDialog"))
                    {
                        this.Visible = false;
                        log.Info("ShowConnectorHome - if ((!string.IsNullOrEmpty(OperationType)) && (OperationType.Equals()))");
                        ShowOpenFileDialog();
                    }
                    else if (!string.IsNullOrEmpty(OperationType) && OperationType.Equals("SaveFileDialog"))
                    {
                        this.Visible = false;
                        ShowSaveFileDialog();
                    }
                    else if (!string.IsNullOrEmpty(OperationType) && OperationType.Equals("PensoftConnectorHome"))
                    {
                        // Closing raises FormClosing, which clears the single-instance data.
                        this.Close();
                    }
                    else
                        this.Close();
                }
                else
                {
                    // Does nothing unless the login dialog returned Cancel.
                    ClearPensoftCache();
                }
            }
        }
        /// <summary>
        /// Acts only when the last stored dialogResult is Cancel. It deletes the files directly
        /// inside the cache folder, leaving subfolders alone, and errors are only logged. It exits
        /// with code 1 only in the open flow, so a cancelled login during a save leaves the program
        /// running.
        /// </summary>
        private void ClearPensoftCache()
        {
            if (dialogResult == DialogResult.Cancel)
            {
                try
                {
                    log.Info("File is getting deleted from :" + PesoftCache);
                    DirectoryInfo di = new DirectoryInfo(PesoftCache);
                    if (di.Exists)
                    {
                        foreach (var file in new DirectoryInfo(PesoftCache).GetFiles())
                        {
                            file.Delete();
                        }
                    }
                    else
                    {
                        // Reached when no folder exists at the path; it tries to delete a file of
                        // that name instead.
                        File.Delete(PesoftCache);
                    }

                }
                catch (Exception ex)
                {
                    log.Error("Inside ClearPensoftCache Exception:" + ex.Message);
                }

                if (OperationType == "OpenFileDialog")
                {
                    try
                    {
                        Environment.Exit(1);
                    }

                    catch (Exception ex)
                    {
                        log.Error("Inside ClearPensoftCache - Environment.Exit(1) Exception:" + ex.Message);
                    }
                }
            }

        }
        void cdLogin_EventHandelerLogin()
        {
            log.Info("ShowConnectorHome - cdLogin_EventHandelerLogin");
            // A toggle, so the login screen can hide the home and later show it again with a
            // second event.
            this.Visible = !this.Visible;
        }


        private void BtnGuestSetup_Click(object sender, EventArgs e)
        {
            log.Info("Requesting Guest Setup Screen!");

            CDGuestSetup guestsetup = null;

            if(ispensoftCall == true)
            {
                guestsetup = new CDGuestSetup();
                guestsetup.TopMost = true;
            }
            else
            {
                guestsetup = new CDGuestSetup();
            }

            guestsetup.EvenHandlerCloseScreen += new CDGuestSetup.ClosePreviousScreendelegate(cdGuestSetup_EvenHandlerCloseScreen);
            try
            {
                guestsetup.ShowDialog();
                // The home closes once guest setup is dismissed, whatever the guest screen
                // returned.
                this.Close();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        void cdGuestSetup_EvenHandlerCloseScreen()
        {
            this.Visible = !this.Visible;
            this.Refresh();
            // Forces any pending layout to run now that the form is visible again.
            this.ResumeLayout(true);
        }
        private void BtnLogout_Click(object sender, EventArgs e)
        {
            try
            {
                Control.CheckForIllegalCrossThreadCalls = false;

                CDSessionData sessiondata = CDSessionData.GetCDSessionObject();

                if ((sessiondata != null) && (sessiondata.IsUserLoggedIn == true))
                {
                    //Deserialize sessiondata from temp file
                    CDSessionData tempsessiondata = SessionDataSerializer.DeSerialize();
                    // The mapped drive letter is taken from the serialized temp copy of the
                    // session and handed over before SignoutToAvoidUAC runs.
                    SystemTrayIcon.mappedDrive = tempsessiondata.MapDriveResultData.MappedDriveLetter;
                    SystemTrayIcon.SignoutToAvoidUAC();

                    this.BtnLogin.Visible = true;
                    this.BtnLogout.Visible = false;
                    this.BtnGuestSetup.Enabled = false;
                    BtnGuestSetup.Image = Properties.Resources.Guest_BG_noactive;
                    log.Info("Requesting LogOut!");
                }
                // Cleared even when nobody was logged in, so a later login closes the home instead
                // of resuming an earlier file flow.
                OperationType = string.Empty;
            }
            catch (Exception ex)
            {
                log.Error("Logout Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Setting ispensoftCall and OperationType first means a login started from here comes back
        /// through ShowLoginScreen to this method. The file dialog appears only for a logged-in
        /// user and a non-empty PensoftCachePath. Otherwise the method returns without doing
        /// anything.
        /// </summary>
        public void ShowSaveFileDialog()
        {
            log.Info("ShowConnectorHome - ShowSaveFileDialog");
            ispensoftCall = true;
            string PensoftSaveFilePath = string.Empty;
            OperationType = "SaveFileDialog";
            try
            {
                LaunchSystemTrayInstance();
                // The registry Extension value picks the filter; when the key or value is missing,
                // Format stays empty and falls back to ".sws".
                RegistryKey Saveregkey = Registry.CurrentUser.OpenSubKey(@"Software\SHARP\PenSoftware\Save", true);
                string Format = "";
                if (Saveregkey != null)
                {

                    Format = Convert.ToString(Saveregkey.GetValue("Extension"));
                    Saveregkey.Close();
                }

                if (string.IsNullOrEmpty(Format))
                {
                    Format = ".sws";
                }

                CDSessionData sessiondata = CDSessionData.GetCDSessionObject();
                if (sessiondata != null)
                {
                    if (sessiondata.IsUserLoggedIn == true)
                    {

                        if (!string.IsNullOrEmpty(PensoftCachePath))
                        {
                            SaveFileDialog saveFileDialog = new SaveFileDialog();
                            // The drive letter is turned into a root path, so "Z" gives "Z:\".
                            saveFileDialog.InitialDirectory = sessiondata.MapDriveResultData.MappedDriveLetter + ":\\";

                            if (SaveFileType == PensoftSaveFileType.SWS)
                            {
                                // The whole value is matched after lowercasing, so ".SWSX|.SWS"
                                // selects the combined filter. Any value not listed, for example
                                // ".abc", gets the .sws filter.
                                switch (Format.ToLower())
                                {
                                    case ".swsx|.sws":
                                        saveFileDialog.Filter = "Whiteboard file(*.sws;*.swsx)|*.sws;*.swsx";
                                        break;
                                    case ".swso":
                                        saveFileDialog.Filter = "Overlay board file(*.swso)|*.swso";
                                        break;
                                    case ".swsx":
                                        saveFileDialog.Filter = "Whiteboard file(*.swsx)|*.swsx";
                                        break;
                                    case ".sws":
                                    default:
                                        saveFileDialog.Filter = "Whiteboard file(*.sws)|*.sws";
                                        break;
                                }
                            }
                            else if (SaveFileType == PensoftSaveFileType.PDF)
                            {
                                saveFileDialog.Filter = "PDF file(*.pdf)|*.pdf";
                            }
                            // Suggests the cache file's own name, so saving "C:\cache\board.sws"
                            // proposes "board.sws".
                            saveFileDialog.FileName = Path.GetFileName(PensoftCachePath);
                            //Create form to ensure TopMost property
                            using (Form owner = new Form() { TopMost = true, ShowIcon = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen })
                            {
                                dialogResult = saveFileDialog.ShowDialog(owner);
                            }

                            if (dialogResult == DialogResult.OK)
                            {
                                // The network handler is added only after a file has been chosen,
                                // so losing the network during the copy is reported to the user.
                                NetworkChange.NetworkAvailabilityChanged +=
                                 new NetworkAvailabilityChangedEventHandler
                                 (this.NetworkChange_NetworkAvailabilityChanged);

                                PensoftSaveFilePath = saveFileDialog.FileName;

                                // Overwrites an existing file at the chosen path; the confirmation
                                // is left to the dialog.
                                File.Copy(PensoftCachePath, PensoftSaveFilePath, true);
                            }
                            else
                            {
                                // Cancelling ends the process at once, so the cache file is not
                                // deleted.
                                Environment.Exit(1);
                            }
                            saveFileDialog.Dispose();
                            // Reached only after a successful copy, because cancelling the
                            // dialog has already ended the process.
                            File.Delete(PensoftCachePath);
                        }
                    }
                    else
                    {
                        // Passing false means that when another window is open, the user is only
                        // warned and the process keeps running.
                        CheckForOpenWinElseLoginWin(false);

                    }
                }
            }

            catch (Exception ex)
            {

                log.Error("ShowSaveFileDialog Exception: " + ex.Message);
                // Any failure in the save flow ends the process with code 1.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Treats the single-instance temp file as a sign of another open window and only warns
        /// when it exists; isApplicationExit then decides whether to exit. With no such file, it
        /// checks maintenance synchronously on the UI thread, unlike the login button, and then
        /// shows either the maintenance screen or the home plus the login dialog.
        /// </summary>
        private void CheckForOpenWinElseLoginWin(bool isApplicationExit)
        {
            string TempFilePath = DalvaRa.Utils.Common.SessionDataSerializer.tempSingleInstanceFile;
            if (!File.Exists(TempFilePath))
            {
                maintenancedata = UpcommingMaintenance.UpcommingMaintenanceSchedule();
                if ((maintenancedata != null) && (maintenancedata.IsUnderMaintanance))
                {
                    ScheduledMaintenance Maintenance = new ScheduledMaintenance(maintenancedata);
                    Maintenance.EvenHandlerCloseScreen += new ScheduledMaintenance.ClosePreviousScreendelegate(cdScheduledMaintenance_EvenHandlerCloseScreen);
                    // The wait cursor is set here and not reset in this method.
                    this.Cursor = Cursors.WaitCursor;

                    Maintenance.ShowDialog();
                }

                else
                {
                    this.Visible = true;
                    this.ShowLoginScreen();
                }

            }
            else
            {
                MessageBox.Show(Localization.IWBConnector.CloseActiveWindowMessage,
                   Localization.IWBConnector.InfoMappingDriveMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (isApplicationExit == true)
                {
                    Environment.Exit(1);
                }
            }
        }
        /// <summary>
        /// Works like the save flow. It also writes the copied file's path back to the registry
        /// Open key, so that key stays open until the end of the method.
        /// </summary>
        public void ShowOpenFileDialog()
        {
            log.Info("ShowConnectorHome - ShowOpenFileDialog");
            ispensoftCall = true;
            string PensoftOpenFilePath = string.Empty;
            OperationType = "OpenFileDialog";
            try
            {
                RegistryKey Openregkey = Registry.CurrentUser.OpenSubKey(@"Software\SHARP\PenSoftware\Open", true);
                string Format = "";

                if (Openregkey != null)
                {
                    Format = Convert.ToString(Openregkey.GetValue("Extension"));
                }

                if (string.IsNullOrEmpty(Format))
                {
                    Format = ".sws";
                }
                log.Info("ShowConnectorHome - ShowOpenFileDialog RenameCloudMappedDrive");

                LaunchSystemTrayInstance();

                CDSessionData sessiondata = CDSessionData.GetCDSessionObject();
                if (sessiondata != null)
                {
                    if (sessiondata.IsUserLoggedIn == true)
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.InitialDirectory = sessiondata.MapDriveResultData.MappedDriveLetter + ":\\";
                        // New falls through to Existing, so both use the Extension-based
                        // whiteboard filters.
                        switch (OpenFileType)
                        {
                            case PensoftOpenFileType.New:

                            case PensoftOpenFileType.Existing:
                                switch (Format.ToLower())
                                {
                                    case ".swsx|.sws":
                                        openFileDialog.Filter = "Whiteboard file(*.sws;*.swsx)|*.sws;*.swsx";
                                        break;
                                    case ".swso":
                                        openFileDialog.Filter = "Overlay board file(*.swso)|*.swso";
                                        break;
                                    case ".swsx":
                                        openFileDialog.Filter = "Whiteboard file(*.swsx)|*.swsx";
                                        break;
                                    case ".sws":
                                    default:
                                        openFileDialog.Filter = "Whiteboard file(*.sws)|*.sws";
                                        break;
                                }
                                break;

                            // Three filter entries, one per image type, with JPEG selected first
                            // by default.
                            case PensoftOpenFileType.InsertImage:
                                openFileDialog.Filter = "JPEG(*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG(*.png)|*.png|BMP(*.bmp)|*.bmp";
                                break;
                        }
                        //Create form to ensure TopMost property
                        using (Form owner = new Form() { TopMost = true, ShowIcon = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen })
                        {
                            dialogResult = openFileDialog.ShowDialog(owner);
                        }

                        if (dialogResult == DialogResult.OK)
                        {
                            string SWSFilePath = openFileDialog.FileName;
                            string TempSWSFilePath = string.Empty;
                            // The extension of the cache path is swapped for the chosen file's
                            // extension. For example, "C:\cache\board.sws" with "D:\plan.swsx"
                            // chosen gives "C:\cache\board.swsx".
                            string newExtension = Path.GetExtension(PensoftCachePath);
                            switch (OpenFileType)
                            {
                                case PensoftOpenFileType.New:
                                case PensoftOpenFileType.Existing:
                                    TempSWSFilePath = PensoftCachePath;
                                    TempSWSFilePath = TempSWSFilePath.Replace(newExtension, Path.GetExtension(SWSFilePath));
                                    break;

                                case PensoftOpenFileType.InsertImage:
                                    // The cache path is treated as a folder here: "C:\cache" with
                                    // "photo.png" chosen gives "C:\cache\photo.png".
                                    TempSWSFilePath = PensoftCachePath + @"\"
                                        + Path.GetFileName(SWSFilePath);
                                    break;
                            }

                            // Overwrites any earlier copy at the destination.
                            File.Copy(SWSFilePath, TempSWSFilePath, true);

                            if (Openregkey != null)
                            {
                                // Written only when the Open key existed; otherwise the copy is
                                // made but its path is not recorded.
                                Openregkey.SetValue("FilePath", TempSWSFilePath, RegistryValueKind.String);
                            }
                        }
                        else
                        {
                            // Cancelling ends the process, so neither the registry value nor the
                            // dispose below is reached.
                            Environment.Exit(1);
                        }
                        openFileDialog.Dispose();
                    }
                    else
                        CheckForOpenWinElseLoginWin(true);
                }
                // The null check covers the case where the Open key does not exist.
                Openregkey?.Close();
            }
            catch (Exception ex)
            {
                // As in the save flow, a failure ends the process with exit code 1, so the caller
                // does not wait for a file path that never comes.
                log.Error("ShowOpenFileDialog Exception: " + ex.Message);
                Environment.Exit(1);
            }
        }

        public static List<string> GetProcessOwner(string processName)
        {
            // Backslashes and double quotes are escaped so the name fits inside the double-quoted
            // WQL string literal; null becomes an empty name.
            string safeName = (processName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            string query = "Select * from Win32_Process Where Name = \"" + safeName + "\"";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection processList = searcher.Get();
            List<string> strlst = new List<string>();
            foreach (ManagementObject obj in processList)
            {
                string[] argList = new string[] { string.Empty, string.Empty };
                // GetOwner fills its output array in place, with the user at index 0 and the
                // domain at index 1. Both start as empty strings.
                obj.InvokeMethod("GetOwner", argList);
                // Built as domain, backslash, user, the same form WindowsIdentity.Name uses, so
                // LaunchSystemTrayInstance can compare the two directly.
                strlst.Add(argList[1] + "\\" + argList[0]);
                obj.Dispose();
            }
            processList.Dispose();
            searcher.Dispose();
            return strlst;
        }

        private static void LaunchSystemTrayInstance()
        {
            // WMI names include ".exe", while GetProcessesByName takes the name without it; both
            // refer to the same process.
            List<string> procOwner = GetProcessOwner("BrideNia.exe");
            string CurrentUser = WindowsIdentity.GetCurrent().Name;
            Process[] Pname = Process.GetProcessesByName("BrideNia");
            log.Info("Process Owner Count is--> " + procOwner.Count + " And Process Length is ==>: " + Pname.Length);
            // Started when none is running at all, or when every running copy belongs to another
            // user.
            if (Pname.Length == 0)
            {
                log.Info("Process started normally");
                Process.Start(Path.Combine(Application.StartupPath, "BrideNia.exe"));
            }
            else if (procOwner.Contains(CurrentUser) != true && Pname.Length != 0)
            {
                // The owner check uses case-sensitive string equality, so "DOMAIN\me" does not
                // match "domain\me".
                log.Info("Current User is-->" + CurrentUser + "process Owner Count is-->" + procOwner.Count + "and Pname length is:--->" + Pname.Length);
                Process.Start(Path.Combine(Application.StartupPath, "BrideNia.exe"));
            }
        }

        #endregion ButtonClickHandlers

        private void ConnectorHome_FormClosing(object sender, FormClosingEventArgs e)
        {
            log.Info("ShowConnectorHome - ConnectorHome_FormClosing");
            // Runs on every close of this form, including the Close calls after login and guest
            // setup.
            SessionDataSerializer.ClearOneInstanceData();
        }
    }
}
