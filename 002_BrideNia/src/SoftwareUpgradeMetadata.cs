/*
 * Holds the result of a software upgrade check. UpcommingMaintenance.SoftwareUpgrade fills it from
 * the server's XML reply. Each property reads or writes its backing field directly, with no
 * validation.
 */
using System;

namespace BrideNia
{
    public class SoftwareUpgradeMetadata
    {
        private string appName = string.Empty;
        /// <summary>
        /// Set to the local time when the object is created, and replaced only when an upgrade is
        /// reported.
        /// </summary>
        private DateTime creationDate = DateTime.Now;
        /// <summary>
        /// Stays false when the request fails, the reply is empty or the reply lists no items, so
        /// callers can check this flag alone.
        /// </summary>
        private bool isSoftwareUpgradeAvailable = false;
        private string downloadUrl = string.Empty;
        private string version = string.Empty;
        private string platform = string.Empty;

        public string AppName
        {
            get
            {
                return appName;
            }
            set
            {
                appName = value;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                return creationDate;
            }
            set
            {
                creationDate = value;
            }
        }

        public string DownloadUrl
        {
            get
            {
                return downloadUrl;
            }
            set
            {
                downloadUrl = value;
            }
        }

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        public string Platform
        {
            get
            {
                return platform;
            }
            set
            {
                platform = value;
            }
        }

        public bool IsSoftwareUpgradeAvailable
        {
            get
            {
                return isSoftwareUpgradeAvailable;
            }
            set
            {
                isSoftwareUpgradeAvailable = value;
            }
        }
    }
}
