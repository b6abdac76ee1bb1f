using log4net.Config;
using System;
using System.IO;
using System.Windows.Forms;

namespace BrideNia
{
    static class Program
    {
        /// <summary>
        /// Logs through the connector's config, which sits beside this executable.
        /// </summary>
        [STAThread]
        static void Main()
        {
            XmlConfigurator.Configure(new FileInfo(Path.Combine(Application.StartupPath, "DalvaRa.exe.config")));
            Application.EnableVisualStyles();
            Application.Run(new SystemTrayIcon());
        }
    }
}
