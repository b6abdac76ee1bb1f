using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using log4net;

namespace DalvaRa.Utils.Common
{
    /// <summary>
    /// Saves the session to the user's temp folder and reads it back, and names the marker file
    /// of the open connector window.
    /// </summary>
    public static class SessionDataSerializer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SessionDataSerializer));

        public static readonly string tempRootFolder = Path.Combine(Path.GetTempPath(), "IWBConnector") + Path.DirectorySeparatorChar;

        public static readonly string tempSingleInstanceFile = tempRootFolder + "SingleInstance.tmp";

        private static readonly string sessionFile = tempRootFolder + "SessionData.tmp";

        public static void Serialize(CDSessionData sessionData)
        {
            Directory.CreateDirectory(tempRootFolder);
            using (Stream stream = File.Create(sessionFile))
            {
                new BinaryFormatter().Serialize(stream, sessionData);
            }
        }

        /// <summary>
        /// Returns the saved session, or null when none is saved or it can't be read.
        /// </summary>
        public static CDSessionData DeSerialize()
        {
            try
            {
                if (File.Exists(sessionFile))
                {
                    using (Stream stream = File.OpenRead(sessionFile))
                    {
                        return (CDSessionData)new BinaryFormatter().Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("SessionDataSerializer.DeSerialize Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Removes the marker of the open connector window.
        /// </summary>
        public static void ClearOneInstanceData()
        {
            if (File.Exists(tempSingleInstanceFile))
            {
                File.Delete(tempSingleInstanceFile);
            }
        }
    }
}
