using Controller.BackupItems;
using Microsoft.Win32;
using MyLog;
using System;

namespace Controller
{
    /// <summary>
    /// Class to handle one regkey change in registry
    /// </summary>
    public class RegKey
    {
        private RegistryKey key;
        private string path;
        private string valueName;
        private RegistryValueKind type;
        /// <summary>
        /// Target value written by optimize().
        /// </summary>
        private object value;
        /// <summary>
        /// Value that means not optimized; isActivated compares against it.
        /// </summary>
        private object active;
        /// <summary>
        /// Only used for DWORD values; string values are always compared for equality.
        /// </summary>
        private bool except; // counts as activated when regvalue != A , when except=true

        /// <summary>
        /// true, when this regkey counts as active when the registry path does not exist
        /// </summary>
        private bool activeNotExisted;

        /// <summary>
        /// true, when this regkey counts as optimized when the registry path does not exist
        /// </summary>
        private bool optimizedNotExisted;

        /// <summary>
        /// if true, then always true on isAvailable, insert key if not existing
        /// </summary>
        private bool create;

        /// <summary>
        /// constructor
        /// </summary>
        public RegKey()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="pKey">registry key</param>
        /// <param name="pPath">registry path</param>
        /// <param name="pValueName">registry value name</param>
        /// <param name="pType">registry value type</param>
        /// <param name="pValue">value to optimize to</param>
        /// <param name="activeValue">active (non-optimized) value</param>
        /// <param name="create">true, when optimizer could insert a key, which is not existing (containing <paramref name="pValue"/>), else unopmizeable </param>
        /// <param name="optimizedIfNotExisted">counts as optimized if <paramref name="pPath"/> not existing</param>
        /// <param name="activeIfNotExisted">counts as active when  <paramref name="pPath"/> is not existing (and item is used)</param>
        public RegKey(RegistryKey pKey, string pPath, string pValueName, RegistryValueKind pType, object pValue,object activeValue, bool create, bool optimizedIfNotExisted, bool activeIfNotExisted)
        {
            key = pKey;
            path = pPath;
            valueName = pValueName;
            type = pType;
            value = pValue;
            this.active = activeValue;
            except = false;
            this.optimizedNotExisted = optimizedIfNotExisted;
            this.activeNotExisted = activeIfNotExisted;
            this.create = create;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pKey">registry key</param>
        /// <param name="pPath">registry path</param>
        /// <param name="pValueName">registry value name</param>
        /// <param name="pType">registry value type</param>
        /// <param name="pValue">value to optimize to</param>
        /// <param name="activeValue">active (non-optimized) value</param>
        /// <param name="except">activation value is, when value of reg stands not on activeValue</param>
        /// <param name="create">true, when optimizer could insert a key, which is not existing (containing <paramref name="pValue"/>), else unopmizeable </param>
        /// <param name="optimizedIfNotExisted">counts as optimized if <paramref name="pPath"/> not existing</param>
        /// <param name="activeIfNotExisted">counts as active when  <paramref name="pPath"/> is not existing (and item is used)</param>
        public RegKey(RegistryKey pKey, string pPath, string pValueName, RegistryValueKind pType, object pValue, object activeValue,bool except, bool create, bool optimizedIfNotExisted, bool activeIfNotExisted)
        {
            key = pKey;
            path = pPath;
            valueName = pValueName;
            type = pType;
            value = pValue;
            this.active = activeValue;
            this.except = except;
            this.optimizedNotExisted = optimizedIfNotExisted;
            this.activeNotExisted = activeIfNotExisted;
            this.create = create;
        }

        #region properties
        /// <summary>
        /// registry key
        /// </summary>
        public RegistryKey Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// registry path
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// registry value name
        /// </summary>
        public string ValueName
        {
            get { return valueName; }
            set { valueName = value; }
        }

        /// <summary>
        /// registry value type
        /// </summary>
        public RegistryValueKind Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// value to optimize to
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        #endregion


        #region methods

        /// <summary>
        /// true, if optimazion of this item is possible
        ///  (call only from content thread)
        /// </summary>
        public bool isAvailable
        {
            get
            {
                // With create set, the path is not checked at all, because optimize() can create
                // it.
                if (create)
                {
                    return true;
                }
                RegistryKey rKey = null;
                try
                {
                    // Opened read-only, only to test whether the path exists.
                    rKey = key.OpenSubKey(path);
                    if (rKey != null)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    Logging.Log(e.ToString());
                    return false;
                }
                finally
                {
                    if (rKey != null)
                    {
                        rKey.Close();
                    }
                }
            }
        }


        /// <summary>
        /// true, when this item is active
        /// </summary>
        public bool isActivated
        {
            get
            {
                RegistryKey rKey = null;
                try
                {
                    // A path that exists but lacks the value, or a type other than DWord or
                    // String, gives false; activeNotExisted applies only when the path itself is
                    // missing.
                    rKey = key.OpenSubKey(path);
                    object val;
                    if (rKey != null)
                    {

                        val = rKey.GetValue(valueName);
                        if (val != null)
                        {
                            switch (type)
                            {
                                case RegistryValueKind.DWord:
                                    int i1 = Convert.ToInt32(active);
                                    int i = Convert.ToInt32(val);
                                    // Example: active 1 and a registry value of 0 counts as active
                                    // with except set and as inactive without it.
                                    if (except)
                                    {
                                        if (i1 != i)
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        if (i1 == i)
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }

                                case RegistryValueKind.String:
                                    string s1 = active.ToString();
                                    string s = val.ToString();
                                    // String values are compared exactly, case included.
                                    if (s1 == s)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                    else if (activeNotExisted)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Logging.Log(e.ToString());
                    return false;
                }
                finally
                {
                    if (rKey != null)
                    {
                        rKey.Close();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// true, if this item is optimized
        /// </summary>
        public bool isOptimized
        {
            get
            {
                RegistryKey rKey = null;
                try
                {
                    rKey = key.OpenSubKey(path);
                    object val;
                    if (rKey != null)
                    {

                        val = rKey.GetValue(valueName);
                        if (val != null)
                        {
                            switch (type)
                            {
                                case RegistryValueKind.DWord:
                                    // The target value is compared to the registry value; a
                                    // missing value counts as not optimized even when
                                    // optimizedNotExisted is set.
                                    int i1 = Convert.ToInt32(value);
                                    int i = Convert.ToInt32(val);
                                    if (i1 == i)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                case RegistryValueKind.String:
                                    string s1 = value.ToString();
                                    string s = val.ToString();
                                    if (s1 == s)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                    else if (optimizedNotExisted)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    Logging.Log(e.ToString());
                    return false;
                }
                finally
                {
                    if (rKey != null)
                    {
                        rKey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// change this registry value to optimized value
        /// </summary>
        /// <returns>true, when succesfull</returns>
        public bool optimize()
        {
            // Already optimized values are not written again.
            if (isOptimized)
            {
                return true;
            }
            RegistryKey rKey = null;

            try
            {

                rKey = key.OpenSubKey(path, true);
                if (rKey == null)
                {
                    // The path is created whenever it is missing; the create flag only affects
                    // isAvailable.
                    rKey = key.CreateSubKey(path);
                }

                if (rKey != null)
                {
                    switch (type)
                    {
                        case RegistryValueKind.DWord:
                            int i = Convert.ToInt32(value);
                            rKey.SetValue(valueName, i);
                            break;
                        case RegistryValueKind.String:
                            string s = value.ToString();
                            rKey.SetValue(valueName, s);
                            break;
                        // Other value types are not written, so the check below returns false for
                        // them.
                        default:
                            break;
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
                if (rKey != null)
                {
                    rKey.Close();
                }
            }
            // Success is judged by reading the value back, not by the absence of an exception.
            if (isOptimized)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// creates Backup object for this item
        /// </summary>
        /// <returns>Backup object for this item</returns>
        public RegKeyBackupItem createBackup()
        {

            RegistryKey rKey = null;
            try
            {
                rKey = key.OpenSubKey(path);
                object val;
                if (rKey != null)
                {
                    val = rKey.GetValue(valueName);
                    if (val != null)
                    {

                        // An existing value is saved with created set to false.
                        return new RegKeyBackupItem(key, path, valueName, type, val, false);
                    }
                }
                // A missing path or value is saved with a null value and created set to true.
                return new RegKeyBackupItem(key, path, valueName, type, null, true);

            }
            catch (Exception e)
            {
                Logging.Log(e.ToString());
                // A read error is recorded in the same way as a missing value.
                return new RegKeyBackupItem(key, path, valueName, type, null, true);
            }
            finally
            {
                if (rKey != null)
                {
                    rKey.Close();
                }
            }
        }
        #endregion
    }
}
