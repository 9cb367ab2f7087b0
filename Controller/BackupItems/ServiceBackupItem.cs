using System;
using System.ServiceProcess;

namespace Controller.BackupItems
{
    /// <summary>
    /// backup item to represent one windows service
    /// </summary>
    public class ServiceBackupItem : IBackupItem
    {

        /// <summary>
        /// empty constructor
        /// </summary>
        public ServiceBackupItem()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="n">name for this backup item</param>
        /// <param name="status">status of the service</param>
        /// <param name="startMode">start mode of the service</param>
        public ServiceBackupItem(String n, ServiceControllerStatus status, String startMode)
        {
            Name = n;
            Status =status;
            // The start mode is kept as plain text, so any value is accepted and nothing here
            // checks it.
            ServiceStartMode = startMode;
        }

        /// <summary>
        /// status of the service
        /// </summary>
        public ServiceControllerStatus Status { get; set; }
        /// <summary>
        /// start mode of the service
        /// </summary>
        public String ServiceStartMode { get; set; }
    }
}
