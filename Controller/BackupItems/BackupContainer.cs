using System.Collections.Generic;

namespace Controller.BackupItems
{
    /// <summary>
    /// Wrapper class for BackupEngine serialization
    /// </summary>
    public class BackupContainer
    {
        /// <summary>
        /// Items holds derived types, which XmlSerializer writes only when they are listed by
        /// XmlInclude on IBackupItem.
        /// </summary>
        List<IBackupItem> items;

        /// <summary>
        /// containing backup items
        /// </summary>
        public List<IBackupItem> Items
        {
            get { return items; }
            set { items = value; }
        }

    }
}
