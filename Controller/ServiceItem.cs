using Controller.BackupItems;
using Controller.Interfaces;
using MyLog;
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace Controller
{
    /// <summary>
    /// represents changes on a windows service (start mode and running state)
    /// </summary>
    public class ServiceItem : OptimizerItem
    {
        /// <summary>
        /// names of the start modes, as ServiceBackupItem stores them
        /// </summary>
        public static class StartMode
        {
            public const string Manual = "Manual";
            public const string Disabled = "Disabled";
        }

        private ServiceController service;
        private List<String> optimizedStartModes;
        private ServiceControllerStatus optimizedStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sc">the service</param>
        /// <param name="optimizedModes">start modes that count as optimized; optimize switches to the first one</param>
        /// <param name="optimizedState">status that counts as optimized</param>
        /// <param name="backupE">BackupEngine for saving changes</param>
        public ServiceItem(ServiceController sc, List<String> optimizedModes, ServiceControllerStatus optimizedState, BackupEngine backupE)
        {
            try
            {
                service = sc;
                optimizedStartModes = optimizedModes;
                optimizedStatus = optimizedState;
                backupEngine = backupE;
                // The service name is the translation key, e.g. "WSearch" and "WSearchDescription".
                displayName = sc.ServiceName;
                description = sc.ServiceName + "Description";

                if (backupEngine != null)
                {
                    backupItem = backupEngine.getBackupItem(displayName);
                }
                // Reading the start mode fails for a service that cannot be queried.
                ServiceStartController.getStartMode(service);
                available = optimizedStartModes != null && optimizedStartModes.Count > 0;
            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
                available = false;
            }
        }

        private string currentStartMode
        {
            get { return ServiceStartController.getStartMode(service).ToString(); }
        }

        /// <summary>
        /// true, when start mode and status are the optimized ones
        /// </summary>
        public override bool isOptimized
        {
            get
            {
                try
                {
                    return optimizedStartModes.Contains(currentStartMode) && service.Status == optimizedStatus;
                }
                catch (Exception e)
                {
                    Logging.Log(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// true, when the service is running or starts on its own
        /// </summary>
        public override bool isEnabled
        {
            get { return !isOptimized; }
        }

        /// <summary>
        /// string for status (mustn't be translatet string next to this) 
        /// </summary>
        public override string getStatusString
        {
            get
            {
                string status = Configuration.Config.LanguageManager.GetTranslation("Status", "Status") + ": ";
                if (isEnabled)
                {
                    return status + Configuration.Config.LanguageManager.GetTranslation("Active", "Active");
                }

                return status + Configuration.Config.LanguageManager.GetTranslation("Deactive", "Deactive");
            }
        }

        /// <summary>
        /// Optimize this item
        /// </summary>
        /// <param name="throwEvent">Throw Event after this action is finished</param>
        /// <returns>IBackupItem to save in BackupFile</returns>
        public override IBackupItem optimize(bool throwEvent)
        {
            try
            {
                ServiceBackupItem backup = new ServiceBackupItem(displayName, service.Status, currentStartMode);
                // The backup is written to the file before the service changes; when writing
                // fails, the service is not touched.
                if (!backupEngine.backup(backup))
                {
                    if (throwEvent)
                    {
                        OnChange(false, "Backup failed!");
                    }
                    return null;
                }
                backupItem = backup;

                if (!optimizedStartModes.Contains(currentStartMode))
                {
                    ServiceHelper.ChangeStartMode(service, (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), optimizedStartModes[0]));
                }
                if (optimizedStatus == ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
            }

            if (isOptimized)
            {
                if (throwEvent)
                {
                    OnChange(true, null);
                }
                return backupItem;
            }
            if (throwEvent)
            {
                OnChange(false, "Changing failed!");
            }
            return null;
        }

        /// <summary>
        /// restore on old value
        /// </summary>
        /// <param name="throwEvent">Throw Event after this action is finished</param>
        /// <returns>succesfull</returns>
        public override bool restore(bool throwEvent)
        {
            if (backupItem == null)
            {
                if (throwEvent)
                {
                    OnChange(false, "Backup not exists for ServiceItem " + DisplayName);
                }
                return false;
            }
            ServiceBackupItem backup = backupItem as ServiceBackupItem;
            if (backup == null)
            {
                if (throwEvent)
                {
                    OnChange(false, "Wrong backup object for ServiceItem " + DisplayName);
                }
                return false;
            }

            try
            {
                ServiceHelper.ChangeStartMode(service, (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), backup.ServiceStartMode));
                if (backup.Status == ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
                else if (backup.Status == ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
                if (throwEvent)
                {
                    OnChange(false, "Restore failed " + DisplayName);
                }
                return false;
            }

            // remove Backup
            if (backupEngine != null)
            {
                backupEngine.deleteBackup(backup.Name);
            }
            backupItem = null;

            if (throwEvent)
            {
                OnChange(true, null);
            }
            return true;
        }
    }
}
