/*
 * Holds the application's global settings and its language handling. The static constructor of
 * Config builds a registry-backed SettingsKeeper, builds a LanguageManager on top of it, and loads
 * the saved update date, update-check flag, drive-report flag and tip type into static fields.
 * Properties then serve those values, and their setters write each change back through the
 * SettingsKeeper. The web address getters pick German or English constants from the current
 * language's culture name. LanguageManager finds the starting language, gives translations with
 * defaults, saves language changes and raises languageChanged after each one.
 */
using System;
using System.Collections.Generic;

using AbCommons.Enums;
using AbFlexTrans;
using AbSettingsKeeper;


namespace Configuration
{
    public class Config
    {
        private const string mainURL_de = "http://www.vendor-de.example";
        private const string mainURL_en = "http://www.vendor-en.example";

        private const string supportURL_de = "http://www.vendor-de.example/kontakt.php";
        private const string supportURL_en = "http://www.vendor-en.example/kontakt.php";

        private const string tipURL_de = "http://www.vendor-de.example/buy/go.php?t=66&ctk=ssdfreshc1";
        private const string tipURL_de2 = "http://www.vendor-de.example/buy/go.php?t=66&ctk=ssdfreshc2";
        private const string tipURL_en = "http://www.vendor-en.example/buy/go.php?t=67";

        private const string advertisingURL_de = "http://www.vendor-de.example/softads/ssdfresh.php";
        private const string advertisingURL_en = "http://www.vendor-en.example/softads/ssdfresh.php";

        private const float version = 1.2f;
        
        /// <summary>
        /// Set once in the static constructor from the OS major version: 6 or above gives true, 5
        /// gives false.
        /// </summary>
        public static bool IsVersionGraterXP = false;

        public static readonly string ApplicationName = "SSD Fresh";
        public static readonly string MutexName = "Obrotia.SSDFresh";

        public static SettingsKeeper SettingsKeeper = null;
        public static LanguageManager LanguageManager = null;
        
        /// <summary>
        /// Kept only in memory; unlike the other settings, License is never read from or written to
        /// the SettingsKeeper.
        /// </summary>
        private static LicenseTypeEnum license = LicenseTypeEnum.NoLicense;
       

        /// <summary>
        /// Null means no tip type is stored or the stored text was not a whole number. It is read
        /// by TipURL to choose a German link.
        /// </summary>
        private static int? tipType = null;
        private static DateTime update;
        private static bool updateCheck = true;
        private static bool sendDrivesAtError = false;
        public static bool Shutdown = false;

        /// <summary>
        /// The SettingsKeeper must be created before the LanguageManager, because the
        /// LanguageManager reads the saved language from it. Keys that are missing fall back to
        /// these defaults: update check on, drive report off, tip type null.
        /// </summary>
        static Config()
        {
            Config.SettingsKeeper = new SettingsKeeper(AbSettingsKeeper.Managers.ManagerType.Registery, Config.ApplicationName);
            Config.LanguageManager = new LanguageManager(Config.SettingsKeeper);

            IsVersionGraterXP = System.Environment.OSVersion.Version.Major > 5;

            if (SettingsKeeper != null)
            {
                AbSettingsKeeper.SettingEntry entry = SettingsKeeper.GetEntry("UpdateDate");
                // If there is no saved date, update keeps the default DateTime value.
                if (entry != null && entry.DateValue != null)
                    update = entry.DateValue.Value;
                updateCheck = SettingsKeeper.GetValue("UpdateCheck", true);
                sendDrivesAtError = SettingsKeeper.GetValue("SendDrivesAtError", false);
                string tipString = SettingsKeeper.GetValue("tipType");
                if (!String.IsNullOrEmpty(tipString))
                {
                    // Stored text that is not a number, such as "abc", makes Int32.Parse throw;
                    // the catch turns that into null instead of stopping the type from loading.
                    try
                    {
                        tipType = Int32.Parse(tipString);
                    }
                    catch (System.Exception)
                    {
                        tipType = null;
                    }
                }
            }
        }

        public static string advertisingURL
        {
            get
            {
                // Only the exact culture name "de" picks the German address; any other culture, or
                // a null LanguageManager, gets the English one.
                if (Config.LanguageManager!=null && Config.LanguageManager.LanguageInfo.LanguageCultureName.Equals("de"))
                {   
                    return advertisingURL_de;
                }
                return advertisingURL_en;
            }
        }

