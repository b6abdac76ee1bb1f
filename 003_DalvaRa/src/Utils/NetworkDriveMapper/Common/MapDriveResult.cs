using System;

namespace DalvaRa.Utils.NetworkDriveMapper.Common
{
    /// <summary>
    /// Outcome of a WebDAV drive mapping. MapDriveStatus 0 is success; any other value is the
    /// error code the mapping returned. Stored inside the session, so it serializes.
    /// </summary>
    [Serializable]
    public class MapDriveResult
    {
        public string MappedDriveLetter { get; set; }

        public int MapDriveStatus { get; set; }

        public string ExceptionDetails { get; set; }

        public override string ToString()
        {
            return MappedDriveLetter + " (" + MapDriveStatus + ")";
        }
    }
}
