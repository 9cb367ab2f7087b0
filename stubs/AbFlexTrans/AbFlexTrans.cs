// Stand-in for the maker's AbFlexTrans translation library: the languages are the files
// Languages\*.xml beside the program (<Language name="English" culture="en-US"> holding
// <Entry key="...">text</Entry>), and the chosen one is kept in a SettingsKeeper.
// Only the members that this code calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using AbSettingsKeeper;

namespace AbFlexTrans
{
    public class LanguageInfo
    {
        private readonly Dictionary<string, string> entries = new Dictionary<string, string>();

        public string LanguageName { get; private set; }

        /// <summary>Full culture string, such as de-DE.</summary>
        public string LanguageCultureString { get; private set; }

        /// <summary>Short culture name, such as de.</summary>
        public string LanguageCultureName
        {
            get { return LanguageCultureString.Split('-')[0]; }
        }

        internal LanguageInfo(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            LanguageName = doc.DocumentElement.GetAttribute("name");
            LanguageCultureString = doc.DocumentElement.GetAttribute("culture");
            foreach (XmlElement entry in doc.DocumentElement.SelectNodes("Entry"))
                entries[entry.GetAttribute("key")] = entry.InnerText;
        }

        /// <summary>The text for the key, or null when this language has none.</summary>
        public string GetEntry(string key)
        {
            string text;
            return entries.TryGetValue(key, out text) ? text : null;
        }
    }

    public class AbFlexTrans
    {
        private const string SettingName = "Language";

        public List<LanguageInfo> AllLanguages { get; private set; }

        public AbFlexTrans()
        {
            AllLanguages = new List<LanguageInfo>();
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
            if (!Directory.Exists(folder))
                return;
            string[] files = Directory.GetFiles(folder, "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                AllLanguages.Add(new LanguageInfo(file));
        }

        /// <summary>The language saved in the keeper, or null when none is saved.</summary>
        public LanguageInfo GetLanguage(SettingsKeeper keeper)
        {
            return keeper == null ? null : Find(keeper.GetValue(SettingName));
        }

        public void SaveLanguage(SettingsKeeper keeper, LanguageInfo language)
        {
            keeper.SetEntry(SettingName, language.LanguageCultureString);
        }

        /// <summary>The language of the system's culture, by full or short name, or null.</summary>
        public LanguageInfo GetBestLanguageAutoGuess()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return Find(culture.Name) ?? AllLanguages.Find(l => l.LanguageCultureName == culture.TwoLetterISOLanguageName);
        }

        public LanguageInfo GetStandardLanguage()
        {
            return AllLanguages.Find(l => l.LanguageCultureName == "en");
        }

        private LanguageInfo Find(string cultureString)
        {
            return AllLanguages.Find(l => l.LanguageCultureString == cultureString);
        }
    }
}
