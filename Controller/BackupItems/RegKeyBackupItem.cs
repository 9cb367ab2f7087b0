using Microsoft.Win32;
using MyLog;
using System;

namespace Controller.BackupItems
{
    /// <summary>
    /// represents a backup item for one Registry value
    /// </summary>
    public class RegKeyBackupItem
    {
        string key;
        string path;
        string valueName;
        string type;
        object value;
        bool created;

        /// <summary>
        /// Constructor (only needed for serialization)
        /// </summary>
        public RegKeyBackupItem()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pKey">Key in the registry</param>
        /// <param name="pPath">Path in the registry</param>
        /// <param name="pValueName">Value name</param>
        /// <param name="pType">Value type</param>
        /// <param name="pValue">Value</param>
        /// <param name="created">true if backupping created the reg key or value</param>
        public RegKeyBackupItem(RegistryKey pKey, string pPath, string pValueName, RegistryValueKind pType, object pValue, bool created)
        {
            // For a root key ToString gives its name, for example "HKEY_LOCAL_MACHINE", which
            // getRegKey maps back when restoring.
            key = pKey.ToString();
            path = pPath;
            valueName = pValueName;
            // Gives "DWord" or "String" for the two kinds restore can write back; any other kind
            // is stored but cannot be restored.
            type = pType.ToString();
            value = pValue;
            this.created = created;

        }

        #region properties
        /// <summary>
        /// Key in the registry
        /// </summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// Path in the registry
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Value name
        /// </summary>
        public string ValueName
        {
            get { return valueName; }
            set { valueName = value; }
        }

        /// <summary>
        /// Value type (DWord or String)
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Value 
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// true, if regkey or regkeyvalue is deleted (will restored on restore)
        /// </summary>
        public bool Created
        {
            get { return created; }
            set { created = value; }
        }
        #endregion

        #region methods


        /// <summary>
        /// restore this backup object
        /// </summary>
        /// <returns></returns>
        public bool restore()
        {
            RegistryKey subKey = null;
            try
            {
                RegistryKey rootKey = getRegKey(key);
                // Opened writable; the path is not created here, so a path deleted since the
                // backup cannot be restored.
                subKey = rootKey.OpenSubKey(path,true);

                if (subKey != null )
                {
                    switch (type)
                    {
                        case "DWord":
                            // Value comes back from XML as an object, so it is converted to int
                            // before it is written as a DWORD.
                            int dw = Convert.ToInt32(value);
                            subKey.SetValue(valueName, dw);
                            return true;
                        case "String":
                            string st = value.ToString();
                            subKey.SetValue(valueName, st);
                            return true;
                        default:
                            return false;
                    }
                }

            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
                return false;              
            }
            finally
            {
                if (subKey != null)
                {
                    subKey.Close();
                }
            }
            return false;
        }
        /// <summary>
        /// gives regkey
        /// </summary>
        /// <param name="regkeyString"></param>
        /// <returns></returns>
        private RegistryKey getRegKey(String regkeyString)
        {
            switch (regkeyString)
            {
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                case "HKEY_PERFORMANCE_DATA":
                    return Registry.PerformanceData;
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                default:
                    // Any other name gives null, and OpenSubKey in restore then throws; that
                    // exception is caught and restore returns false.
                    return null;
            }
        }
        #endregion
    }
}
