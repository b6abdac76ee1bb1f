using System;
using System.Configuration;
using log4net;
using Microsoft.Win32;

namespace IWBConnector.Utils.Common
{
    /// <summary>
    /// Resets the drive labels cached in the user's WebDAV registry entries of one address, so the
    /// next rename writes them afresh.
    /// </summary>
    public static class WebDAVCachePath
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebDAVCachePath));

        public static void ClearWebDavPathCache(string webDavUrl)
        {
            try
            {
                using (RegistryKey entries = Registry.CurrentUser.OpenSubKey(ConfigurationManager.AppSettings["SubKey"], true))
                {
                    if (entries == null)
                    {
                        return;
                    }
                    // Entries of a host are named like "##host@SSL#DavWWWRoot#app1#site".
                    string prefix = "##" + new Uri(webDavUrl).DnsSafeHost + "@";
                    foreach (string name in entries.GetSubKeyNames())
                    {
                        if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        {
                            using (RegistryKey entry = entries.OpenSubKey(name, true))
                            {
                                entry.DeleteValue("_LabelFromDesktopINI", false);
                                entry.DeleteValue("_LabelFromReg", false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ClearWebDavPathCache Exception: " + ex.Message);
            }
        }
    }
}
