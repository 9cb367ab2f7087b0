using System;
using System.Collections.Generic;
using System.IO;
using Controller.BackupItems;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
using MyLog;
using Configuration;

namespace Controller
{
    /// <summary>
    /// Save optimizing changes to file (password protected zip)
    /// </summary>
    public class BackupEngine
    {
        /// <summary>
        /// initializing after constructor
        /// </summary>
        public void initial()
        {
            //check if file exists
            if (!File.Exists(Config.PathToBackupFile))
            {
                // With no backup file there is nothing to load, so the engine starts with an empty
                // container.
                bContainer = new BackupContainer();
                return;
            }
           //read file
            try
            {
                // Stays null when the archive has no entry, so an existing container is kept in
                // that case.
                BackupContainer deserializedBc = null; // object for read backupContainer
                using (ZipInputStream inputstream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(System.IO.File.OpenRead(Configuration.Config.PathToBackupFile)))
                {
                    // The password must be set before the entry is read, because the entry is
                    // encrypted.
                    inputstream.Password = EncryptionPassword;
                    // Only the first entry is read; save always writes exactly one.
                    ZipEntry entry = inputstream.GetNextEntry();
                    if (entry != null)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(BackupContainer));
                        deserializedBc = (BackupContainer)serializer.Deserialize(inputstream);
                    }
                }  
            
                if (deserializedBc != null)
                {
                    bContainer = deserializedBc;
                }
            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
            }
        }

        private BackupContainer bContainer;
        #region public methods
        /// <summary>
        /// Add a IBackupItem to file
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool backup(IBackupItem item)
        {
            if (bContainer == null)
            {
                // A backup file that could not be read is kept rather than overwritten.
                if (File.Exists(Configuration.Config.PathToBackupFile))
                {
                    return false;
                }
                bContainer = new BackupContainer();
            }
            if (bContainer.Items == null)
            {
                bContainer.Items = new List<IBackupItem>();
            }
            bContainer.Items.Add(item);

            return save();
        }
        #endregion


        /// <summary>
        /// Save Backup in File with temporarily file
        /// and overwrite with temporarily file if something
        /// goes wrong during the save process (*.temp)
        /// </summary>
        /// <returns></returns>
        private bool save()
        {
            // For example, C:\data\backup.zip gives the temporary copy C:\data\backup.temp.
            string directory = Path.GetDirectoryName(Configuration.Config.PathToBackupFile);
            string tempFileName = Path.GetFileNameWithoutExtension(Configuration.Config.PathToBackupFile) + ".temp";
            string tempFilePath = Path.Combine(directory, tempFileName);

            // Copy only, when Backup File already exists
            if (File.Exists(Configuration.Config.PathToBackupFile))
            {
                // An exception here is not caught and leaves the backup file untouched.
                File.Copy(Configuration.Config.PathToBackupFile, tempFilePath, true);
            }
            bool success = false;
            //create and fill new file and save it in the file
            try
            {
                using (ZipOutputStream output = new ZipOutputStream(File.Create(Configuration.Config.PathToBackupFile)))
                {
                    output.SetLevel(0); // No compression
                    output.Password = EncryptionPassword;

                    ZipEntry entry = new ZipEntry(Path.GetFileNameWithoutExtension(Configuration.Config.PathToBackupFile));
                    output.PutNextEntry(entry);

                    // backup serialized backupcontainer
                    XmlSerializer serializer = new XmlSerializer(bContainer.GetType());
                    serializer.Serialize(output, bContainer);

                    success = true;
                }
            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
            }


            // remove temp file
            if (File.Exists(tempFilePath))
            {
                if (!success)
                {
                    File.Copy(tempFilePath, Configuration.Config.PathToBackupFile, true);
                }
                File.Delete(tempFilePath);
            }
            else if (!success && File.Exists(Configuration.Config.PathToBackupFile))
            {
                // With no earlier file to go back to, the partly written one is removed.
                File.Delete(Configuration.Config.PathToBackupFile);
            }
            return success;

        }

        private static String EncryptionPassword = "<zip-password>"; // Password for Zip-File (static, not userdepending... else it would be a personal data format.)

        /// <summary>
        /// fetch backup object from Backupfile
        /// </summary>
        /// <param name="name">name of Backup object (Reference on Systemmanipulation)</param>
        /// <returns></returns>
        public IBackupItem getBackupItem(String name)
        {

            if (bContainer == null || bContainer.Items == null || bContainer.Items.Count <= 0)
            {
                return null;
            }

            // Backups are matched by name; if several share a name, Find returns the first one
            // added.
            return bContainer.Items.Find((p) => p.Name == name);
        }
        /// <summary>
        /// Delete a backup object from backup file
        /// </summary>
        /// <param name="name">name of Backup Object (Reference onb Systemmanipulation)</param>
        public void deleteBackup(string name)
        {
            if (bContainer == null || bContainer.Items == null || bContainer.Items.Count <= 0)
            {
                return;
            }

            IBackupItem item = bContainer.Items.Find((p) => p.Name == name);


            if (item != null)
            {
                // Only the first entry with this name is removed, and the file is rewritten only
                // when something was removed.
                bContainer.Items.Remove(item);
                save();
            }

        }
    }
}
