/*
 * Builds a machine identifier from the machine name followed by the sorted MAC addresses of the
 * network interfaces.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace CnasSynchronousCommon
{
    public static class MachieCodeHelper
    {
        /// <summary>This machine's name and network MAC addresses, stable between runs.</summary>
        public static string GetMachineCode()
        {
            string strMacs = "";
            try
            {
                // Empty addresses are dropped and the rest are sorted, so the order in which
                // interfaces are listed doesn't change the code.
                strMacs = string.Join("-", NetworkInterface.GetAllNetworkInterfaces()
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(s => s != "").OrderBy(s => s));
            }
            catch (Exception ex)
            {
                // On failure only the name and a trailing "-" remain.
                AppLog.Error(ex.Message);
            }
            return Environment.MachineName + "-" + strMacs;
        }
    }
}
