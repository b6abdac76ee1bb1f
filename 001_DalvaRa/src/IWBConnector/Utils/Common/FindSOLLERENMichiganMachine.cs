using System;
using Microsoft.Win32;

namespace IWBConnector.Utils.Common
{
    /// <summary>
    /// Tells whether this machine is a Michigan model, from the product name the machine's BIOS
    /// reports in the registry.
    /// </summary>
    public static class FindSOLLERENMichiganMachine
    {
        public static bool GetMichiganPC()
        {
            try
            {
                object product = Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", null);
                return product != null && product.ToString().IndexOf("Michigan", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
