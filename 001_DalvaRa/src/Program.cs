using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DalvaRa.Common;
using DalvaRa.Utils.Common;
using log4net.Config;

namespace DalvaRa
{
    /// <summary>
    /// Starts the connector. With no argument it opens the home window once per user; the pen
    /// software passes "open New|Existing|InsertImage cachePath", "save SWS|PDF cachePath" or
    /// "home"; another program passes "login" to sign in and read SUCCESS or ERROR.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            XmlConfigurator.Configure();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string mode = args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty;

            if (mode == "open" || mode == "save")
            {
                ConnectorHome home = new ConnectorHome();
                home.PensoftCachePath = args[2];
                if (mode == "open")
                {
                    home.OpenFileType = (PensoftOpenFileType)Enum.Parse(typeof(PensoftOpenFileType), args[1], true);
                    home.ShowOpenFileDialog();
                }
                else
                {
                    home.SaveFileType = (PensoftSaveFileType)Enum.Parse(typeof(PensoftSaveFileType), args[1], true);
                    home.ShowSaveFileDialog();
                }
                return 0;
            }
            if (mode == "login")
            {
                CDLogin.isRenbetixCall = true;
                new CDLogin().ShowDialog();
                return CDSessionData.GetCDSessionObject().IsUserLoggedIn ? 0 : 1;
            }

            ConnectorHome.ispensoftCall = mode == "home";
            if (IsHomeOpen())
            {
                NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                return 0;
            }
            Directory.CreateDirectory(SessionDataSerializer.tempRootFolder);
            File.WriteAllText(SessionDataSerializer.tempSingleInstanceFile, Process.GetCurrentProcess().Id.ToString());
            Application.Run(new ConnectorHome());
            return 0;
        }

        /// <summary>
        /// True while the single-instance file names a running process of this program's
        /// executable; a file left behind by a crash names none.
        /// </summary>
        private static bool IsHomeOpen()
        {
            int processId;
            string marker = SessionDataSerializer.tempSingleInstanceFile;
            if (!File.Exists(marker) || !int.TryParse(File.ReadAllText(marker).Trim(), out processId))
            {
                return false;
            }
            try
            {
                Process process = Process.GetProcessById(processId);
                return !process.HasExited && process.MainModule.FileName == Process.GetCurrentProcess().MainModule.FileName;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
