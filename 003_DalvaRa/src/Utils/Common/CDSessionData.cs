using System;
using DalvaRa.Utils.NetworkDriveMapper.Common;

namespace DalvaRa.Utils.Common
{
    /// <summary>
    /// The signed-in user's session. One object serves the whole process; it starts from the
    /// session a sign-in saved, so later processes see the same login state.
    /// </summary>
    [Serializable]
    public class CDSessionData
    {
        private static CDSessionData sessionObject;

        public bool IsUserLoggedIn { get; set; }

        public string SecurityAccessCode { get; set; }

        public string UID { get; set; }

        public string WebDavURLWithUID { get; set; }

        public MapDriveResult MapDriveResultData { get; set; }

        public static CDSessionData GetCDSessionObject()
        {
            if (sessionObject == null)
            {
                sessionObject = SessionDataSerializer.DeSerialize() ?? new CDSessionData();
            }
            return sessionObject;
        }
    }
}
