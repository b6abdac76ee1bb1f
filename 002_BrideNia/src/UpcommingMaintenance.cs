/*
 * Fetches the maintenance status and upgrade information over HTTP, using URLs from a config file
 * located next to the assembly. Both public methods follow the same steps: read the settings,
 * apply the proxy choice, download the reply, load it as XML and copy selected elements into a new
 * result object. Any exception is logged and swallowed, so callers always get an object back,
 * possibly with only its defaults or partly filled.
 */
using log4net;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;

namespace BrideNia
{
    public class UpcommingMaintenance
    {
        /// <summary>
        /// Logs under the SystemTrayIcon type's logger, so messages from this class appear in that
        /// category.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(SystemTrayIcon));
        /// <summary>
        /// Returns default MaintenanceData when the config, network or XML step fails. Fields
        /// assigned before a failure keep their values.
        /// </summary>
        public static MaintenanceData UpcommingMaintenanceSchedule()
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            var maintenanceData = new MaintenanceData();
            try
            {
                var appSection = AccessingSOLLERENConfig();

                request = WebRequest.Create(appSection.Settings["MaintenanceURL"].Value.ToString()) as HttpWebRequest;
                AddProxyDetails(ref request);
                string responseText;

                using (response = request.GetResponse() as HttpWebResponse)
                {
                    var strmReader = new StreamReader(response.GetResponseStream());

                    responseText = strmReader.ReadToEnd();
                    // An empty body skips all parsing and leaves every field at its default.
                    if (responseText != "")
                    {

                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, the document cannot load external DTDs or entities.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(responseText);
                        // Items are counted under the root's first child, and only the first item
                        // is read. For example, if that child holds three entries, only
                        // ChildNodes[0] supplies the dates, service and target.
                        int scheduleCount = xmlDoc.DocumentElement.ChildNodes[0].ChildNodes.Count;
                        maintenanceData.IsScheduleItemsAvailable = scheduleCount > 0;
                        if (maintenanceData.IsScheduleItemsAvailable)
                        {
                            // Convert.ToDateTime parses using the current culture. A missing
                            // element or an unparsable date throws here, and the exception is
                            // caught below.
                            maintenanceData.CreationDate = Convert.ToDateTime(xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0]["CreationDate"].InnerText.ToString());
                            maintenanceData.FromDate = Convert.ToDateTime(xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0]["FromDate"].InnerText.ToString());
                            maintenanceData.Service = xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0]["Service"].InnerText;
                            maintenanceData.Target = xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0]["Target"].InnerText;
                            maintenanceData.Todate = Convert.ToDateTime(xmlDoc.DocumentElement.ChildNodes[0].ChildNodes[0]["ToDate"].InnerText.ToString());
                        }
                        // Status is read even when no schedule items exist. If the root has no
                        // Status element, this throws and IsUnderMaintanance stays unset.
                        maintenanceData.Status = xmlDoc.DocumentElement["Status"].InnerText;
                        // The comparison ignores case, so "Maintenance" and "MAINTENANCE" both
                        // count as under maintenance.
                        maintenanceData.IsUnderMaintanance = (string.Compare(maintenanceData.Status, "maintenance", true) == 0);

                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in UpcommingMaintenanceSchedule:" + ex.Message);

            }
            return maintenanceData;
        }

        public static SoftwareUpgradeMetadata SoftwareUpgrade()
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            string responseText;
            var softwareUpgradeMetadata = new SoftwareUpgradeMetadata();

            try
            {

                var appSection = AccessingSOLLERENConfig();
                String appVersion = appSection.Settings["AboutVersion"].Value;
                

                // The URL is built from config. A base B and an AboutVersion of 1.2 give
                // B/sollerenMeetingRoom/1.2/win32.
                request = WebRequest.Create(appSection.Settings["SoftwareUpgrade"].Value + "/sollerenMeetingRoom/" + appVersion + "/win32") as HttpWebRequest;
                AddProxyDetails(ref request);

                using (response = request.GetResponse() as HttpWebResponse)
                {
                    var strmReader = new StreamReader(response.GetResponseStream());

                    responseText = strmReader.ReadToEnd();
                    var xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    if (responseText != "")
                    {
                        xmlDoc.LoadXml(responseText);
                        // Availability depends on the child count of the root's first child, but
                        // the values below are read from elements directly under the root.
                        int scheduleCount = xmlDoc.DocumentElement.ChildNodes[0].ChildNodes.Count;
                        softwareUpgradeMetadata.IsSoftwareUpgradeAvailable = scheduleCount > 0;

                        if (softwareUpgradeMetadata.IsSoftwareUpgradeAvailable)
                        {
                            // This date comes from InnerXml, while the other fields use InnerText.
                            softwareUpgradeMetadata.CreationDate = Convert.ToDateTime(xmlDoc.DocumentElement["CreationDate"].InnerXml.ToString());
                            softwareUpgradeMetadata.AppName = xmlDoc.DocumentElement["AppName"].InnerText.ToString();
                            softwareUpgradeMetadata.DownloadUrl = xmlDoc.DocumentElement["DownloadUrl"].InnerText.ToString();
                            softwareUpgradeMetadata.Version = xmlDoc.DocumentElement["Version"].InnerText.ToString();
                            softwareUpgradeMetadata.Platform = xmlDoc.DocumentElement["Platform"].InnerText.ToString();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in SoftwareUpgrade:" + ex.Message);

            }
            return softwareUpgradeMetadata;
        }

        /// <summary>
        /// Uses the system default proxy only when it carries credentials. Otherwise Proxy is set
        /// to null, so the request goes out directly.
        /// </summary>
        private static void AddProxyDetails(ref HttpWebRequest request)
        {
            var proxy = WebRequest.DefaultWebProxy;
            if (proxy.Credentials != null)
            {
                log.Info("Proxy details from IE");
                request.Proxy = proxy;
            }
            else
            {
                log.Info("No Proxy details.");
                request.Proxy = null;
            }
        }

        /// <summary>
        /// Each call reopens DalvaRa.exe.config from the executing assembly's folder, not the
        /// running application's own config. A missing key makes Settings[...] null, and the
        /// callers' catch blocks absorb the resulting exception.
        /// </summary>
        internal static AppSettingsSection AccessingSOLLERENConfig()
        {
            var configFileMap = new ExeConfigurationFileMap();
            var fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DalvaRa.exe.config");

            configFileMap.ExeConfigFilename = fileName;

            var config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
            var appSection = (AppSettingsSection)config.GetSection("appSettings");

            return appSection;
        }
    }
}
