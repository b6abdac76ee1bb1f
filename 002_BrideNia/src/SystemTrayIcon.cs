using DalvaRa.Utils.Common;
using DalvaRa.Utils.NetworkDriveMapper.Implementation;
using log4net;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

namespace BrideNia
{
    /// <summary>
    /// The tray helper. Its menu starts the connector, signs out, and shows maintenance, updates,
    /// help and the version; balloons report maintenance, updates and a lost network.
    /// </summary>
    public class SystemTrayIcon : ApplicationContext
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SystemTrayIcon));

        /// <summary>
        /// The drive letter SignoutToAvoidUAC releases; set by the caller just before.
        /// </summary>
        public static string mappedDrive;

        private enum BalloonKind { Info, Update, Maintenance }

        private const int BalloonTimeout = 10000;
        private NotifyIcon trayIcon;
        private MenuItem menuLogin;
        private MenuItem menuGuest;
        private MenuItem menuLogout;
        private SynchronizationContext uiContext;
        /// <summary>
        /// What the last balloon was about, so a click on it opens the matching thing.
        /// </summary>
        private BalloonKind lastBalloon = BalloonKind.Info;
        private MaintenanceData maintenanceData;
        private string downloadUrl = string.Empty;

        public SystemTrayIcon()
        {
            // Installed before the message loop starts, so the worker and the network event both
            // come back to this thread.
            uiContext = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(uiContext);

            menuLogin = new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemLogin, menuStartConnector_Click);
            menuGuest = new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemGuest, menuStartConnector_Click);
            menuLogout = new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemLogout, menuLogout_Click);
            var trayMenu = new ContextMenu(new MenuItem[] {
                menuLogin,
                menuGuest,
                menuLogout,
                new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemNotification, menuNotification_Click),
                new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemSWUpdate, menuSWUpdate_Click),
                new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemHelp, menuHelp_Click),
                new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemAbout, menuAbout_Click),
                new MenuItem(Localization.SystemTrayIcon.TrayIconMenuitemExit, menuExit_Click) });
            trayMenu.Popup += new EventHandler(trayMenu_Popup);

            trayIcon = new NotifyIcon();
            trayIcon.Icon = SystemIcons.Application;
            trayIcon.Text = Localization.SystemTrayIcon.TrayIconTooltip;
            trayIcon.ContextMenu = trayMenu;
            trayIcon.BalloonTipClicked += new EventHandler(trayIcon_BalloonTipClicked);
            trayIcon.Visible = true;
            ShowBalloon(BalloonKind.Info, Localization.SystemTrayIcon.TrayIconBallonTooltipTitle, Localization.SystemTrayIcon.TrayIconBallonTooltip);

            var scheduleWorker = new BackgroundWorker();
            scheduleWorker.DoWork += new DoWorkEventHandler(scheduleWorker_DoWork);
            scheduleWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(scheduleWorker_RunWorkerCompleted);
            scheduleWorker.RunWorkerAsync();

            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

        /// <summary>
        /// Signs the user out: releases mappedDrive, remembers it as the last used drive and saves
        /// the session as logged out. Errors are logged, not thrown.
        /// </summary>
        public static void SignoutToAvoidUAC()
        {
            try
            {
                log.Info("SignoutToAvoidUAC - mapped drive: " + mappedDrive);
                if (!string.IsNullOrEmpty(mappedDrive))
                {
                    new NetworkDriveMapper().UnMapWebDAVDrive(mappedDrive);
                    SerializeLastUsedDrive(mappedDrive);
                }
                var sessionData = CDSessionData.GetCDSessionObject();
                sessionData.IsUserLoggedIn = false;
                SessionDataSerializer.Serialize(sessionData);
            }
            catch (Exception ex)
            {
                log.Error("SignoutToAvoidUAC Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Frees a drive letter still held by an old mapping with "net use X: /delete". Does
        /// nothing for an empty letter; failures, such as a letter already free, are only logged.
        /// </summary>
        public static void DeleteUnUsedDriveLetter(string driveLetter)
        {
            if (driveLetter == "")
            {
                return;
            }
            try
            {
                var startInfo = new ProcessStartInfo("cmd", "/c net use " + driveLetter.TrimEnd(':') + ": /delete /y");
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                using (Process process = Process.Start(startInfo))
                {
                    if (process.WaitForExit(5000) && process.ExitCode != 0)
                    {
                        log.Info("DeleteUnUsedDriveLetter " + driveLetter + ": " + process.StandardError.ReadToEnd().Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("DeleteUnUsedDriveLetter Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes LastUsedDrive.tmp, which LoadingSplash reads before the next mapping.
        /// </summary>
        private static void SerializeLastUsedDrive(string driveLetter)
        {
            Directory.CreateDirectory(SessionDataSerializer.tempRootFolder);
            using (Stream stream = File.Create(SessionDataSerializer.tempRootFolder + "LastUsedDrive.tmp"))
            {
                new BinaryFormatter().Serialize(stream, new SerializedData { data = driveLetter });
            }
        }

        private void ShowBalloon(BalloonKind kind, string title, string text)
        {
            lastBalloon = kind;
            trayIcon.ShowBalloonTip(BalloonTimeout, title, text, ToolTipIcon.Info);
        }

        private void scheduleWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = UpcommingMaintenance.UpcommingMaintenanceSchedule();
        }

        private void scheduleWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            maintenanceData = (MaintenanceData)e.Result;
            if (maintenanceData.IsScheduleItemsAvailable)
            {
                ShowBalloon(BalloonKind.Maintenance, Localization.SystemTrayIcon.TrayIconBallonTooltipTitle, Localization.SystemTrayIcon.NotifyMaintenanceBalloontext);
            }
        }

        /// <summary>
        /// Raised on a worker thread; the balloon is shown on the tray's own thread.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            log.Info("Network available: " + e.IsAvailable);
            if (!e.IsAvailable)
            {
                uiContext.Post(state => ShowBalloon(BalloonKind.Info, Localization.SystemTrayIcon.NotifyOffline, Localization.SystemTrayIcon.SOLLERENOfflineMessage), null);
            }
        }

        private void trayIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            try
            {
                if (lastBalloon == BalloonKind.Update)
                {
                    Process.Start(downloadUrl);
                }
                else if (lastBalloon == BalloonKind.Maintenance)
                {
                    new ScheduledMaintenance(maintenanceData).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                log.Error("trayIcon_BalloonTipClicked Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Login is offered only while signed out; Logout and Guest only while signed in.
        /// </summary>
        private void trayMenu_Popup(object sender, EventArgs e)
        {
            CDSessionData sessionData = SessionDataSerializer.DeSerialize();
            bool isLoggedIn = sessionData != null && sessionData.IsUserLoggedIn;
            menuLogin.Enabled = !isLoggedIn;
            menuLogout.Enabled = isLoggedIn;
            menuGuest.Enabled = isLoggedIn;
        }

        /// <summary>
        /// Login and Guest both open the connector, which offers both.
        /// </summary>
        private void menuStartConnector_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Path.Combine(Application.StartupPath, "DalvaRa.exe"));
            }
            catch (Exception ex)
            {
                log.Error("menuStartConnector_Click Exception: " + ex.Message);
            }
        }

        private void menuLogout_Click(object sender, EventArgs e)
        {
            mappedDrive = SessionDataSerializer.DeSerialize()?.MapDriveResultData?.MappedDriveLetter;
            SignoutToAvoidUAC();
        }

        private void menuNotification_Click(object sender, EventArgs e)
        {
            new ScheduledMaintenance(UpcommingMaintenance.UpcommingMaintenanceSchedule()).ShowDialog();
        }

        private void menuSWUpdate_Click(object sender, EventArgs e)
        {
            SoftwareUpgradeMetadata upgrade = UpcommingMaintenance.SoftwareUpgrade();
            if (upgrade.IsSoftwareUpgradeAvailable)
            {
                downloadUrl = upgrade.DownloadUrl;
                ShowBalloon(BalloonKind.Update, Localization.SystemTrayIcon.UpdateBalloon, Localization.SystemTrayIcon.UpdateBalloontext);
            }
        }

        private void menuHelp_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(UpcommingMaintenance.AccessingSOLLERENConfig().Settings["HelpURL"].Value);
            }
            catch (Exception ex)
            {
                log.Error("menuHelp_Click Exception: " + ex.Message);
            }
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            try
            {
                MessageBox.Show("Version " + UpcommingMaintenance.AccessingSOLLERENConfig().Settings["AboutVersion"].Value, Localization.SystemTrayIcon.TrayIconMenuitemAbout);
            }
            catch (Exception ex)
            {
                log.Error("menuAbout_Click Exception: " + ex.Message);
            }
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            trayIcon.Visible = false;
            ExitThread();
        }
    }
}
