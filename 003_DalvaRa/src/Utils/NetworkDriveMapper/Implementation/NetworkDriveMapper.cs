using DalvaRa.Utils.NetworkDriveMapper.Common;
using DalvaRa.Utils.NetworkDriveMapper.Interfaces;
using DalvaRa.Utils.Localization;
using log4net;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using aejw.Network;

namespace DalvaRa.Utils.NetworkDriveMapper.Implementation
{
    /// <summary>
    /// Class to Manage WebDAV Network drive mapping
    /// </summary>
    public class NetworkDriveMapper : INetworkDriveMapper
    {
        #region Private/Public Properties

        protected static readonly ILog log = LogManager.GetLogger(typeof(NetworkDriveMapper));
        public int drivecount=0;
        public string WebDAVUrl = string.Empty;
        public static string Driveletter="";
        /// <summary>
        /// Letters this instance has found taken (1202), so a retry skips every one of them.
        /// </summary>
        private string takenDriveLetters = string.Empty;
        #endregion
        #region Public Methods

        /// <summary>
        /// Maps the with web DAV drive.
        /// </summary>
        /// <param name="CDUserName">Name of the webdav user.</param>
        /// <param name="CDPassword">The webdav password.</param>
        /// <returns></returns>
        public MapDriveResult MapWebDAVDrive(string CDUserName, string CDPassword)
        {
            NetworkDrive oWebDavNetworkDrive = new NetworkDrive();
            MapDriveResult result = new MapDriveResult();
            try
            {
                // Driveletter is static and holds the last letter tried, so it is shared by every
                // instance and excludes that letter from this search, as do the letters this
                // instance has found taken.
                result.MappedDriveLetter = FindNextAvailableDriveLetter(Driveletter + takenDriveLetters); 

                Driveletter = result.MappedDriveLetter;

                // Force, non-persistent, no prompt and no saved credentials, so the mapping uses
                // only the given user name and password.
                oWebDavNetworkDrive.Force = true;
                oWebDavNetworkDrive.Persistent=false;
                oWebDavNetworkDrive.LocalDrive = result.MappedDriveLetter;
                oWebDavNetworkDrive.PromptForCredentials = false;
                oWebDavNetworkDrive.ShareName = WebDAVUrl;
                oWebDavNetworkDrive.SaveCredentials = false;
                result.MapDriveStatus = oWebDavNetworkDrive.MapDrive(CDUserName, CDPassword);
                // 1202 means the letter is taken: retry on the next letter. drivecount is never
                // reset, so across the object's lifetime at most 25 retries happen (0..24), one
                // per letter from 'z' down to 'b'.
                if (result.MapDriveStatus == 1202)
                {
                    if(drivecount <= 24)
                    {
                        drivecount++;
                        takenDriveLetters += result.MappedDriveLetter;
                        // The retry's result replaces this one, so the caller sees only the last
                        // attempt.
                        result = MapWebDAVDrive(CDUserName, CDPassword);
                    }
                }
                log4net.Config.XmlConfigurator.Configure();
                log.Info("oNetDrive.LocalDrive:"+result.MappedDriveLetter);
                log.Info("WebDAVUrl:" + WebDAVUrl);
            }
            catch(Exception exception)
            {
                result.ExceptionDetails = exception.Message;
                log.Error (exception.Message);
                MessageBox.Show(exception.Message, "IWB Connector Client - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                oWebDavNetworkDrive = null;
            }

            return result;
        }

        /// <summary>
        /// UnMaps the web DAV drive.
        /// </summary>
        /// <param name="mappedDriveLetter">The mapped drive letter.</param>
        public void UnMapWebDAVDrive(String mappedDriveLetter)
        {
            NetworkDrive oWebDavNetworkDrive = new NetworkDrive();

            try
            {
                oWebDavNetworkDrive.Force = true;
                oWebDavNetworkDrive.LocalDrive = mappedDriveLetter;
                oWebDavNetworkDrive.Persistent=true;
                oWebDavNetworkDrive.UnMapDrive();
                log.Info("UnMapWebDAVDrive");
                log.Info("Un Map LocalDrive :" + mappedDriveLetter); 
            }
            catch(Exception exception) 
            {
                // Errors here are shown but not logged, unlike the parameterless overload.
                MessageBox.Show(exception.Message, IWBConnectorUtils.ERROR);
            }
            finally
            {
                oWebDavNetworkDrive = null;
            }
        }      

        /// <summary>
        /// UnMaps the void dav drive when the mapped network drive for webDAV exists but the letter is not available.
        /// </summary>
        public void UnMapWebDAVDrive()
        {
            NetworkDrive oWebDavNetworkDrive = new NetworkDrive();

            try
            {
                oWebDavNetworkDrive.Force = true;
                // Targets whatever letter is currently the highest free one, the same letter
                // MapWebDAVDrive would choose next.
                oWebDavNetworkDrive.LocalDrive = FindNextAvailableDriveLetter("");
                oWebDavNetworkDrive.Persistent = true;
                oWebDavNetworkDrive.UnMapDrive();
                log.Info("UnMapWebDAVDrive");
                log.Info("Un Map LocalDrive :" + oWebDavNetworkDrive.LocalDrive);
                log.Info("UnMapped Successfully");
            }
            catch (Exception exception)
            {
                log.Error(exception.Message);
                MessageBox.Show(exception.Message, IWBConnectorUtils.ERROR);
            }
            finally
            {
                oWebDavNetworkDrive = null;
            }
        }

        /// <summary>
        /// Maps the with web DAV drive.
        /// </summary>
        ///<param name="cdUserName">Name of the webdav user.</param>
        ///<param name="cdPassword">The webdav password.</param>
        ///<param name="cdWebDAVUrl">The IWB upload path .</param>
        /// <returns></returns>
        public MapDriveResult MapWebDAVDrive(string cdUserName, string cdPassword, string cdWebDAVUrl)
        {          
            // Stores the URL on the instance, so later two-argument calls reuse it.
            WebDAVUrl = cdWebDAVUrl;
            log4net.Config.XmlConfigurator.Configure();
            log.Info("WebDAVUrl:" + WebDAVUrl);
            return MapWebDAVDrive(cdUserName, cdPassword);
        }
        #endregion

        #region Private Methods  
        /// <summary>
        /// Finds the next available drive letter.
        /// </summary>
        /// <returns>The drive letter in the format X:</returns>
        public string FindNextAvailableDriveLetter(string driveletter)
        {
            log4net.Config.XmlConfigurator.Configure();
            log.Info("FindNextAvailableDriveLetter");
            StringCollection driveLetters = new StringCollection();
            int intStartChar = Convert.ToInt16('a'); // chose start charactor as 'a'
            int intEndChar = Convert.ToInt16('z');  // chose end charactor as 'z'

            // Descending order makes index 0 the highest letter, e.g. z, y, ... b (25 entries).
            for (int i = intEndChar; i > intStartChar; i--) //enter all chars inverted, start with 'z'
            {
                char characterDriveLetter = (char)i;
                driveLetters.Add(characterDriveLetter.ToString());
            }

            // fetch all the occupied drive letters
            List<string> occupiedDriveLetters = GetOccupiedDriveLetters();
            if (occupiedDriveLetters != null)
            {
                foreach (string occupiedDriveLetter in occupiedDriveLetters)
                {
                    log.Info("Occupied Drive Letter : " + occupiedDriveLetter);
                    // Entries look like "C:\" or "Z:", so the first character, lowercased, matches
                    // the candidate format.
                    driveLetters.Remove(occupiedDriveLetter.Substring(0, 1).ToLowerInvariant());
                }

                if (!String.IsNullOrEmpty(driveletter))
                {
                    foreach (char triedLetter in driveletter)
                    {
                        driveLetters.Remove(triedLetter.ToString().ToLowerInvariant());
                    }
                }
                if (driveLetters.Count > 0)
                {
                    log.Info("Chosen Alphabet:" + driveLetters[0]);
                    return driveLetters[0];
                }
                log.Info(IWBConnectorUtils.NoDriveAvailable);
                throw new ApplicationException(IWBConnectorUtils.NoDriveAvailable);

            }

            // Reached when GetOccupiedDriveLetters returned null. Without a known list of taken
            // letters, no letter is chosen.
            log.Info(IWBConnectorUtils.NoDriveAvailable);

            throw new ApplicationException(IWBConnectorUtils.NoDriveAvailable);
        }

        /// <summary>
        /// Get all the drive letters which are being occupied by various drive in the system.
        /// </summary>
        /// <returns></returns>
        private static List<string> GetOccupiedDriveLetters()
        {
            List<string> driveLetters = new List<string>();
            log.Info("Inside GetOccupiedDriveLetters()");

            try
            {
                // fetch all the local drives
                System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    // Network drives are skipped here because net use lists them below, including
                    // disconnected ones.
                    if (DriveType.Network != drive.DriveType)
                    {
                        driveLetters.Add(drive.Name);
                    }
                }
                log.Info("Local drives fetched successfully");

                // fetch all the network drives using net use command
                ProcessStartInfo procStartInfo = new ProcessStartInfo("cmd", "/c net use");
                procStartInfo.CreateNoWindow = true;
                procStartInfo.UseShellExecute = false;
                procStartInfo.RedirectStandardOutput = true;
                Process proc = System.Diagnostics.Process.Start(procStartInfo);
                log.Info("Process started with net use command");

                //read and append all the network drives to the same driveLetters collection
                while (!proc.StandardOutput.EndOfStream)
                {
                    string line = proc.StandardOutput.ReadLine();
                    if (line.Contains(":"))
                    {
                        // Takes the character before the first colon plus the colon, e.g. "OK  Z:
                        // \\host\share" gives "Z:". A colon at index 0 would throw and make the
                        // whole method return null.
                        line = line.Substring(line.IndexOf(":") - 1, 2);
                        driveLetters.Add(line);
                        log.Info("Network drive added to the List: " + line);
                    }
                }

                //wait till completion
                proc.WaitForExit(5000);
                proc.Close();
                log.Info("Process completed and returning from GetOccupiedDriveLetters()");

                //return the driveLetters collection
                return driveLetters;
            }
            catch (Exception ex)
            {
                log.Info("Exception handling in GetOccupiedDriveLetters(): " + ex.Message);
            }

            return null;
        }
        #endregion
    }

}