        public static LicenseTypeEnum License
        {
            get
            {
                return license;
                
            }
            set
            {
                license=value;
            }
        }

        public static int? TipType
        {
            get { return tipType; }
            // The field is set before anything is saved, so if the SettingsKeeper call throws, the
            // empty catch keeps the new value in memory but not in storage. Setting null removes
            // the stored key, so the next start also loads null.
            set
            {
                try
                {
                    tipType = value;

                    if (SettingsKeeper != null)
                    {
                        if (tipType != null)
                            SettingsKeeper.SetEntry("tipType", (int)tipType);   
                        else
                            SettingsKeeper.RemoveEntry("tipType");
                    }
                }
                catch { }
            }
        }

        
        public static bool isGerman
        {
            get
            {
                if (Config.LanguageManager!=null && Config.LanguageManager.LanguageInfo.LanguageCultureName.Equals("de"))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// German with TipType 0 gives the first German link; German with null or any other number
        /// gives the second; any other language gives the English link.
        /// </summary>
        public static string TipURL
        {
            get
            {
                if (isGerman)
                    if (TipType != null && TipType == 0)
                        return tipURL_de;
                    else
                        return tipURL_de2;
                else
                    return tipURL_en;
            }
        }

        
        public static string SupportURL
        {
            get
            {
                if(isGerman)
                    return supportURL_de;
                else
                    return supportURL_en;
            }
        }
        
        public static string MainURL
        {
            get
            {
                if(isGerman)
                    return mainURL_de;
                else
                    return mainURL_en;
            }
        }

      
        /// <summary>
        /// Each read checks the folder and creates it if it is missing, so reading PathToLogFile or
        /// PathToBackupFile can also create this folder.
        /// </summary>
        public static string PathToAppFolder
        {
            get
            {
                string pathToAppFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Abelssoft\SSD Fresh";

                if (!System.IO.Directory.Exists(pathToAppFolder))
                {
                    System.IO.Directory.CreateDirectory(pathToAppFolder);
                }
                return pathToAppFolder;
            }
        }
        
        public static string PathToLogFile
        {
            get
            {
                return System.IO.Path.Combine(PathToAppFolder, "MyLog.txt");
            }
        }

        public static string PathToBackupFile
        {
            get
            {
                return System.IO.Path.Combine(PathToAppFolder, "Backup.backup");
            }
        }

        public static decimal Version
        {
            get
            {
                // Convert.ToDecimal on the float 1.2f gives 1.2.
                return Convert.ToDecimal(version);
            }
        }

        public static decimal ShowVersion
        {
            get
            {
                // With version 1.2 this returns 1.2 + 2011 = 2012.2.
                return Convert.ToDecimal(version) + 2011;
            }
        }
        public static float fVersion
        {
            get
            {
                return version;
            }
        }

        public static DateTime Update
        {
            get
            {
                return update;
            }
            // The new date is written to storage before the field, so the "UpdateDate" entry holds
            // the same value the getter returns on the next start.
            set
            {
                if (Config.SettingsKeeper != null)
                {
                    Config.SettingsKeeper.SetEntry("UpdateDate", value);
                }
                update = value;

            }
        }
        public static bool UpdateCheck
        {
            get
            {
                return updateCheck;
            }
            // Saved under "UpdateCheck", the key the static constructor reads with a default of
            // true.
            set
            {
                if (Config.SettingsKeeper != null)
                {
                    Config.SettingsKeeper.SetEntry("UpdateCheck", value);
                }
                updateCheck = value;
            }
        }
        
        public static bool SendDrivesAtError
        {
            get
            {
                return sendDrivesAtError;
            }
            // Saved under "SendDrivesAtError", which the static constructor reads with a default
            // of false.
            set
            {
                if (Config.SettingsKeeper != null)
                {
                    Config.SettingsKeeper.SetEntry("SendDrivesAtError", value);
                }
                sendDrivesAtError = value;
            }
        }
    }

    /// <summary>
    /// Signature for handlers of LanguageManager.languageChanged; it passes no arguments, so
    /// handlers read the new language from the manager.
    /// </summary>
    public delegate void LanguageChanged();

    public class LanguageManager
    {

        private LanguageInfo languageInfo;
        private AbFlexTrans.AbFlexTrans flex;
        private SettingsKeeper settingKeeper;

        public event LanguageChanged languageChanged;

        /// <summary>
        /// The language is the one saved in sk if there is one, else the auto-guessed one, else the
        /// standard one. The ?? chain moves to the next choice only when the one before returns
        /// null.
        /// </summary>
        public LanguageManager(SettingsKeeper sk)
        {
            flex = new AbFlexTrans.AbFlexTrans();
            languageInfo = flex.GetLanguage(sk) ?? flex.GetBestLanguageAutoGuess() ?? flex.GetStandardLanguage();
            settingKeeper = sk;
        }

        /// <summary>
        /// Returns display names in the order of AllLanguages. These are the names
        /// CurrentLanguageName's setter matches against.
        /// </summary>
        public List<string> GetSupportedLanguages()
        {
            List<string> ret = new List<string>();
            foreach (LanguageInfo info in this.flex.AllLanguages)
            {
                ret.Add(info.LanguageName);
            }
            return ret;
        }

        /// <summary>
        /// The literal two-part text backslash-r backslash-n is turned into real line breaks in
        /// every return path. A null or empty translation falls back to defaultValue, which then
        /// must not be null.
        /// </summary>
        public string GetTranslation(string key, string defaultValue)
        {
            if (languageInfo == null)
            {
                return defaultValue.Replace(@"\r\n", Environment.NewLine);
            }

            string translation = this.languageInfo.GetEntry(key);

            if (String.IsNullOrEmpty(translation))
            {
                return defaultValue.Replace(@"\r\n", Environment.NewLine);
            }
            return translation.Replace(@"\r\n", Environment.NewLine);
        }

        public LanguageInfo LanguageInfo
        {
            get { return this.languageInfo; }
            // Null is ignored with no save and no event. Otherwise the language is saved first,
            // then stored, then the event fires.
            set
            {
                if (value != null)
                {
                    if (this.flex != null && this.settingKeeper!=null)
                        this.flex.SaveLanguage(this.settingKeeper, value);

                    this.languageInfo = value;
                    if (this.languageChanged != null)
                    {
                        languageChanged();
                    }
                }
            }
        }
        public string CurrentLanguageName
        {
            get
            {
                if (this.languageInfo != null)
                    return this.languageInfo.LanguageName;
                return null;
            }
            // Setting the current name again does nothing and raises no event. A name that no
            // language in AllLanguages has is also ignored. The first reads languageInfo without a
            // null check.
            set
            {
                if (this.languageInfo.LanguageName == value)
                    return;
                foreach (LanguageInfo info in this.flex.AllLanguages)
                {
                    if (info.LanguageName == value)
                    {
                        this.languageInfo = info;
                        if (this.flex != null && this.settingKeeper != null)
                            this.flex.SaveLanguage(this.settingKeeper, info);
                        if (this.languageChanged != null)
                        {
                            languageChanged();
                        }
                        break;
                    }
                }
            }

        }

        public string getCultureString()
        {
            if (this.languageInfo != null)
                return this.languageInfo.LanguageCultureString;
            return null;
        }

        /// <summary>
        /// Returns true after switching to a language that matches in one of two passes. The first
        /// pass compares the full culture string, for example "de-DE". The second compares the
        /// culture name, for example "de", and remembers any "en" entry it meets.
        /// </summary>
        public bool setCultureString(String info)
        {
            foreach (LanguageInfo language in this.flex.AllLanguages)
            {
                if (language.LanguageCultureString == info)
                {
                    this.languageInfo = language;
                    if (this.flex != null && this.settingKeeper != null)
                        this.flex.SaveLanguage(this.settingKeeper, language);
                    if (this.languageChanged != null)
                    {
                        languageChanged();
                    }
                    return true;
                }
            }

            // Filled only by the second pass; used when nothing has matched.
            LanguageInfo enLang = null;

            foreach (LanguageInfo language in this.flex.AllLanguages)
            {
                if (language.LanguageCultureName == info)
                {
                    this.languageInfo = language;
                    if (this.flex != null && this.settingKeeper != null)
                        this.flex.SaveLanguage(this.settingKeeper, language);
                    if (this.languageChanged != null)
                    {
                        languageChanged();
                    }
                    return true;
                }
                if (language.LanguageCultureName == "en")
                {
                    enLang = language;
                }
            }
            // When nothing matched, the English entry is saved as the stored language, but
            // languageInfo is left as it is, no event fires, and the result is false.
            if (enLang != null)
            {
                flex.SaveLanguage(this.settingKeeper, enLang);
                return false;
            }
            return false;
        }
    }

}
