/*
 * Forces NetworkDriveLabel into the label values of selected child registry keys under the current
 * user. Constructing an instance reads CloudDeskWebDAVUrl and sets the shared static suffix
 * regWebDAVSubkey. The static CheckDriveName uses that suffix, so an instance must be built first
 * for the "dav" suffix to apply. CheckDriveName opens HKCU\SubKey and picks children whose names
 * end with the suffix. It writes _LabelFromDesktopINI and _LabelFromReg through full paths built
 * from BaseKey, then creates a copy of the last match without "#DavWWWRoot" and labels that too.
 */
using System;
using log4net;
using log4net.Config;
using DalvaRa.Localization;
using System.Configuration;
using DalvaRa.Utils.Common;
using System.Linq;
using CDCommunicator.Implementation;
using CDCommunicator.Interfaces;
using Microsoft.Win32;

namespace IWBConnector.Utils.Common
{
    public class RenameCloudMappedDrive
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(RenameCloudMappedDrive));

        #region Member Variables       

        private IIWBCommunicator iwbCommunicator = new IWBCommunicator();
        private CDSessionData _CDSessionData = SessionDataSerializer.DeSerialize();
        /// <summary>
        /// BaseKey and SubKey are read once, when the type initializes. BaseKey must be a full path
        /// starting with a root name such as HKEY_CURRENT_USER, because the static
        /// Registry.GetValue and SetValue take it. SubKey is relative to HKCU, and BaseKey must
        /// name that same key for the labelled paths to match the keys enumerated and created
        /// through keyUser.
        /// </summary>
        static string BasekeyOriginal = System.Configuration.ConfigurationManager.AppSettings["BaseKey"];
        static string Subkey = System.Configuration.ConfigurationManager.AppSettings["SubKey"];
        static string NetworkDriveLabel = DalvaRa.Localization.IWBConnector.CDDriveLabel;
        /// <summary>
        /// This field is shared by every instance and by the static CheckDriveName. It stays
        /// "app1#site" until a constructor sees a non-empty URL, and a later empty URL leaves the
        /// last value in place.
        /// </summary>
        static string regWebDAVSubkey = "app1#site";


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RenameCloudMappedDrive"/> class.
        /// </summary>
        public RenameCloudMappedDrive()
        {
            try
            {
                string cloudDeskWebDAVUrl = ConfigurationManager.AppSettings["CloudDeskWebDAVUrl"];
                if (!string.IsNullOrEmpty(cloudDeskWebDAVUrl))
                {
                    // For example, a URL ending "site/dav" selects "app1#site#dav#", while one
                    // ending "site/dav/" or "site" selects "app1#site".
                    if (cloudDeskWebDAVUrl.EndsWith("site/dav"))
                    {
                        regWebDAVSubkey = "app1#site#dav#";
                    }
                    else
                    {
                        regWebDAVSubkey = "app1#site";
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, regWebDAVSubkey keeps its previous value.
                log.Error("InitRegWebDAVSubKey Exception ReanameCloudMappedDrive" + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Every failure, including a missing SubKey that leaves keyUser null, is logged and
        /// swallowed; userIdString is not read. keyUser is closed on every path.
        /// </summary>
        public static void CheckDriveName(string userIdString)
        {
            RegistryKey keyUser=null;
            try
            {
                log.Info("--------------------------------------------------------INSIDE ReanameCloudMappedDrive - -------------------------------------------------------------------------------------------");
                log.Info("ReanameCloudMappedDrive() - CheckDriveName");

                int count = 0;
                string basekey = string.Empty;
                var userID = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                string subkey1 = string.Empty;
                log.Info("In ReanameCloudMappedDrive : CheckDriveName()::user:" + userID);
                log.Info("In ReanameCloudMappedDrive : Subkey" + Subkey);
                log.Info("In ReanameCloudMappedDrive : Subkey" + Registry.CurrentUser);
                RegistryKey hive = Registry.CurrentUser;  
                log.Info("In ReanameCloudMappedDrive : Subkey" + hive.ToString());

                // Subtree write access is needed for the CreateSubKey call further down.
                keyUser = hive.OpenSubKey(Subkey, RegistryKeyPermissionCheck.ReadWriteSubTree);

                string[] subkeyNames = keyUser.GetSubKeyNames();
                log.Info("In ReanameCloudMappedDrive : CheckDriveName()::subkeyNames.count:" + subkeyNames.Length.ToString());

                log.Info("In ReanameCloudMappedDrive :newlistkeyid)" + regWebDAVSubkey);
                // The match is case-sensitive and tests only the end of each key name.
                var newlist = subkeyNames.Where(n => n.EndsWith(regWebDAVSubkey));

                foreach (string subkey in newlist)
                {
                    log.Info("PPPPPPPPPPPPPPPPPIn ReanameCloudMappedDrive :  foreach (var subkey in newlist)");
                    log.Info("In ReanameCloudMappedDrive :  foreach (var subkey in newlistkey)" + subkey);
                    log.Info("In ReanameCloudMappedDrive :  foreach (var subkey in newlistkeyid)" + regWebDAVSubkey);
                    if (subkey.EndsWith(regWebDAVSubkey))
                    {
                        subkey1 = subkey;
                        log.Info("In ReanameCloudMappedDrive : CheckDriveName()::subkey:" + subkey);
                        basekey = BasekeyOriginal + @"\" + subkey;
                        log.Info("In ReanameCloudMappedDrive : CheckDriveName()::Basekey:" + basekey);
                       
                        // The third argument of Registry.GetValue is the default value. A missing
                        // value therefore returns the boxed RegistryValueKind.String, which never
                        // equals the label string and so leads to a write. A missing key returns
                        // null.
                        var value = Registry.GetValue(basekey, "_LabelFromDesktopINI", RegistryValueKind.String);
                        log.Info("In ReanameCloudMappedDrive : CheckDriveName()::value:" + value);
                        
                        var value1 = Registry.GetValue(basekey, "_LabelFromReg", RegistryValueKind.String);
                        log.Info("In ReanameCloudMappedDrive : CheckDriveName()::value1:" + value1);
                        
                        // Object.Equals compares against the label string, so any other content,
                        // including a non-string value, is overwritten.
                        if ((value == null) || (value.Equals(string.Empty)) || (!value.Equals(NetworkDriveLabel)))
                        {
                            log.Info("In ReanameCloudMappedDrive : CheckDriveName(if (value == null:::");
                            Registry.SetValue(basekey, "_LabelFromDesktopINI", NetworkDriveLabel, RegistryValueKind.String);
                            basekey = BasekeyOriginal;
                        }
                        // basekey is rebuilt here because the branch above resets it to
                        // BasekeyOriginal.
                        basekey = BasekeyOriginal + @"\" + subkey;
                        if ((value1 == null) || (value1.Equals(string.Empty)) || (!value1.Equals(NetworkDriveLabel)))
                        {
                            log.Info("In ReanameCloudMappedDrive : CheckDriveName(if (value1 == null:::");
                            Registry.SetValue(basekey, "_LabelFromReg", NetworkDriveLabel, RegistryValueKind.String);
                            basekey = BasekeyOriginal;
                        }

                        count = count + 1;
                    }
                }
                // subkey1 holds only the last matched name, so at most one extra key is created
                // however many keys matched.
                if (count != 0)
                {
                    log.Info("In ReanameCloudMappedDrive : CheckDriveName ==> Setting Reg Entries for Open/Save As Dialogs...");
                    // For example, "srv#DavWWWRoot#app1#site" becomes "srv#app1#site". A name
                    // without that text stays unchanged, and CreateSubKey then just opens the
                    // existing key.
                    string subkeyintended = subkey1.Replace("#DavWWWRoot", "").Trim();
                    // The handle is closed at once because the two values below are written by
                    // path rather than through the key.
                    keyUser.CreateSubKey(subkeyintended, RegistryKeyPermissionCheck.ReadWriteSubTree).Close();

                    Registry.SetValue(BasekeyOriginal + @"\" + subkeyintended, "_LabelFromDesktopINI", NetworkDriveLabel, RegistryValueKind.String);
                    Registry.SetValue(BasekeyOriginal + @"\" + subkeyintended, "_LabelFromReg", NetworkDriveLabel, RegistryValueKind.String);
                }

            }
            catch (Exception ex)
            {
                log.Info("Exception in ReanameCloudMappedDrive............." + ex.Message);
            }
            finally
            {
                if (keyUser != null)
                {
                    keyUser.Close();
                }
            }
        }
    }
}
