/*
 * Shows a borderless splash with a marquee progress bar while a background worker signs the user
 * in, maps a WebDAV network drive and relabels that drive in the current user's registry. The
 * constructor picks the registry subkey suffix from the configured WebDAV URL and starts the
 * worker once the form is shown. The worker runs ConnectingCloudServer and then, on the UI thread,
 * closes the splash and re-enables the parent form. ConnectingCloudServer requests an access code,
 * stores the user id and URL in the shared session object, starts a WMI watcher on the WebDAV
 * registry tree, maps the drive and, on success, rewrites the label values and serializes the
 * session. Mapping failures and exceptions show a message and then end every DalvaRa process,
 * while the WMI handler keeps reapplying the labels until one pass finds a matching key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Configuration;
using DalvaRa.Utils.NetworkDriveMapper.Common;
using DalvaRa.Utils.NetworkDriveMapper.Implementation;
using DalvaRa.Utils.NetworkDriveMapper.Interfaces;
using DalvaRa.Utils.Common;
using Message = System.Windows.Forms.Message;
using IWBConnector.Utils.Common;
using DalvaRa.Localization;
using BrideNia;

namespace DalvaRa
{
    public partial class LoadingSplash : Form
    {
         /// <summary>
         /// Flag values passed to SendMessageTimeout. RenameCloudDeskDrive is the only caller in
         /// this class, and it uses only SMTO_NOTIMEOUTIFNOTHUNG.
         /// </summary>
         [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            /// <summary>
            /// Under the Win32 semantics, the timeout does not run out while the receiving window
            /// keeps responding.
            /// </summary>
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        //Broadcast a message to all top-level windows to update the drive name on "My Computer" in windows explorer.
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        public const int msg = 0x1A;
        /// <summary>
        /// Broadcast handle that addresses all top-level windows. It is wrapped into ptr below and
        /// used as the SendMessageTimeout target.
        /// </summary>
        private const int HWND_BROADCAST = 0xffff;

        /// <summary>
        /// Win32 SendMessageTimeout. lpdwResult receives each message's result, which
        /// RenameCloudDeskDrive discards.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessageTimeout(
            IntPtr hWnd,
            uint Msg,
            UIntPtr wParam,
            IntPtr lParam,
            SendMessageTimeoutFlags fuFlags,
            uint uTimeout,
            out UIntPtr lpdwResult);

        /// <summary>
        /// Target handle for the WM_SETTINGCHANGE broadcast in RenameCloudDeskDrive.
        /// </summary>
        IntPtr ptr = (IntPtr)(HWND_BROADCAST);
        const uint WM_SETTINGCHANGE = 0x1A;

        private const string SERVICE_NAME = "WebClient";

        /// <summary>
        /// BasekeyOriginal must be a full path that starts with a hive name, because
        /// Registry.GetValue and SetValue take it directly. Subkey is opened under
        /// Registry.CurrentUser, so it is relative to that hive. Both have to name the same key, or
        /// label reads and writes miss the subkeys listed from Subkey.
        /// </summary>
        string BasekeyOriginal = ConfigurationManager.AppSettings["BaseKey"];
        string Subkey = ConfigurationManager.AppSettings["SubKey"];

        /// <summary>
        /// Static, so every splash instance shares it. Its default is replaced by
        /// InitRegWebDAVSubKey, and it serves as the name suffix that CheckDriveName and
        /// UpdateDriveNameInRegistry match registry subkeys against.
        /// </summary>
        private static string regWebDAVSubkey = "app1#site";

        /// <summary>
        /// Shadows the inherited Control.Parent property. Inside this class it means the form
        /// passed to the constructor, which is disabled during sign-in and re-enabled afterwards.
        /// </summary>
        private Form Parent = null;
        private BackgroundWorker worker = null;

        /// <summary>
        /// Created and started by StartMonitoringRegistryEvents and stopped by
        /// RegistryTreeChangeEventHandle once a relabel pass finds a matching key.
        /// </summary>
        private ManagementEventWatcher watcher;

        /// <summary>
        /// The logger is registered under the Program type, so entries from this splash appear
        /// under that logger name.
        /// </summary>
        protected static readonly log4net.ILog log
            = log4net.LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// These credentials come from the constructor and go to both GetSecurityAccessCode and
        /// MapWebDAVDrive.
        /// </summary>
        private string UserName = string.Empty;
        private string Password = string.Empty;
        private string langId = string.Empty;

        /// <summary>
        /// The text written to both _LabelFromDesktopINI and _LabelFromReg for each matching WebDAV
        /// subkey.
        /// </summary>
        string NetworkDriveLabel = Localization.IWBConnector.CDDriveLabel;  //Cloudesk (W:)

        /// <summary>
        /// Static and empty by default. trayIcon_BalloonTipClickedforUpgrade opens it.
        /// </summary>
        public static string downLoadUrl = string.Empty;

        /// <summary>
        /// Set from communicator.GetUserId after a successful access-code request.
        /// UpdateDriveNameInRegistry appends it to regWebDAVSubkey, so it has to be filled before
        /// the registry watcher starts.
        /// </summary>
        string userIdString = string.Empty;
        /// <summary>
        /// This URL drives cache clearing, drive mapping and the session's WebDavURLWithUID.
        /// CheckDriveName also uses its host when it has to create the WebDAV keys.
        /// </summary>
        string CloudDeskWebDAVUrl = ConfigurationManager.AppSettings["CloudDeskWebDAVUrl"];

        /// <summary>
        /// Stores the credentials and parent form, sets regWebDAVSubkey from configuration, and
        /// wires the worker. Nothing talks to the server until the Shown event fires.
        /// </summary>
        public LoadingSplash(Form parent, string username, string password)
        {
            log.Info("Loading Splash - LoadingSplash");
            InitializeComponent();

            // Loads log4net settings from the application configuration file.
            log4net.Config.XmlConfigurator.Configure();

            // The same color goes into both TransparencyKey and BackColor. That makes the form
            // background transparent and leaves only the label and progress bar visible, replacing
            // the LightGray the designer sets.
            Color tansparentColor = ColorTranslator.FromHtml("#5696B6");
            
            // Runs before the worker can start, so regWebDAVSubkey is final by the time
            // CheckDriveName reads it.
            InitRegWebDAVSubKey();

            TransparencyKey = tansparentColor;

            this.BackColor = tansparentColor;

            UserName = username;
            Password = password;

            Parent = parent;

            // The sign-in starts once the splash is on screen, because the worker closes it when
            // done.
            worker = new BackgroundWorker();
            // No RunWorkerCompleted handler is attached. worker_DoWork does its own cleanup
            // through Invoke at the end.
            worker.DoWork += this.worker_DoWork;
            Shown += (sender, e) => worker.RunWorkerAsync();
        }

        /// <summary>
        /// Picks the registry suffix from the CloudDeskWebDAVUrl setting. If the setting is missing
        /// or empty, regWebDAVSubkey keeps its current value. Any exception is only logged, with
        /// the same result.
        /// </summary>
        private void InitRegWebDAVSubKey()
        {
            try
            {
                log.Info("Inside LoadingSplash: InitRegWebDAVSubKey() ==> CPOM Version No : " + System.Configuration.ConfigurationManager.AppSettings["AboutVersion"]);
                string cloudDeskDavWWWRootUrl = ConfigurationManager.AppSettings["CloudDeskWebDAVUrl"];

                if (!String.IsNullOrEmpty(cloudDeskDavWWWRootUrl))
                {
                    // A URL ending in site/dav selects app1#site#dav#. Any other non-empty URL
                    // selects app1#site.
                    if (cloudDeskDavWWWRootUrl.EndsWith("site/dav"))
                    {
                        //app1#site#dav#
                        regWebDAVSubkey = @"app1#site#dav#";

                    }
                    else
                    {
                        //app1#site
                        regWebDAVSubkey = @"app1#site";

                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("InitRegWebDAVSubKey Exception" + ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread, so the sign-in reaches this splash and
        /// its parent only through Invoke.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            log.Info("Loading Splash - worker_DoWork");
            ConnectingCloudServer();
            // Reached on every path through ConnectingCloudServer that did not end the process,
            // including a null session or a rejected access code. Invoke marshals the close and
            // the re-enable onto the UI thread.
            Invoke((MethodInvoker)delegate
            {
                this.Close();

                // Undoes the disable done at the start of ConnectingCloudServer, so the parent
                // form accepts input again after the splash closes.
                Parent.Enabled = true;
            });
        }
      
        private void ConnectingCloudServer()
        {
            log.Info("Loading Splash - ConnectingCloudServer");

            // The value also decides the RenameCloudDeskDrive argument later: only "EUROPE" passes
            // the GUID. This line sits outside the try block below.
            string ServerLocation = System.Configuration.ConfigurationManager.AppSettings["ServerName"].ToString();
            // Runs before any localized message text is read in this method.
            IWBConnector.Utils.Common.SOLLERENInstalledLanguage.SetUICultureInfo(ServerLocation);

            // If there is no session object, the method does nothing and the worker simply closes
            // the splash.
            CDSessionData sessionData = CDSessionData.GetCDSessionObject();

            if (sessionData != null)
            {
                // Blocks the parent form for the whole sign-in. This runs through Invoke because
                // the method executes on the worker thread.
                Invoke((MethodInvoker)delegate { Parent.Enabled = false; });

                try
                {   
                   
                    CDCommunicator.Interfaces.IIWBCommunicator communicator = new CDCommunicator.Implementation.IWBCommunicator();
                    // A non-empty ExceptionDetails means the request failed. Otherwise an empty
                    // SecurityAccessCode is still treated as a failure below.
                    CDCommunicator.Abstracts.GetSecurityAccessCodeResult result = communicator.GetSecurityAccessCode(UserName, Password);

                    if (!string.IsNullOrEmpty(result.ExceptionDetails))
                    {
                        HideProgressControls();

                        // The comparison ignores case. These three results get the generic
                        // username/password prompt, and any other detail text is shown as it is.
                        if (string.Compare(result.ExceptionDetails, "InvalidUserName", true) == 0 ||
                            string.Compare(result.ExceptionDetails, "Fail", true) == 0 ||
                            string.Compare(result.ExceptionDetails, "ErrorMessage", true) == 0)
                        {
                            Invoke((MethodInvoker)(() => CustomtMessageBox.Show(Localization.IWBConnector.EnterUsernamePwdMsg, Localization.IWBConnector.ErroMappingDriveMsgTitle,
                                                System.Windows.Forms.MessageBoxButtons.OK)));
                        }
                        else
                        {
                            Invoke((MethodInvoker)(() => CustomtMessageBox.Show(result.ExceptionDetails, Localization.IWBConnector.ErroMappingDriveMsgTitle,
                                                System.Windows.Forms.MessageBoxButtons.OK)));
                        }
                    }
                    else
                    {

                        // Logs only whether a code arrived, never the code itself.
                        log.Info("securityAccessCode received: " + !string.IsNullOrEmpty(result.SecurityAccessCode));

                        if (!string.IsNullOrEmpty(result.SecurityAccessCode))
                        {

                            // An empty string comes back if the last-used-drive file is missing or
                            // cannot be read, and it is passed on as is.
                            string lastUsedDriveLetter = DeSerializeLastUsedDrive();

                            SystemTrayIcon.DeleteUnUsedDriveLetter(lastUsedDriveLetter);

                            // The user id must be stored before StartMonitoringRegistryEvents,
                            // because the watcher's handler matches subkey names on
                            // regWebDAVSubkey + userIdString.
                            userIdString = communicator.GetUserId();

                            sessionData.UID = userIdString;

                            log.Info("In LoadingSplash : Saving CloudDeskWebDAVUrl in ...");
                            sessionData.WebDavURLWithUID = CloudDeskWebDAVUrl;

                            //Start Drive Label & Registry Control
                            
                            //monitor before renaming & resetting webdav registry entries
                            StartMonitoringRegistryEvents();

                            log.Info("In LoadingSplash : Calling ClearWebDavPathCache from ConnectingCloudServer...");
                            // Clears cached entries for this URL before the new mapping.
                            WebDAVCachePath.ClearWebDavPathCache(CloudDeskWebDAVUrl);

                            log.Info("In LoadingSplash : CloudDeskWebDAVUrl:" + CloudDeskWebDAVUrl);

                            INetworkDriveMapper networkDriveMapper = new NetworkDriveMapper();
                            // A MapDriveStatus of 0 counts as success. Any other value is turned
                            // into an error message below.
                            MapDriveResult mapDriveresult = networkDriveMapper.MapWebDAVDrive(UserName, Password, CloudDeskWebDAVUrl);

                            log.Info("Loading Splash - MAPPEEEDD");

                            sessionData.MapDriveResultData = mapDriveresult;
            
                            log.Info("In LoadingSplash : MapDrive Result:" + sessionData.MapDriveResultData);

                            if (mapDriveresult.MapDriveStatus == 0)
                            {
                                sessionData.IsUserLoggedIn = true;
                                sessionData.SecurityAccessCode = result.SecurityAccessCode;
                                WriteToStandardOutput("SUCCESS");

                                #region Update Reg Entries for Changes Made in Cloud Desk Drive Label - "(C:)" to Cloud Desk (C:)

                                log.Info("--------------------------------------------------------CALLING RENAMECLOUDDESKDRIVE-------------------------------------------------------------------------------------------");

                                // Only the "EUROPE" server location passes the access-code GUID.
                                // Every other location passes an empty string.
                                if (ServerLocation == "EUROPE")
                                {
                                    RenameCloudDeskDrive(result.GUID);
                                }
                                else
                                {
                                    RenameCloudDeskDrive("");
                                }

                                #endregion

                                // The session is written out only on a successful mapping. The
                                // failure branches change IsUserLoggedIn in memory only.
                                SessionDataSerializer.Serialize(sessionData);
                            }
                            else
                            {
                                HideProgressControls();

                                string errorMessage = string.Empty;

                                sessionData.IsUserLoggedIn = false;

                                WriteToStandardOutput("ERROR");

                                // Each listed status selects its own localized text. Any other
                                // non-zero status leaves errorMessage empty and falls back to
                                // msgUserNotAuth at the check below.
                                if (mapDriveresult.MapDriveStatus == 31)
                                {
                                    errorMessage = Localization.IWBConnector.MapDriveError31;
                                }
                                else if (mapDriveresult.MapDriveStatus == 33)
                                {
                                    errorMessage = Localization.IWBConnector.MapDriveError33;
                                }
                                else if (mapDriveresult.MapDriveStatus == 67)
                                {
                                    errorMessage = Localization.IWBConnector.MapDriveError67;
                                }
                                else if (mapDriveresult.MapDriveStatus == 1244)
                                {
                                    errorMessage = Localization.IWBConnector.MapDriveError1244;
                                }
                                else if (mapDriveresult.MapDriveStatus == 1219)
                                {
                                    errorMessage = Localization.IWBConnector.MapDriveError1219;
                                }
                                else if (mapDriveresult.MapDriveStatus == 1202)
                                {
                                    errorMessage = Localization.IWBConnector.MapDriveError1202;
                                }

                                log.Error("In LoadingSplash : mapDriveresult.MapDriveStatus == " + mapDriveresult.MapDriveStatus + ":" + errorMessage);

                                errorMessage = string.IsNullOrEmpty(errorMessage) ? Localization.IWBConnector.msgUserNotAuth : errorMessage;

                                // Invoke is synchronous, so the worker waits here until the
                                // message box call returns before closing the splash.
                                Invoke((MethodInvoker)(() => CustomtMessageBox.Show(errorMessage, Localization.IWBConnector.ErroMappingDriveMsgTitle,
                                                                    System.Windows.Forms.MessageBoxButtons.OK)));
                                // KillCurrentInstace ends this process, so the worker's final
                                // Invoke in worker_DoWork never runs on this path.
                                Invoke((MethodInvoker)Close);
                                KillCurrentInstace();
                            }
                        }
                        else
                        {
                            // No error detail and no access code. The message is shown, but the
                            // process is not ended, so the splash closes and the parent is
                            // re-enabled as usual.
                            HideProgressControls();

                            sessionData.IsUserLoggedIn = false;
                            WriteToStandardOutput("ERROR");

                            log.Error("Error" + Localization.IWBConnector.ErroMappingDriveMsg);
                            Invoke((MethodInvoker)(() => CustomtMessageBox.Show(Localization.IWBConnector.ErroMappingDriveMsg, Localization.IWBConnector.ErroMappingDriveMsgTitle,
                                                    System.Windows.Forms.MessageBoxButtons.OK)));
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches failures from the communicator, cache clearing, drive mapping and
                    // the registry relabelling, for example an invalid CloudDeskWebDAVUrl that the
                    // Uri constructor rejects.
                    HideProgressControls();

                    sessionData.IsUserLoggedIn = false;
                    log.Error("In LoadingSplash : ConnectingCloudServer Error" + e.Message);

                    string error = string.Empty;
                    // An exception with an empty message shows msgUserNotAuth instead.
                    error = string.IsNullOrEmpty(e.Message) ? Localization.IWBConnector.msgUserNotAuth : e.Message;

                    Invoke((MethodInvoker)(() => CustomtMessageBox.Show(error, Localization.IWBConnector.ErroMappingDriveMsgTitle,
                                                System.Windows.Forms.MessageBoxButtons.OK)));
                    Invoke((MethodInvoker)Close);
                    KillCurrentInstace();
                }
            }
        }

        #region To AvoidMultipleInstance

        /// <summary>
        /// Deletes the single-instance marker first, since once this process is killed it can no
        /// longer remove it. Then it kills every process named DalvaRa, the current one last so
        /// that it lives to kill the others.
        /// </summary>
        private static void KillCurrentInstace()
        {
            string path11 = SessionDataSerializer.tempSingleInstanceFile;
            if (File.Exists(path11))
            {
                File.Delete(path11);
            }

            // GetProcessesByName matches the executable name without its extension.
            Process[] processList = Process.GetProcessesByName("DalvaRa");
            int currentProcessId = Process.GetCurrentProcess().Id;
            Process currentProcess = null;
            foreach (Process process in processList)
            {

                if (process != null)
                {
                    if (process.Id == currentProcessId)
                    {
                        currentProcess = process;
                        continue;
                    }
                    process.Kill();
                }
            }
            // Null when the current process is not named DalvaRa. In that case only the other
            // DalvaRa processes are ended and the method returns.
            currentProcess?.Kill();
        }

        private static void trayIcon_BalloonTipClickedforUpgrade(object sender, EventArgs e)
        {
            // Opens downLoadUrl through the shell with its default handler.
            System.Diagnostics.Process.Start(downLoadUrl);
            log.Info("Loading Splash - trayIcon_BalloonTipClickedforUpgrade");
        }

        private static void trayIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            log.Info("Loading Splash - trayIcon_BalloonTipClicked");
            string path = SessionDataSerializer.tempSingleInstanceFile;
            ScheduledMaintenance objScheduled = null; ;
            // The maintenance dialog opens only when the single-instance marker file is absent.
            if (!File.Exists(path))
            {
                objScheduled = new ScheduledMaintenance();
                objScheduled.ShowDialog();
            }
        }
        #endregion

        private void HideProgressControls()
        {
            log.Info("Loading Splash - HideProgressControls");
            // Called from the worker thread, so the visibility change is marshalled onto the UI
            // thread.
            Invoke((MethodInvoker)delegate
            {
                LoginProgress.Visible = false;
                lblLoginStatus.Visible = false;
            });
        }

        /// <summary>
        /// Returns the stored drive letter, or an empty string when the file is missing or
        /// deserialization throws.
        /// </summary>
        private string DeSerializeLastUsedDrive()
        {
            log.Info("Loading Splash - DeSerializeLastUsedDrive");

            BrideNia.SerializedData tmpofLastUsedDrive = null;

            string lastusedDrive = string.Empty;

            try
            {
                string path = SessionDataSerializer.tempRootFolder;
                // Joined without a separator, so tempRootFolder must end with one for the file to
                // sit inside that folder.
                string tmpFile = path + "LastUsedDrive.tmp";

                if (File.Exists(tmpFile))
                {
                    using (Stream stream = File.Open(tmpFile, FileMode.Open))
                    {
                        BinaryFormatter bFormatter = new BinaryFormatter();
                        // With this binder, any type other than SerializedData makes Deserialize
                        // throw. That lands in the catch below and yields an empty string.
                        bFormatter.Binder = new LastUsedDriveBinder();
                        tmpofLastUsedDrive = (BrideNia.SerializedData)bFormatter.Deserialize(stream);
                       lastusedDrive = tmpofLastUsedDrive.data;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("DeSerializeLastUsedDrive Exception" + e.Message);
            }

            return lastusedDrive;
        }

        // Only allows the last used drive type to be deserialized
        private sealed class LastUsedDriveBinder : SerializationBinder
        {
            /// <summary>
            /// Only the full type name is compared. The assembly name is ignored, so a
            /// SerializedData recorded under any assembly binds to the local type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(BrideNia.SerializedData).FullName)
                {
                    return typeof(BrideNia.SerializedData);
                }

                // This also fires for types nested inside the stored graph, so SerializedData may
                // only hold fields of types that need no binding.
                throw new SerializationException("Unexpected type in last used drive file: " + typeName);
            }
        }

        
        private void WriteToStandardOutput(string outputString)
        {
            log.Info("Loading Splash - WriteToStandardOutput");
            // Prints SUCCESS or ERROR on standard output as well as to the log.
            Console.WriteLine(outputString);

            log.Info("In LoadingSplash : OutputString" + outputString);
        }

        private void RenameCloudDeskDrive(string GUID)
        {
            //Broadcast a message to all top-level windows to update the drive name on "My Computer" in windows explorer.
            UIntPtr SMTO_NO_Reply;
            // Broadcasts WM_SETTINGCHANGE to every top-level window with a 1000 ms timeout per
            // window, so windows such as Explorer can reread drive names. This happens before the
            // label values are written below.
            SendMessageTimeout(ptr, WM_SETTINGCHANGE, System.UIntPtr.Zero, System.IntPtr.Zero, SendMessageTimeoutFlags.SMTO_NOTIMEOUTIFNOTHUNG, 1000, out SMTO_NO_Reply);

            //Just calls once to change the cloud desk drive name.
            CheckDriveName(GUID);
        }
             
        /// <summary>
        /// Sets both label values on each subkey of Subkey whose name ends with regWebDAVSubkey,
        /// creating the base key and two WebDAV subkeys first if Subkey is missing. For example, a
        /// match named ##host@SSL#DavWWWRoot#app1#site also gets a sibling ##host@SSL#app1#site
        /// with the same labels. That sibling is derived only from the last matching name.
        /// </summary>
        public void CheckDriveName(string GUID)
        {
            log.Info("--------------------------------------------------------INSIDE RENAMECLOUDDESKDRIVE-------------------------------------------------------------------------------------------");
            int i = 0;
            string basekey = string.Empty, Basekey1 = string.Empty;

            string user = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
            string subkeyFound = string.Empty;

            string SearchKey = string.Empty;

            log.Info("In LoadingSplash : heckDriveName()::user:"+ user);

            //Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Subkey, true) -  Second parameter will make it Accessable for Write
            Microsoft.Win32.RegistryKey baseKeyObj = Microsoft.Win32.Registry.CurrentUser;
            // ReadWriteSubTree opens the key for writing, which CreateSubKey at the end of this
            // method needs. OpenSubKey returns null when the key does not exist.
            baseKeyObj = baseKeyObj.OpenSubKey(Subkey, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (baseKeyObj == null)
            {
                //create registry entries and set reference to "baseKeyObj"
                //open all webdav regsitry entries (prepopulated with url)
                string host =string.Empty;

                // Creates the base key so the two subkeys below have a parent. Each returned
                // handle is closed at once.
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Subkey).Close();
                
                // DnsSafeHost gives just the host name of the WebDAV URL for the subkey names. An
                // invalid URL throws here.
                host = new Uri(CloudDeskWebDAVUrl).DnsSafeHost;
                // Both created names end in app1#site, so they match below only when
                // regWebDAVSubkey is app1#site.
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Subkey+ "\\##"+host+"@SSL#app1#site").Close();
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Subkey+"\\##"+host+"@SSL#DavWWWRoot#app1#site").Close();
                // The keys CreateSubKey returns are closed, so the base key is reopened here to get
                // a writable handle.
                baseKeyObj = Microsoft.Win32.Registry.CurrentUser;
                baseKeyObj = baseKeyObj.OpenSubKey(Subkey, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);

            }

            // With no subkeys or no match, the loop below does nothing and i stays 0.
            string[] subkeyNames = baseKeyObj.GetSubKeyNames();

            log.Info("In LoadingSplash : CheckDriveName()::subkeyNames.count:" + subkeyNames.Length.ToString());

            if (!string.IsNullOrEmpty(GUID))
            {

                SearchKey = @regWebDAVSubkey;

            }
            else
            {
                SearchKey = @regWebDAVSubkey;
            }

            // The same suffix test is applied again inside the loop. subkeyFound ends up holding
            // the last matching name.
            IEnumerable<string> results = subkeyNames.Where(n => n.EndsWith(SearchKey));

            foreach (string result in results)
            {               
                if (result.EndsWith(SearchKey))
                {
                    subkeyFound = result;

                    log.Info("In LoadingSplash : CheckDriveName()::subkey:" + result);

                    basekey = BasekeyOriginal + "\\" + result;

                    log.Info("In LoadingSplash : CheckDriveName()::Basekey:" + basekey);

                    // The third argument is the default that GetValue returns when the value is
                    // absent. A missing value therefore comes back as that enum rather than null,
                    // still differs from NetworkDriveLabel, and is written.
                    object value = Microsoft.Win32.Registry.GetValue(basekey, "_LabelFromDesktopINI", Microsoft.Win32.RegistryValueKind.String);

                    log.Info("In LoadingSplash : CheckDriveName()::value:" + value);

                    object value1 = Microsoft.Win32.Registry.GetValue(basekey, "_LabelFromReg", Microsoft.Win32.RegistryValueKind.String);

                    log.Info("In LoadingSplash : CheckDriveName()::value1:" + value1);

                    //"Cloud Desk RTC Dev Branch (D:)"
                    if (value == null || value.Equals(string.Empty) || !value.Equals(NetworkDriveLabel))
                    {
                        log.Info("In LoadingSplash : CheckDriveName(if (value == null:::");
                        Microsoft.Win32.Registry.SetValue(basekey, "_LabelFromDesktopINI", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);

                        basekey = BasekeyOriginal;
                    }

                    basekey = BasekeyOriginal + "\\" + result;

                    if (value1 == null || value1.Equals(string.Empty) || !value1.Equals(NetworkDriveLabel))
                    {
                         log.Info("In LoadingSplash : CheckDriveName(if (value1 == null:::");
                        Microsoft.Win32.Registry.SetValue(basekey, "_LabelFromReg", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);

                        basekey = BasekeyOriginal;
                    }
                                        
                    i++;
                }
            }

            // i counts matching subkeys. The Open/Save As entry is added only when at least one
            // matched.
            if (i != 0)
            {
                string wdurl_for_OpenSaveAsDialogs = string.Empty;

                
                log.Info("In LoadingSplash : CheckDriveName ==> Setting Reg Entries for Open/Save As Dialogs...");

                // #1 Remove 'DavWWWRoot' from the found subkey name
                // #2 Add the url to the Reg Entries used by the Open/Save As Dialogs

                wdurl_for_OpenSaveAsDialogs = subkeyFound.Replace("#DavWWWRoot", "").Trim();

                // The key is created through the writable handle and then filled through the full
                // BasekeyOriginal path, so both paths must name the same key.
                baseKeyObj.CreateSubKey(wdurl_for_OpenSaveAsDialogs, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree).Close();

                Microsoft.Win32.Registry.SetValue(BasekeyOriginal + "\\" + wdurl_for_OpenSaveAsDialogs, "_LabelFromDesktopINI", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);
                Microsoft.Win32.Registry.SetValue(BasekeyOriginal + "\\" + wdurl_for_OpenSaveAsDialogs, "_LabelFromReg", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);
            }

            // Closes the handle from OpenSubKey. The label writes above went through
            // Registry.SetValue and do not depend on it.
            baseKeyObj.Close();
        }

        #region Registry Stoppers

        /**
         * Changes to the registry edit behavior trigger registry listeners that may land in a "registry edit loop"(Huge CPU consumption)
         * */

        // Uses WMI Registry Change Listeners for the User's Web DAV Registry tree
        private void StartMonitoringRegistryEvents()
        {
            // The WMI registry provider only accepts hives such as HKEY_USERS for this event, not
            // HKEY_CURRENT_USER. That is why the query addresses the current user's tree by SID.
            try
            {
                log.Info("Inside StartMonitoringRegistryEvents...");

                //SID is any Security principal user and Group
                string sidOfUser = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value;

                //Forms the WMI query used to monitor WebDAV Registry Entries
                string webDAVRegEntryPath = sidOfUser + "\\\\" + Subkey.Replace("\\", "\\\\");

                // Backslashes are doubled because they are escape characters inside WQL string
                // literals. For Subkey A\B, the RootPath becomes <SID>\\A\\B.
                log.Info("Inside StartMonitoringRegistryEvents... webDAVRegEntryPath : " + webDAVRegEntryPath);

                StringBuilder webDAVEntriesQueryStr = new StringBuilder();
                webDAVEntriesQueryStr.Append("SELECT * FROM RegistryTreeChangeEvent WHERE ");
                // RegistryTreeChangeEvent fires for changes anywhere under RootPath, including the
                // label writes this class makes itself.
                webDAVEntriesQueryStr.Append(@"Hive = 'HKEY_USERS' ");
                webDAVEntriesQueryStr.Append(@"AND RootPath = '" + webDAVRegEntryPath + "'");
               
                log.Info("Inside StartMonitoringRegistryEvents... webDAVEntriesQueryStr : " + webDAVEntriesQueryStr.ToString());

                var query = new WqlEventQuery(webDAVEntriesQueryStr.ToString());
                watcher = new ManagementEventWatcher(query);
                // Events arrive on a WMI thread, not the UI thread, so the handler must not touch
                // controls directly.
                watcher.EventArrived += new EventArrivedEventHandler(RegistryTreeChangeEventHandle);

                log.Info("Inside StartMonitoringRegistryEvents...Starting Registry Change Event Listener...");

                // Start returns immediately. If setting up the watcher throws, the error is only
                // logged and sign-in continues without it.
                watcher.Start();                
            }
            catch (Exception e)
            {
                log.Error("Exception in StartMonitoringRegistryEvents : " + e.Message);
            }
        }

        // Handler for the Registry Change event on WebDAV Registry Entries
        private void RegistryTreeChangeEventHandle(object sender, EventArrivedEventArgs e)
        {
            // Every write the handler makes inside the watched tree raises another event, so this
            // handler can run repeatedly until the watcher stops.
            log.Info("Inside StartMonitoringRegistryEvents...Inside Registry Change Event Listener...");

            //fix DM WebDAV Registry Entries
            bool isWebDAVRegistryFixed = UpdateDriveNameInRegistry();

            // If no matching subkey was found, the handler blocks here until another matching
            // event arrives. Otherwise it stops the watcher so later registry changes are no
            // longer handled.
            if (!isWebDAVRegistryFixed)
            {
                log.Info("Inside StartMonitoringRegistryEvents... Calling watcher.WaitForNextEvent() ");
                watcher.WaitForNextEvent();
            }
            else
            {
                log.Info("Inside StartMonitoringRegistryEvents... DM WebDAV Registry Entries Renamed : Stopping Reg Stopper");
                watcher.Stop();
            }
        }

        // WebDAV Registry Entries fixer
        private bool UpdateDriveNameInRegistry()
        {
            // Works like CheckDriveName, but matches names ending with regWebDAVSubkey followed by
            // userIdString. For example, with app1#site and id 42 it matches names ending in
            // app1#site42. It returns true as soon as one subkey matched, even if no value had to
            // change.
            bool isRenamed = false;

            try
            {
                log.Info("--------------------------------------------------------INSIDE UpdateDriveNameInRegistry-------------------------------------------------------------------------------------------");
                log.Info("Inside UpdateDriveNameInRegistry...");

                //Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Subkey,true) -  Second parameter will make it Accessable for Write
                Microsoft.Win32.RegistryKey baseKeyObj = Microsoft.Win32.Registry.CurrentUser;
                // If Subkey does not exist, this returns null. GetSubKeyNames then throws, the
                // catch logs it, and the method returns false.
                baseKeyObj = baseKeyObj.OpenSubKey(Subkey, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);

                int i = 0;
                string basekey = string.Empty, Basekey1 = string.Empty;

                string user = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                string subkeyFound = string.Empty;

                string[] subkeyNames = baseKeyObj.GetSubKeyNames();

                log.Info(" UpdateDriveNameInRegistry HandleEvent()::subkeyNames.count:" + subkeyNames.Length.ToString());

                // userIdString must already be set. Before GetUserId fills it, only the bare
                // regWebDAVSubkey suffix would match.
                IEnumerable<string> results = subkeyNames.Where(n => n.EndsWith(regWebDAVSubkey + userIdString));

                foreach (string result in results)
                {
                    if (result.EndsWith(regWebDAVSubkey + userIdString))
                    {
                        subkeyFound = result;

                        log.Info("UpdateDriveNameInRegistry()::subkey:" + result);

                        basekey = BasekeyOriginal + "\\" + result;

                        log.Info("UpdateDriveNameInRegistry()::Basekey:" + basekey);

                        object value = Microsoft.Win32.Registry.GetValue(basekey, "_LabelFromDesktopINI", Microsoft.Win32.RegistryValueKind.String);

                        log.Info("UpdateDriveNameInRegistry()::value:" + value);

                        object value1 = Microsoft.Win32.Registry.GetValue(basekey, "_LabelFromReg", Microsoft.Win32.RegistryValueKind.String);

                        log.Info("UpdateDriveNameInRegistry()::value1:" + value1);

                        //"Cloud Desk RTC Dev Branch (D:)"
                        if (value == null || value.Equals(string.Empty) || !value.Equals(NetworkDriveLabel))
                        {
                            log.Info(" UpdateDriveNameInRegistry(if (value == null:::");
                            Microsoft.Win32.Registry.SetValue(basekey, "_LabelFromDesktopINI", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);

                            basekey = BasekeyOriginal;
                            isRenamed = true;
                        }

                        basekey = BasekeyOriginal + "\\" + result;

                        if (value1 == null || value1.Equals(string.Empty) || !value1.Equals(NetworkDriveLabel))
                        {
                            log.Info(" UpdateDriveNameInRegistry(if (value1 == null:::");
                            Microsoft.Win32.Registry.SetValue(basekey, "_LabelFromReg", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);

                            basekey = BasekeyOriginal;
                            isRenamed = true;
                        }

                        i++;
                    }
                }

                if (i != 0)
                {
                    string wdurl_for_OpenSaveAsDialogs = string.Empty;

                    log.Info("In UpdateDriveNameInRegistry : CheckDriveName ==> Setting Reg Entries for Open/Save As Dialogs...");

                    // #1 Remove 'DavWWWRoot' from the found subkey name
                    // #2 Add the url to the Reg Entries used by the Open/Save As Dialogs

                    wdurl_for_OpenSaveAsDialogs = subkeyFound.Replace("#DavWWWRoot", "").Trim();

                    baseKeyObj.CreateSubKey(wdurl_for_OpenSaveAsDialogs, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree).Close();

                    Microsoft.Win32.Registry.SetValue(BasekeyOriginal + "\\" + wdurl_for_OpenSaveAsDialogs, "_LabelFromDesktopINI", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);
                    Microsoft.Win32.Registry.SetValue(BasekeyOriginal + "\\" + wdurl_for_OpenSaveAsDialogs, "_LabelFromReg", NetworkDriveLabel, Microsoft.Win32.RegistryValueKind.String);

                    // Reaching this point means at least one subkey matched, which is what stops
                    // the watcher in the event handler.
                    isRenamed = true;
                }

                //refresh registry
                baseKeyObj.Close();
            }
            catch (Exception e)
            {
                log.Error("Exception in UpdateDriveNameInRegistry : " + e.Message);
            }

            // False when nothing matched or an exception occurred, which keeps the watcher waiting
            // for the next event.
            return isRenamed;
        }

        #endregion

    }
}
