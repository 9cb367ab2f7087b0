using Controller.BackupItems;
using Controller.Interfaces;
using MyLog;
using System;
using System.Diagnostics;

namespace Controller
{
    /// <summary>
    /// Represents activation of fsutil trim command (SSD optimization)
    /// </summary>
    public class FsutilItem : OptimizerItem
    {
        private bool activated;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName">for representation in gui</param>
        /// <param name="description">for representation in gui</param>
        /// <param name="backupE">backup engine for save changes</param>
        public FsutilItem(string displayName, string description, BackupEngine backupE)
        {
            backupEngine = backupE;
            this.displayName = displayName;
            this.description = description;
            // Any failure while querying fsutil (process start, output too short, an unexpected
            // character) marks the item as unavailable instead of throwing out of the constructor.
            try
            {
                activated = isActivated();
                available = true;
            }
            catch (Exception)
            {
                available = false;
            }
        }

        /// <summary>
        /// string for status (mustn't be translatet string next to this) 
        /// </summary>
        public override string getStatusString
        {
            get {
                string status = Configuration.Config.LanguageManager.GetTranslation("Status", "Status") + ": ";
                if (activated)
                {
                    return status + Configuration.Config.LanguageManager.GetTranslation("Active", "Active");
                }

                return status + Configuration.Config.LanguageManager.GetTranslation("Deactive", "Deactive");
            }
        }

        /// <summary>
        /// true, when this item is optimized
        /// </summary>
        public override bool isOptimized
        {
            // Optimized means trim is active, so this and isEnabled report the same field.
            get {
                return activated;
            }

        }

        /// <summary>
        /// true, when this item is enabled 
        /// (e.g. windows firewall on)
        /// </summary>
        public override bool isEnabled
        {
            get { return activated; }
        }

        /// <summary>
        /// Optimize this item
        /// </summary>
        /// <param name="throwEvent">Throw Event after this action is finished</param>
        /// <returns>IBackupItem to save in BackupFile</returns>
        public override IBackupItem optimize(bool throwEvent)
        {

            // The backup records 1, the setting that deactivate() writes back later.
            FsutilBackupItem backup = new FsutilBackupItem(displayName, 1);
            // Assigned before activation is attempted, so backupExists is true after this call
            // whatever the result.
            backupItem = backup;


            // Exceptions from fsutil or from the re-query inside activate are not caught here and
            // reach the caller.
            bool changed = activate();
            if (changed)
            {
                if (throwEvent)
                {
                    OnChange(true, null);
                }
                return backup;
            }
            else
            {
                if (throwEvent)
                {
                    OnChange(false, "Changing failed!");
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
            FsutilBackupItem fBackupItem = backupItem as FsutilBackupItem;
            if (fBackupItem == null )
            {
                if (throwEvent)
                {
                    OnChange(false, "Wrong backup object for RegistryItem " + DisplayName);
                }
                return false;
            }

            // Trim is switched off again; the stored Value is not read.
            bool success = deactivate();
            if (success)
            {
                // remove Backup
                if (backupEngine != null)
                {
                    // The entry is removed from the file only after fsutil confirms the change.
                    backupEngine.deleteBackup(fBackupItem.Name);
                }

                backupItem = null;

                if (throwEvent)
                {
                    OnChange(true, null);
                }
                return true;
            }
            else
            {
                if (throwEvent)
                {
                    OnChange(false, "Restore failed " + DisplayName);
                }
                return false;
            }
        }
        #region private methods

        /// <summary>
        /// fetch activate state from fsutil
        /// </summary>
        /// <returns></returns>
        private bool isActivated()
        {
            ProcessStartInfo psi = new ProcessStartInfo("fsutil.exe", "behavior query disabledeletenotify");
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;

            string output;
            using (Process query = Process.Start(psi))
            {
                // The output is read to the end before WaitForExit so the process can finish writing.
                output = query.StandardOutput.ReadToEnd(); // readout the whole output
                query.WaitForExit();
            }
            // The 23rd character of the query output is taken as the setting: 0 means trim is
            // active, 1 means it is off.
            // A character that is not a digit throws a FormatException here.
            int i = Convert.ToInt32(output[22].ToString()); // 23th -> deactivate state
            if (i == 0)
            {
                return true;
            }
            else if (i == 1)
            {
                return false;
            }
            else
            {
                // Any other digit counts as an unknown state and throws.
                throw new Exception();
            }
        }

        /// <summary>
        /// activate trim command for ssd optimization
        /// </summary>
        /// <returns></returns>
        private bool activate()
        {
            ProcessStartInfo psi = new ProcessStartInfo("fsutil.exe", "behavior set disabledeletenotify 0");
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;



            using (Process process = Process.Start(psi))
            {
                process.WaitForExit();
            }

            // Success is judged by querying fsutil again, not by the exit code; this also keeps
            // the activated field up to date for the status getters.
            activated = isActivated();

            if (activated)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// deactivate trim command for ssd optimization
        /// </summary>
        /// <returns></returns>
        private bool deactivate()
        {
            ProcessStartInfo psi = new ProcessStartInfo("fsutil.exe", "behavior set disabledeletenotify 1");
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;

            using (Process process = Process.Start(psi))
            {
                process.WaitForExit();
            }

            // Same re-query as in activate(): success means fsutil now reports trim as off.
            activated = isActivated();

            if (!activated)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
