using Controller.Interfaces;
using System;
using System.Collections.Generic;

namespace Controller.BackupItems
{
    /// <summary>
    /// Wrapper class for Registry Optimizernn
    /// </summary>
    public class RegistryBackupItem : IBackupItem
    {
        /// <summary>
        /// One entry per RegKey, in the same order as the keys of the RegistryItem.
        /// </summary>
        private List<RegKeyBackupItem> items;


        /// <summary>
        /// Constructor
        /// </summary>
        public RegistryBackupItem()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="n">Name of this item</param>
        public RegistryBackupItem(String n)
        {
            Name = n;
        }

        /// <summary>
        /// Every Registry Backup Item in the Registry Item
        /// </summary>
        public List<RegKeyBackupItem> Items
        {
            get { return items; }
            set { items = value; }
        }
    }
}
