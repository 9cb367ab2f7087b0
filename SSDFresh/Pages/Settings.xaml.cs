/*
 * Settings page with a language choice, an update-at-startup option, and links to support and a
 * manual update check. The constructor fills the combo box with the supported languages and
 * preselects the current language and option from Config before translating the labels. After
 * that, each change in a control is written straight back to Config.
 */
using System.Windows;
using System.Windows.Controls;
using Configuration;
using AbCommons.Internet;
using AbUpdater.GUI;
using System.Windows.Forms;
using GuiUtils;
using System.Windows.Input;

namespace SSDFresh.Pages
{
    /// <summary>
    /// Interaktionslogik für Settings.xaml
    /// </summary>
    public partial class Settings : System.Windows.Controls.UserControl
    {
        public Settings()
        {
            InitializeComponent();

            foreach (string language in Config.LanguageManager.GetSupportedLanguages())
            {
                comboBoxLanguage.Items.Add(language);
            }

            // In WPF, a name that is not among the added items selects nothing.
            comboBoxLanguage.SelectedItem = Config.LanguageManager.CurrentLanguageName;
            checkBoxUpdateCheck.IsChecked = Config.UpdateCheck;
            setLanguage();
        }

        public void setLanguage()
        {
            this.labelLanguage.Content = Config.LanguageManager.GetTranslation("Language", "Language");
            this.commandLinkSupport.Title = Config.LanguageManager.GetTranslation("Support", "Support");
            this.commandLinkSupport.Info = Config.LanguageManager.GetTranslation("SupportInfo", "Forward to support website");
            this.commandLinkUpdate.Title = Config.LanguageManager.GetTranslation("Update", "Update");
            this.commandLinkUpdate.Info = Config.LanguageManager.GetTranslation("UpdateInfo", "Check for new version");
            this.checkBoxUpdateCheck.Content = Config.LanguageManager.GetTranslation("UpdateCheck", "Check for new version at startup?");
        }
        private void comboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //sett language
            string language = comboBoxLanguage.SelectedItem as string;

            // A null selection, for example when no item is selected, leaves the current language
            // unchanged.
            if (language != null)
            {
                Config.LanguageManager.CurrentLanguageName = language;
            }
        }

        /// <summary>
        /// Builds a manual update check from the application name, version, license, language and
        /// settings keeper, then shows it as a modal dialog centred on its parent. The using block
        /// disposes the dialog once it closes.
        /// </summary>
        private void commandLinkUpdate_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AbUpdater.ManualUpdateCheck uc = new AbUpdater.ManualUpdateCheck(Config.ApplicationName, Config.fVersion, Config.License, Config.LanguageManager.LanguageInfo, Config.SettingsKeeper);
            using (GuiBasedUpdateCheck guiUc = new GuiBasedUpdateCheck(uc, Config.LanguageManager.LanguageInfo) { StartPosition = FormStartPosition.CenterParent })
            {
                guiUc.ShowDialog();
            }
        }

        private void commandLinkSupport_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InternetTools.OpenURL(Config.SupportURL);
        }

        /// <summary>
        /// The Checked and Unchecked handlers do the same thing: a non-null checkbox value is
        /// copied to Config.UpdateCheck, and an indeterminate (null) state is ignored.
        /// </summary>
        private void checkBoxUpdateCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (checkBoxUpdateCheck.IsChecked != null)
            {
                Config.UpdateCheck = checkBoxUpdateCheck.IsChecked.Value;
            }
        }

        private void checkBoxUpdateCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (checkBoxUpdateCheck.IsChecked != null)
            {
                Config.UpdateCheck = checkBoxUpdateCheck.IsChecked.Value;
            }
        }
    }
}
