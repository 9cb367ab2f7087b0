using System;

namespace Controller.BackupItems
{
    /// <summary>
    /// backup item for disabling trim command in Controller.FsutilItem
    /// </summary>
    public class FsutilBackupItem : IBackupItem
    {

        /// <summary>
        /// constructor for serialization
        /// </summary>
        public FsutilBackupItem()
        {

        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">name of FsutilItem</param>
        /// <param name="value">value of original activation state of fsutil</param>
        public FsutilBackupItem(String name, int value)
        {

            Name = name;
            // FsutilItem.optimize always passes 1 here.
            Value = value;
        }
        /// <summary>
        /// original activation sate
        /// </summary>
        public int Value { get; set; }
    }
}
