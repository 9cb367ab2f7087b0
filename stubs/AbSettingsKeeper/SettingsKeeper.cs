// Stand-in for the maker's AbSettingsKeeper library: keeps named settings of an application in
// the registry under HKEY_CURRENT_USER\Software\<application name>, so that the next start reads
// what this one wrote. Only the members that this code calls.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace AbSettingsKeeper.Managers
{
    public enum ManagerType
    {
        Registery
    }
}

namespace AbSettingsKeeper
{
    public class SettingEntry
    {
        public string Value { get; set; }

        /// <summary>The value read as a date, or null when it is none.</summary>
        public DateTime? DateValue
        {
            get
            {
                DateTime date;
                if (DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                    return date;
                return null;
            }
        }
    }

    public class SettingsKeeper
    {
        private readonly string keyPath;

        public SettingsKeeper(Managers.ManagerType type, string appName)
        {
            keyPath = @"Software\" + appName;
        }

        public SettingEntry GetEntry(string name)
        {
            string value = GetValue(name);
            return value == null ? null : new SettingEntry { Value = value };
        }

        public string GetValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? null : value.ToString();
            }
        }

        public bool GetValue(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetValue(name), out value) ? value : defaultValue;
        }

        public void SetEntry(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }

        public void SetEntry(string name, int value)
        {
            SetEntry(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetEntry(string name, bool value)
        {
            SetEntry(name, value.ToString());
        }

        public void SetEntry(string name, DateTime value)
        {
            SetEntry(name, value.ToString("o", CultureInfo.InvariantCulture));
        }

        public void RemoveEntry(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
            {
                if (key != null)
                    key.DeleteValue(name, false);
            }
        }
    }
}
