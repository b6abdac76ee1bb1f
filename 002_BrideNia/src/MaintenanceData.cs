using System;

namespace BrideNia
{
    /// <summary>
    /// Filled in by UpcommingMaintenance.UpcommingMaintenanceSchedule; every field keeps its
    /// default when the feed is empty, lists no items or fails to parse.
    /// </summary>
    public class MaintenanceData
    {
        /// <summary>
        /// True when the feed lists at least one schedule item; only the first item is kept.
        /// </summary>
        private bool isScheduleItemsAvailable = false;
        private DateTime creationDate;
        private DateTime fromDate;
        private DateTime todate;
        private string service = string.Empty;
        private string target = string.Empty;
        private string status = string.Empty;
        /// <summary>
        /// True when the feed's status reads "maintenance", with or without schedule items.
        /// </summary>
        private bool isUnderMaintanance = false;

        public bool IsScheduleItemsAvailable
        {
            get
            {
                return isScheduleItemsAvailable;
            }
            set
            {
                isScheduleItemsAvailable = value;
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

        public DateTime FromDate
        {
            get
            {
                return fromDate;
            }
            set
            {
                fromDate = value;
            }
        }

        public DateTime Todate
        {
            get
            {
                return todate;
            }
            set
            {
                todate = value;
            }
        }

        public string Service
        {
            get
            {
                return service;
            }
            set
            {
                service = value;
            }
        }

        public string Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        public bool IsUnderMaintanance
        {
            get
            {
                return isUnderMaintanance;
            }
            set
            {
                isUnderMaintanance = value;
            }
        }
    }
}
