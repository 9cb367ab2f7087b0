using Microsoft.Win32;
using System;
using System.ServiceProcess;

namespace Controller
{
    /// <summary>
    /// Reads a service's start type where Windows keeps it, the Start value under
    /// HKLM\SYSTEM\CurrentControlSet\Services\&lt;name&gt; (2 automatic, 3 manual, 4 disabled).
    /// </summary>
    public class ServiceStartController
    {
        public static ServiceStartMode getStartMode(ServiceController sc)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + sc.ServiceName))
            {
                return (ServiceStartMode)Convert.ToInt32(key.GetValue("Start"));
            }
        }

        public static bool serviceDisabled(ServiceController sc)
        {
            return getStartMode(sc) == ServiceStartMode.Disabled;
        }
    }

    /// <summary>
    /// Writes a service's start type where Windows keeps it.
    /// </summary>
    public class ServiceHelper
    {
        public static void ChangeStartMode(ServiceController sc, ServiceStartMode mode)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + sc.ServiceName, true))
            {
                key.SetValue("Start", (int)mode, RegistryValueKind.DWord);
            }
        }
    }
}
