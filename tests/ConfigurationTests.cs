/*
 * Checks that Config settings and the LanguageManager's language choice carry over from one
 * Start.Run call to the next, which these tests treat as separate starts of the program.
 * Start.Clean runs before every test, and the first assertion expects the defaults. Each lambda
 * reads or writes through Config or Config.LanguageManager and returns a string, so one assertion
 * can compare several values at once.
 */
using System;
using Configuration;
using Xunit;

namespace Tests
{
    public class ConfigurationTests
    {
        public ConfigurationTests()
        {
            Start.Clean();
        }

        [Fact]
        public void SettingsAreReadBackAtTheNextStart()
        {
            // The defaults before anything is saved are update check on, drive sending off, Update
            // at DateTime.MinValue (0001-01-01) and no tip type, which the ?? fallback prints as
            // null.
            Assert.Equal("True False 0001-01-01 null", Start.Run(() => Config.UpdateCheck + " " + Config.SendDrivesAtError + " " + Config.Update.ToString("yyyy-MM-dd") + " " + (Config.TipType?.ToString() ?? "null")));
            Start.Run(() =>
            {
                Config.UpdateCheck = false;
                Config.SendDrivesAtError = true;
                Config.Update = new DateTime(2026, 12, 1, 10, 30, 0);
                Config.TipType = 1;
                return 0;
            });
            // The format includes hours and minutes, so the read-back checks that the time of day
            // is kept as well as the date.
            Assert.Equal("False True 2026-12-01 10:30 1", Start.Run(() => Config.UpdateCheck + " " + Config.SendDrivesAtError + " " + Config.Update.ToString("yyyy-MM-dd HH:mm") + " " + Config.TipType));

            // Setting TipType back to null must be saved too: the next start reads null, not the
            // earlier 1.
            Start.Run(() => Config.TipType = null);
            Assert.Null(Start.Run(() => Config.TipType));
        }

        [Fact]
        public void SwitchingTheLanguageByNameTranslatesAndIsKept()
        {
            string result = Start.Run(() =>
            {
                LanguageManager languages = Config.LanguageManager;
                string supported = string.Join(",", languages.GetSupportedLanguages());
                int changes = 0;
                // The expected count of 1 shows that switching by name raises languageChanged
                // exactly once.
                languages.languageChanged += () => changes++;
                string before = languages.GetTranslation("Optimize", "Optimize") + " " + Config.MainURL;
                // The switch changes both the translations and every URL that Config returns, as
                // the expected string shows value by value.
                languages.CurrentLanguageName = "Deutsch";
                return string.Join("|", supported, before, changes, languages.GetTranslation("Optimize", "Optimize"),
                    Config.MainURL, Config.SupportURL, Config.advertisingURL, Config.TipURL);
            });
            Assert.Equal("Deutsch,English|Optimize http://www.vendor-en.example|1|Optimieren|http://www.vendor-de.example|http://www.vendor-de.example/kontakt.php|http://www.vendor-de.example/softads/ssdfresh.php|http://www.vendor-de.example/buy/go.php?t=66&ctk=ssdfreshc2", result);

            // A new start still has German, and its culture string is de-DE.
            Assert.Equal("Deutsch de-DE", Start.Run(() => Config.LanguageManager.CurrentLanguageName + " " + Config.LanguageManager.getCultureString()));
        }

        [Fact]
        public void CultureStringsSelectTheLanguage()
        {
            Assert.Equal("True Deutsch True English False English", Start.Run(() =>
            {
                LanguageManager languages = Config.LanguageManager;
                // setCultureString returns whether a language matched. A full culture, a
                // two-letter name and an unknown culture are tried in turn, and only the unknown
                // one returns false.
                bool full = languages.setCultureString("de-DE");
                string afterFull = languages.CurrentLanguageName;
                bool shortName = languages.setCultureString("en");
                string afterShort = languages.CurrentLanguageName;
                languages.setCultureString("de");
                bool unknown = languages.setCultureString("xx-YY");
                // The ternary yields "English" only when the current language in this start is
                // still Deutsch after the unknown culture.
                return full + " " + afterFull + " " + shortName + " " + afterShort + " " + unknown + " " + (languages.CurrentLanguageName == "Deutsch" ? "English" : "changed");
            }));
            // The unknown culture saved English for the next start.
            Assert.Equal("English", Start.Run(() => Config.LanguageManager.CurrentLanguageName));
        }

        [Fact]
        public void MissingTranslationFallsBackToTheDefaultWithLineBreaks()
        {
            // The default is a verbatim string, so it holds a literal backslash-r backslash-n. The
            // expected value shows that GetTranslation turns this into Environment.NewLine when it
            // falls back.
            Assert.Equal("first" + Environment.NewLine + "second", Start.Run(() => Config.LanguageManager.GetTranslation("No.Such.Key", @"first\r\nsecond")));
        }
    }
}
