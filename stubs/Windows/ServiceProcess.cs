// Stand-in for Windows' service manager (System.ServiceProcess), which Mono does not implement on
// Linux. The services are the keys under HKLM\SYSTEM\CurrentControlSet\Services; since Mono's
// registry keeps key names in lower case, a key's "ServiceName" value gives the name's case when
// present. A service runs at process start when its start type (the key's "Start" value) is
// automatic; Start and Stop change that for the rest of the process and take effect at once.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }

    public class ServiceController
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";
        private static readonly Dictionary<string, ServiceControllerStatus> states = new Dictionary<string, ServiceControllerStatus>(StringComparer.OrdinalIgnoreCase);

        private ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> services = new List<ServiceController>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey))
            {
                if (key == null)
                    return services.ToArray();
                foreach (string keyName in key.GetSubKeyNames())
                {
                    using (RegistryKey service = key.OpenSubKey(keyName))
                        services.Add(new ServiceController((service.GetValue("ServiceName") as string) ?? keyName));
                }
            }
            return services.ToArray();
        }

        public ServiceControllerStatus Status
        {
            get
            {
                lock (states)
                {
                    ServiceControllerStatus status;
                    if (!states.TryGetValue(ServiceName, out status))
                    {
                        status = StartType == (int)ServiceStartMode.Automatic ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                        states[ServiceName] = status;
                    }
                    return status;
                }
            }
        }

        public void Start()
        {
            if (StartType == (int)ServiceStartMode.Disabled)
                throw new InvalidOperationException("Cannot start service " + ServiceName + ": it is disabled.");
            lock (states)
                states[ServiceName] = ServiceControllerStatus.Running;
        }

        public void Stop()
        {
            lock (states)
                states[ServiceName] = ServiceControllerStatus.Stopped;
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
        }

        private int StartType
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + "\\" + ServiceName))
                {
                    if (key == null)
                        throw new InvalidOperationException("Service " + ServiceName + " was not found.");
                    return Convert.ToInt32(key.GetValue("Start", (int)ServiceStartMode.Manual));
                }
            }
        }
    }
}
