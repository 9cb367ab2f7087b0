// Stand-in for the maker's registration (licence) check, which can't be had. The check stays in
// force: this stand-in always refuses, so the program ends where the real dialog would ask for a
// licence.
using System.Windows;
using AbFlexTrans;
using AbSettingsKeeper;

namespace AbWpfRegistration
{
    public static class AbWpfRegistration
    {
        public static bool ShowRegistrationDialogIfNecessary(LanguageInfo language, SettingsKeeper keeper, string productKeyPrefix, string appName, SplashScreen splash)
        {
            return false;
        }
    }
}
