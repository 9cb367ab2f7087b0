/*
 * Shows a window that asks the user for a tip, using texts from the language manager with English
 * fallbacks. The constructor sets the title from Config.ApplicationName and then fills the texts.
 * Clicking the yes option opens Config.TipURL and closes the window; clicking the no option only
 * closes it.
 */
using AbCommons.Internet;
using Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SSDFresh {
    /// <summary>
    /// Interaktionslogik für CumshawWindow.xaml
    /// </summary>
    public partial class CumshawWindow : Window {
        public CumshawWindow() {
            InitializeComponent();
            this.Title = Config.ApplicationName;
            this.setLanguage();
        }
        /// <summary>
        /// Picks the info text by language. Non-German setups always get the "TipText" key. German
        /// setups get "TipText" only when Config.TipType equals 0, and "TipText2" otherwise. The
        /// English fallback is identical for both keys, so the choice only shows once a translation
        /// exists.
        /// </summary>
        private void setLanguage() {
            if (!Config.isGerman) {
                this.m_info.Text = Config.LanguageManager.GetTranslation("TipText", "SSD Fresh is for free. Please help us to improve this software by giving us a small tip. Afterwards you will automatically receive \"SSD Fresh Plus\", a version without this dialog and the registration.");
            }
            else {
                // Because of the null check, a missing TipType does not take this branch and falls
                // through to "TipText2".
                if (Config.TipType != null && Config.TipType == 0) {
                    this.m_info.Text = Config.LanguageManager.GetTranslation("TipText", "SSD Fresh is for free. Please help us to improve this software by giving us a small tip. Afterwards you will automatically receive \"SSD Fresh Plus\", a version without this dialog and the registration.");
                }
                else {
                    this.m_info.Text = Config.LanguageManager.GetTranslation("TipText2", "SSD Fresh is for free. Please help us to improve this software by giving us a small tip. Afterwards you will automatically receive \"SSD Fresh Plus\", a version without this dialog and the registration.");
                }
            }
            this.m_yes.Title = Config.LanguageManager.GetTranslation("TipYesHeader", "Yes, I would like to give a small tip");
            this.m_yes.Info = Config.LanguageManager.GetTranslation("TipYesText", "With a small tip of only 10,-  you can help us by supporting the development of our applications and you will receive SSD Fresh Plus");
            this.m_no.Title = Config.LanguageManager.GetTranslation("TipNo", "No, I don't want to give a tip");
        }
        /// <summary>
        /// The tip address is opened before the window closes, so the close is the last step of the
        /// yes path.
        /// </summary>
        private void m_yes_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InternetTools.OpenURL(Config.TipURL);
            this.Close();
        }

        private void m_no_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.Close();
        }
    }
}
