/*
 * Shows a login form, checks for scheduled maintenance, signs the user in through a modal loading
 * splash and then acts on the result. Login starts from the button or from Enter pressed in either
 * text box or on the form. If a maintenance window is active, the maintenance dialog is shown
 * instead of logging in. Otherwise both fields must be non-empty, and success is read afterwards
 * from the shared session object's IsUserLoggedIn flag. Closing the form deletes the temporary
 * single-instance file, raises the login event and ends the process unless a user is logged in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using log4net;
using log4net.Config;
using BrideNia;

using Common = IWBConnector.Utils.Common;
using System.Configuration;
using DalvaRa.Localization;

namespace DalvaRa
{
    /// <summary>
    /// This class provides the Login form UI to the IWBConnector
    /// The intial screen to login into the CD account
    /// It also performs the basic checks needed after/at login.
    /// </summary>
    public partial class CDLogin : Form
    {
        /// <summary>
        /// One logger, keyed to this type, shared by every instance and by the static handlers.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(CDLogin));

        /// <summary>
        /// Static flag read by BtnLogin_Click: when true, the splash is shown TopMost and the
        /// mapped drive is not opened after a successful login.
        /// </summary>
        public static bool isRenbetixCall = false;
     
        /// <summary>
        /// Read only by trayIcon_BalloonTipForUpgradeClicked, which trims it and hands it to the
        /// shell.
        /// </summary>
        public static string UpgradeURL=string.Empty;

        public delegate void ClosseLoginScreen();

        /// <summary>
        /// Backing field for EventHandelerLogin, invoked directly in CDLogin_Load and
        /// CDLogin_FormClosing. BtnLogin_Click sets it to null before the maintenance dialog, so a
        /// later close raises nothing.
        /// </summary>
        private ClosseLoginScreen EventHandelerCloseLoginScreen;
        public event ClosseLoginScreen EventHandelerLogin
        {
            // Lock-free add: the handler is combined with a snapshot and published only if the
            // field still holds that snapshot. If two threads subscribe at once, one
            // CompareExchange returns the other's result, the loop retries on it, and neither
            // handler is lost.
            add
            {
                ClosseLoginScreen handler = EventHandelerCloseLoginScreen;
                ClosseLoginScreen tmp;
                do
                {
                    tmp = handler;
                    ClosseLoginScreen newHandler = (ClosseLoginScreen)Delegate.Combine(tmp, value);
                    handler = Interlocked.CompareExchange<ClosseLoginScreen>(ref EventHandelerCloseLoginScreen, newHandler, tmp);
                } while (handler != tmp);
            }
            // Same retry loop for removal. Removing a handler that was never added leaves the list
            // unchanged, so the exchange succeeds on the first pass.
            remove
            {
                ClosseLoginScreen handler = EventHandelerCloseLoginScreen;
                ClosseLoginScreen tmp;
                do
                {
                    tmp = handler;
                    ClosseLoginScreen newHandler = (ClosseLoginScreen)Delegate.Remove(tmp, value);
                    handler = Interlocked.CompareExchange<ClosseLoginScreen>(ref EventHandelerCloseLoginScreen, newHandler, tmp);
                } while (handler != tmp);
            }
        }
        /// <summary>
        /// Both values are passed to AnalyticsPoster after a successful login.
        /// </summary>
        string tid = string.Empty;
        string userAgent = string.Empty;

        /// <summary>
        /// CDLogin class constructor
        /// </summary>
        public CDLogin()
        {
            log.Info("CDLogin - CDLogin");
            InitializeComponent();
           
            // The AppSettings indexer yields null when the key is absent.
            tid = ConfigurationManager.AppSettings["tid"];   
          
            OperatingSystem os = Environment.OSVersion;
            userAgent = ConfigurationManager.AppSettings["userAgent"];
            // The setting is a format string that receives the OS version string as its first
            // argument. A missing setting makes string.Format throw here, inside the constructor.
            userAgent = string.Format(userAgent, os.VersionString);
            //When you want a control to go flicker-free, you must set both the UserPaint and
            //AllPaintingInWmPaint style bits to get rid of flicker, and set the DoubleBuffer bit if you are drawing into a non-buffered display,
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Applies the style bits set above right away.
            this.UpdateStyles(); 
        }

        /// <summary>
        /// This function is called when the form loads; it raises the login event
        /// and sets the window title.
        /// </summary>
        private void CDLogin_Load(object sender, EventArgs e)
        {
            log.Info("CDLogin - CDLogin_Load");
                // With no subscribers the field is null, so it is checked before invoking.
                if (EventHandelerCloseLoginScreen != null)
                {
                    EventHandelerCloseLoginScreen();
                }
           // The title is set after any subscribers have run.
           Text = Localization.IWBConnector.LoginTitle;

            log.Info("CDLogin - CDLogin_Load - END");
        }

        /// <summary>
        /// Called when the scheduled maintenance screen closes; hides the login form
        /// and exits the application when raised from an event.
        /// </summary>
        /// <param name="FromEvent">The event that closed the maintenance screen</param>
        private void cdScheduledMaintenance_EvenHandlerCloseScreen(string FromEvent)
        {
            try
            {
                log.Info("cdScheduledMaintenance_EvenHandlerCloseScreen FromEvent" + FromEvent);
                Visible = false;

                // Any value other than the empty string, null included, ends the process with exit
                // code 1. An empty string only hides the form.
                if (FromEvent != "")
                {
                    Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                log.Error("cdScheduledMaintenance_EvenHandlerCloseScreen" + ex.Message);
            }
        }

        /// <summary>
        ///  Event handler for button login
        /// </summary>
        private void BtnLogin_Click(object sender, EventArgs e)
        {
            log.Info("CDLogin - BtnLogin_Click");
            log.Info("Logging in....");

            try
            {
                
                // Maintenance is checked before the fields, so during maintenance the typed
                // credentials are ignored.
                MaintenanceData maintenancedata = UpcommingMaintenance.UpcommingMaintenanceSchedule();
               
                if ((maintenancedata != null) && (maintenancedata.IsUnderMaintanance))
                {
                    
                    log.Info("Inside BtnLogin_Click if ((maintenancedata != null) && (maintenancedata.IsUnderMaintanance))");
                    ScheduledMaintenance cdScheduledMaintenanceScreen = new ScheduledMaintenance(maintenancedata);
                    cdScheduledMaintenanceScreen.EvenHandlerCloseScreenLogin += new ScheduledMaintenance.ClosePreviousScreendelegateLogin(cdScheduledMaintenance_EvenHandlerCloseScreen);
                    // Drops every subscriber, so CDLogin_FormClosing will not raise the event
                    // after the maintenance dialog.
                    EventHandelerCloseLoginScreen = null;
                    cdScheduledMaintenanceScreen.ShowDialog();
                }
                else
                {
                    // Text is trimmed, so whitespace-only input counts as empty. Focus goes to the
                    // username box if it is empty, otherwise to the password box.
                    if (string.IsNullOrEmpty(UsernameTxtbx.Text.Trim()) || string.IsNullOrEmpty(PasswordTxtbx.Text.Trim()))
                    {
                        MessageBox.Show(Localization.IWBConnector.EnterUsernamePwdMsg, Localization.IWBConnector.ErroMappingDriveMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (string.IsNullOrEmpty(UsernameTxtbx.Text.Trim()))
                            UsernameTxtbx.Focus();
                        else PasswordTxtbx.Focus();
                    }

                    // Runs only when both fields are non-empty, so the failure branch above never
                    // falls through into a login.
                    if (!string.IsNullOrEmpty(UsernameTxtbx.Text.Trim()) && !string.IsNullOrEmpty(PasswordTxtbx.Text.Trim()))
                    {
                        // Loads the log4net settings from the application configuration before the
                        // sign-in runs.
                        XmlConfigurator.Configure();
                        log.Info("Logging in to IWBConnector.");
                        if (isRenbetixCall)
                        {
                            // The splash gets the untrimmed text. ShowDialog blocks until the
                            // splash closes, so the session check below sees whatever state it
                            // left behind.
                            LoadingSplash cdLoadingSplash = new LoadingSplash(this, UsernameTxtbx.Text.ToString(), PasswordTxtbx.Text.ToString());
                            cdLoadingSplash.TopMost = true;
                            cdLoadingSplash.ShowDialog();
                        }
                        else
                        {
                            LoadingSplash cdLoadingSplash = new LoadingSplash(this, UsernameTxtbx.Text.ToString(), PasswordTxtbx.Text.ToString());
                            
                            cdLoadingSplash.ShowDialog();
                        }

                        // Success comes from the shared session object, not from a return value of
                        // the splash.
                        if (Utils.Common.CDSessionData.GetCDSessionObject().IsUserLoggedIn)
                        {
                            AnalyticsPoster analyticsPoster = new AnalyticsPoster(tid, userAgent);
                            string gaTrackingString = "t=event&ea=LoggedIn&ec=UserLoggedIn"; //Event: user logged in
                            analyticsPoster.PostData(gaTrackingString);

                            log.Info("CDLogin - BtnLogin_Click - After Loading Splash");
                            // The session is deserialized again so its UID can be passed to the
                            // drive-name check.
                            Utils.Common.CDSessionData cdsessionObj = Utils.Common.SessionDataSerializer.DeSerialize();
                            string UserID = cdsessionObj.UID;

                            IWBConnector.Utils.Common.RenameCloudMappedDrive.CheckDriveName(UserID);

                            log.Info("CDLogin - CDSessionData.GetCDSessionObject().IsUserLoggedIn");
                            if (!isRenbetixCall)
                            {
                                log.Info("--------------------------------------------------------!isRenbetixCall -------------------------------------------------------------------------------------------");
                                // The drive is opened only when this is not a Renbetix call and
                                // GetMichiganPC returns false.
                                bool IsMichiganPC = IWBConnector.Utils.Common.FindSOLLERENMichiganMachine.GetMichiganPC();
                                if (!IsMichiganPC)
                                    OpenMappedDriveInExlorer();
                            }
                            Close();
                        }
                        else
                        {
                            // After a failed login both boxes are cleared and the form stays open
                            // for another try.
                            UsernameTxtbx.Text = string.Empty;
                            PasswordTxtbx.Text = string.Empty;
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
                log.Error("Login Exception:" + ex.Message);
                // The user is told of any failure. One after the sign-in, such as opening the
                // drive, leaves the session logged in, so the form closes as a finished login does.
                MessageBox.Show(ex.Message, Localization.IWBConnector.ErroMappingDriveMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (Utils.Common.CDSessionData.GetCDSessionObject().IsUserLoggedIn)
                {
                    Close();
                }
            }
        }


        private static void OpenMappedDriveInExlorer()
        {
            log.Info("CDLogin - OpenMappedDriveInExlorer");
            // The path is the drive letter plus ":\", so "Z" becomes "Z:\". Shell execute with the
            // "open" verb opens that root folder. Any exception here reaches the catch in
            // BtnLogin_Click.
            Utils.Common.CDSessionData seesionObj = Utils.Common.SessionDataSerializer.DeSerialize();
            string driveLetter = seesionObj.MapDriveResultData.MappedDriveLetter;
            ProcessStartInfo psInfo = new ProcessStartInfo
            {
                FileName = driveLetter + @":\",
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(psInfo);
        }

        private static void trayIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            log.Info("DLogin - trayIcon_BalloonTipClicked");
            
            string tempSingleInstanceFile = Utils.Common.SessionDataSerializer.tempSingleInstanceFile;
            ScheduledMaintenance cdScheduledMaintenanceScreen = null;
            // The maintenance dialog is shown only while the temporary single-instance file does
            // not exist.
            if (!File.Exists(tempSingleInstanceFile))
            {
                //Before Hitting Login
                cdScheduledMaintenanceScreen = new ScheduledMaintenance();
                cdScheduledMaintenanceScreen.ShowDialog();
            }
        }

        private static void trayIcon_BalloonTipForUpgradeClicked(object sender, EventArgs e)
        {
            Process.Start(UpgradeURL.Trim());
        }

        /// <summary>
        /// This functions called on key press for Username and Password Textbox
        /// </summary>
        private void UsernameTxtbx_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Both text boxes and the form share ValidateCredentials, so Enter in any of them
            // starts a login.
            ValidateCredentials(sender, e);
        }

        /// <summary>
        /// This functions called on key press for Username and Password Textbox
        /// </summary>
        private void PasswordTxtbx_KeyPress(object sender, KeyPressEventArgs e)
        {
            ValidateCredentials(sender, e);
        }

        /// <summary>
        /// This functions called on key press for the form
        /// </summary>
        private void CDLogin_KeyPress(object sender, KeyPressEventArgs e)
        {
            log.Info("CDLogin - CDLogin_KeyPress");
            ValidateCredentials(sender, e);
        }

        /// <summary>
        /// This function forwords to the ForgotPasswordURL
        /// </summary>

        private void LnkLblForgotPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Info("Requesting to Forgot Password URL!");
            // Does nothing when the setting is absent. Otherwise the link is marked visited and
            // the URL is handed to the shell.
            if (ConfigurationManager.AppSettings["ForgotPasswordURL"] != null)
            {
                LnkLblForgotPassword.LinkVisited = true;
                Process.Start(ConfigurationManager.AppSettings["ForgotPasswordURL"]);
            }
        }

        /// <summary>
        /// This function validates the user credentials
        /// </summary>
        private void ValidateCredentials(object sender, KeyPressEventArgs e)
        {
            // (char)Keys.Return is the carriage-return character (13) that the Enter key produces.
            if (e.KeyChar == (char)Keys.Return)
            {
                if ((!string.IsNullOrEmpty(UsernameTxtbx.Text.Trim())) && (!string.IsNullOrEmpty(PasswordTxtbx.Text.Trim())))
                {
                    // The key event args are passed on as plain EventArgs. BtnLogin_Click ignores
                    // both arguments and checks the fields again itself.
                    BtnLogin_Click(sender, e);
                    
                }
                else
                {
                    // Unlike the button path, this one logs the message and does not move the
                    // focus.
                    log.Error(Localization.IWBConnector.EnterUsernamePwdMsg);
                    MessageBox.Show(Localization.IWBConnector.EnterUsernamePwdMsg, Localization.IWBConnector.ErroMappingDriveMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// This function called on closing the form
        /// </summary>
        private void CDLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            log.Info("CDLogin - CDLogin_FormClosing");

            // The delete is tried once in the try and once more in the finally, each with its own
            // catch, so a failure here only logs and never stops the close.
            string tempSingleInstanceFile = Utils.Common.SessionDataSerializer.tempSingleInstanceFile;
            try
            {
                if (File.Exists(tempSingleInstanceFile))
                {
                    File.Delete(tempSingleInstanceFile);
                }
            }
            catch (Exception ex)
            {
                log.Error("CDLogin_FormClosing Exception : " + ex.Message);
            }
            finally
            {
                try
                {
                    if (File.Exists(tempSingleInstanceFile))
                    {
                        File.Delete(tempSingleInstanceFile);
                    }
                }
                catch (Exception finallyEx)
                {
                    log.Error("CDLogin_FormClosing Exception - finally Block: " + finallyEx.Message);
                }
               
            }
            // Raised on every close, including after a successful login.
            if (EventHandelerCloseLoginScreen != null)
            {
                EventHandelerCloseLoginScreen();
            }
            // Closing without a logged-in session quits the application with exit code 1. After a
            // successful login the close returns normally.
            if (!Utils.Common.CDSessionData.GetCDSessionObject().IsUserLoggedIn)
            {
                Environment.Exit(1);
            }
        }
    }
}
