using Controller.BackupItems;
using System;

namespace Controller.Interfaces
{

    /// <summary>
    /// represents and handles one change, which could be reverted
    /// backed up with BackupEngine
    /// </summary>
    public abstract class OptimizerItem
    {
        /// <summary>
        /// event is thrown after optimizing or restoring
        /// </summary>
        public event ItemChanged itemChanged;

        protected string displayName;
        protected string description;
        protected bool manually;



        /// <summary>
        /// Display name of this optimizer item
        ///  (call only from content thread)
        /// </summary>
        public string DisplayName
        {
            get
            {
                // When no translation exists, the key itself is shown.
                return Configuration.Config.LanguageManager.GetTranslation(displayName, displayName);
            }
        }


        /// <summary>
        /// description of this optimizer item
        ///   (call only from content thread)
        /// </summary>
        public string Description
        {
            get
            {
                // When no translation exists, the description is empty.
                return Configuration.Config.LanguageManager.GetTranslation(description, "");
            }
        }

        /// <summary>
        /// switches a manual approval-check on or off
        /// </summary>
        public bool Manually
        {
            get { return manually; }
            set { manually=value; }
        }

        /// <summary>
        /// Set once a backup has been made or loaded and cleared after a successful restore;
        /// backupExists depends only on this field.
        /// </summary>
        protected IBackupItem backupItem;
        protected BackupEngine backupEngine;

        /// <summary>
        /// string for status (mustn't be translatet string next to this) 
        ///  (call only from content thread)
        /// </summary>
        public abstract string getStatusString { get; }

        /// <summary>
        /// true, when this item is optimized
        /// </summary>
        public abstract bool isOptimized { get; }

        /// <summary>
        /// true, when this item is enabled 
        /// (e.g. windows firewall on)
        /// </summary>
        public abstract bool isEnabled { get; }
        /// <summary>
        /// Optimize this item
        /// </summary>
        /// <param name="throwEvent">Throw Event after this action is finished</param>
        /// <returns>IBackupItem to save in BackupFile</returns>
        public abstract IBackupItem optimize( bool throwEvent);

        /// <summary>
        /// restore on old value
        /// </summary>
        /// <param name="throwEvent">Throw Event after this action is finished</param>
        /// <returns>succesfull</returns>
        public abstract bool restore(bool throwEvent);

        /// <summary>
        /// true, when a backup for this item exists
        /// </summary>
        public virtual bool backupExists { 
            get{
                    // Looks only at the in-memory backup item, not at the backup file.
                    if (backupItem != null)
                    {
                        return true;
                    }
                    return false;
            }
        }

        /// <summary>
        /// true, when OS is prepared for this item
        /// </summary>
        public bool Available
        {
            get { return available;}
        }
        /// <summary>
        /// False until a derived constructor sets it.
        /// </summary>
        protected bool available;
        /// <summary>
        /// throws the item changed event for this item
        /// </summary>
        /// <param name="success"></param>
        /// <param name="error"></param>
        protected virtual void OnChange(bool success, String error)
        {
            // Without subscribers nothing happens.
            if (itemChanged != null)
                itemChanged(success, error);
        }

    }
}
