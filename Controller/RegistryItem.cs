/*
 * Treats a list of registry values as one optimizer item. Optimizing snapshots every value into a
 * RegistryBackupItem named after displayName, stores it through BackupEngine, and only then writes
 * the optimized values. Restoring writes the snapshot back and removes the stored entry. The
 * constructors fetch any stored backup under the same name, so a restore still works after the
 * program restarts. Availability needs every key, while the active status needs only one key.
 */
using Controller.BackupItems;
using Controller.Interfaces;
using Microsoft.Win32;
using MyLog;
using System;
using System.Collections.Generic;

namespace Controller
{
    /// <summary>
    /// represents changes on the registry
    /// </summary>
    public class RegistryItem:OptimizerItem
    {

        /// <summary>
        /// Holds the keys that are optimized and judged together. A null or empty list makes the
        /// item unavailable and never optimized.
        /// </summary>
        private List<RegKey> keys;


        /// <summary>
        /// constructor
        /// </summary>
        public RegistryItem()
        {
        }

/// <summary>
/// Constructor
/// </summary>
/// <param name="dName">display name</param>
/// <param name="descript">display description</param>
/// <param name="k">list of regkeys to optimize (all needed, or else it is not optimizeable)</param>
/// <param name="backupE">BackupEngine for saving changes</param>
        public RegistryItem(string dName, String descript, List<RegKey> k, BackupEngine backupE)
        {
            
            try
            {
                backupEngine = backupE;
                displayName = dName;
                description = descript;
                keys = k;

                // The lookup matches backups by displayName, which is the name optimize gives to
                // the RegistryBackupItem. A backup found here makes backupExists true and lets
                // restore work.
                if (backupEngine != null)
                {
                    backupItem = backupEngine.getBackupItem(displayName);
                }
                available = true;
                // One unavailable key makes the whole item unavailable, and an empty list does the
                // same.
                if (keys != null && keys.Count > 0)
                {
                    foreach (RegKey r in keys)
                    {
                        if (!r.isAvailable)
                        {
                            available = false;
                            break;
                        } 
                    }
                }
                else
                {
                    available = false;
                }

            }
            catch (Exception e)
            {
                // An exception from the backup lookup or from a key's availability check marks the
                // item unavailable. Fields assigned before the exception keep their values.
                Logging.Log(e.ToString());
                available = false;
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dName">display name</param>
        /// <param name="descript">display description</param>
        /// <param name="k">regkey to optimize</param>
        /// <param name="backupE">BackupEngine for saving changes</param>
        public RegistryItem(string dName, String descript, RegKey k, BackupEngine backupE)
        {
            // The single key is wrapped in a list, so the other members need only handle a list. A
            // null key gives an empty list, an unavailable item, and an optimize call that does
            // nothing.
            List<RegKey> keysL = new List<RegKey>();
            if (k != null)
            {
                keysL.Add(k);
            }
            try
            {
                backupEngine = backupE;
                displayName = dName;
                description = descript;
                keys = keysL;
                if (backupEngine != null)
                {
                    backupItem = backupEngine.getBackupItem(displayName);
                }
                available = k != null && k.isAvailable;
            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
                available = false;
            }
        }


        /// <summary>
        /// true, when this item is optimized
        /// </summary>
        public override bool isOptimized
        {
            get
            {
                // The item counts as optimized only when every key reports optimized, and the loop
                // stops at the first one that does not.
                if (keys != null && keys.Count > 0)
                {
                    bool ret = true;
                    foreach (RegKey r in keys)
                    {
                        if (!r.isOptimized)
                        {
                            ret = false;
                            break;
                        }
                    }

                    return ret;
                }
                return false;
            }

        }


        /// <summary>
        /// Optimize this item
        /// </summary>
        /// <param name="throwEvent">Throw Event after this action is finished</param>
        /// <returns>IBackupItem to save in BackupFile</returns>
        public override IBackupItem optimize(bool throwEvent)
        {

            if (keys != null && keys.Count > 0)
            {
                bool error = false;
                // The snapshot is taken before anything is written, so it records the values as
                // they were before optimizing.
                RegistryBackupItem backup = new RegistryBackupItem(displayName);
                List<RegKeyBackupItem> backupItems = new List<RegKeyBackupItem>();
                foreach (RegKey r in keys )
                {
                    RegKeyBackupItem b = r.createBackup();
                    backupItems.Add(b);
                }
                backup.Items = backupItems;

                // The backup is saved to the file before any registry change. If saving fails, no
                // key is touched and null is returned.
                if (backupEngine.backup(backup))
                {
                    backupItem = backup;
                    // The loop stops at the first key that fails, so the keys after it are not
                    // attempted. The stored backup and backupItem stay in place, so restore can
                    // still undo the keys already changed, although null is returned.
                    foreach (RegKey r in keys)
                    {
                        if (!r.optimize())
                        {
                            error = true;
                            break;
                        }
                    }


                    if (error)
                    {
                        if (throwEvent)
                        {
                            OnChange(false, "Changing failed!");
                        }
                    }
                    else
                    {
                        if (throwEvent)
                        {
                            OnChange(true, null);
                        }
                        return backup;
                    }
                }
                else
                {
                    if (throwEvent)
                    {
                        OnChange(false, "Backup failed!");
                    }
                }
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
                    OnChange(false, "Backup not exists for RegistryItem " + DisplayName);
                }
                return false;
            }

            // A backup of another type, or one with no entries, cannot be replayed.
            RegistryBackupItem registryBackup = backupItem as RegistryBackupItem;
            bool succesfull = true;
            if (registryBackup == null || registryBackup.Items == null || registryBackup.Items.Count <= 0)
            {
                if (throwEvent)
                {
                        OnChange(false, "Wrong backup object for RegistryItem " + DisplayName);
                }
                return false;
            }
            // Entries are restored in stored order and the loop stops at the first failure. The
            // backup is then kept, so a later restore can retry.
            foreach (RegKeyBackupItem backup in registryBackup.Items)
            {
                if (!backup.restore())
                {
                    succesfull = false;
                    break;
                }
            }
            if (!succesfull)
            {
                if (throwEvent)
                {
                    OnChange(false, "Restore failed " + DisplayName);
                }
                return false;
            }

            // remove Backup
            if (backupEngine != null)
            {
                // The stored entry is removed only after every value was written back.
                backupEngine.deleteBackup(registryBackup.Name);
            }

            backupItem = null;

            if (throwEvent)
            {
                OnChange(true, null);
            }
            return true;
            
        }

        /// <summary>
        /// true, when this item is enabled 
        /// (e.g. windows firewall on)
        /// </summary>
        public override bool isEnabled
        {
            get 
            {
                
                bool ret = false;
                if (keys != null && keys.Count > 0)
                {
                    // The item counts as enabled when any key is active. Every key is still read,
                    // because the loop does not stop early.
                    foreach (RegKey key in keys  )
                    {
                        if (key.isActivated)
                        {
                            ret = true;
                        }
                    }
                    
                }
                return ret;
                
            }
        }

        /// <summary>
        /// string for status (mustn't be translatet string next to this) 
        /// </summary>
        public override string getStatusString
        {
            get
            {
                string status = Configuration.Config.LanguageManager.GetTranslation("Status", "Status") + ": ";
                bool active = false;
                // Uses the same any-key rule as isEnabled, so the status text matches that
                // property.
                if (keys != null && keys.Count > 0)
                {
                    foreach (RegKey key in keys)
                    {
                        if (key.isActivated)
                        {
                            active = true;
                        }
                    }

                }

                if (active)
                {
                    return status + Configuration.Config.LanguageManager.GetTranslation("Active", "Active");
                }

                return status + Configuration.Config.LanguageManager.GetTranslation("Deactive","Deactive");
            }
        }
    }
}
