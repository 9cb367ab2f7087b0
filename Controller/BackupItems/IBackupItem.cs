using System;
using System.Xml.Serialization;

namespace Controller.BackupItems
{
    /// <summary>
    /// represents a backup and restore item, which should be saved in backup file (Should be serializable!)
    /// </summary>
     [XmlInclude(typeof(RegistryBackupItem))]
     [XmlInclude(typeof(ServiceBackupItem))]
     [XmlInclude(typeof(FsutilBackupItem))]

     [Serializable]
    public abstract class IBackupItem
    {
        /// <summary>
        /// name of this Backup item
        /// </summary>
        public string Name{get;set;}
    }
}
