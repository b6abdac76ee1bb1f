using System.Globalization;
using System.Threading;
using log4net;

namespace IWBConnector.Utils.Common
{
    /// <summary>
    /// Reads the resource texts in the language installed on this machine.
    /// </summary>
    public static class SOLLERENInstalledLanguage
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SOLLERENInstalledLanguage));

        /// <summary>
        /// Sets the calling thread's UI culture to the installed UI language.
        /// </summary>
        public static void SetUICultureInfo(string serverLocation)
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
            log.Info("SetUICultureInfo: " + serverLocation + " => " + CultureInfo.InstalledUICulture.Name);
        }
    }
}
