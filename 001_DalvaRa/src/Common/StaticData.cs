using System.Configuration;

namespace DalvaRa.Common
{
    /// <summary>
    /// Mail settings of each server location, read from the configuration under the key name
    /// followed by "." and the server name, e.g. "FromAddress.EUROPE".
    /// </summary>
    public static class StaticData
    {
        public static string GetFromAddress(string serverName)
        {
            return ConfigurationManager.AppSettings["FromAddress." + serverName];
        }

        public static string GetAmazonAccessID(string serverName)
        {
            return ConfigurationManager.AppSettings["AmazonAccessID." + serverName];
        }

        public static string GetAmazonAccessSecurityCode(string serverName)
        {
            return ConfigurationManager.AppSettings["AmazonAccessSecurityCode." + serverName];
        }
    }
}
