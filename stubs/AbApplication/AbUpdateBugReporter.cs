// Stand-in for the maker's AbUpdateBugReporter library, which can't be had: keeps one
// DradeRia.BugReportManager for the application and shows it the errors it is handed.
using System;
using AbCommons.Enums;
using AbFlexTrans;
using AbSettingsKeeper;
using DradeRia;

namespace AbUpdateBugReporter
{
    public static class UpdateBugReporter
    {
        private static BugReportManager manager;

        public static void InitBugReportManager(string appName, float version, LicenseTypeEnum license, LanguageInfo language, SettingsKeeper keeper)
        {
            manager = new BugReportManager(appName, version, license, language);
        }

        public static void ReportBug(string error)
        {
            ReportBug(new Exception(error));
        }

        public static void ReportBug(Exception error)
        {
            if (manager != null)
                manager.Show(error);
        }
    }
}
