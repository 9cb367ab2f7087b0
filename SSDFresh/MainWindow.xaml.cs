/*
 * Builds the application's main window, but only when Configuration.Config.Shutdown is false. In
 * that case it takes three side-menu items, creates one SSDControl and shares it with the
 * Optimization and Overview pages. It then selects the overview item and applies translated texts.
 * setLanguage runs again on every LanguageManager.languageChanged event; it updates the
 * advertising browser, the version text and the menu labels, then forwards to each page. Menu
 * clicks swap the page shown in formSwitcher. When the window closes, a CumshawWindow dialog is
 * shown for licenses other than AandBandC and Premium.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SSDFresh.Pages;
using AbCommons.Internet;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using GuiUtils.SideMenu;
using Controller;
using MyLog;


namespace SSDFresh
{ 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null when Shutdown is set, because it is only created inside the constructor's
        /// guarded block.
        /// </summary>
        SSDControl control = null;
        //--------
        GuiUtils.SideMenu.Item m_overviewMenuItem;
        /// <summary>
        /// The three menu items are taken from menu.Children by position 0, 1 and 2, so reordering
        /// the menu in markup changes which item each field refers to.
        /// </summary>
        GuiUtils.SideMenu.Item m_optimizingMenuItem;
        GuiUtils.SideMenu.Item m_settingsMenuItem;
        //--------
        Pages.Overview overviewPage;
        Pages.Optimization optimizationPage;
        /// <summary>
        /// Created by its field initializer, even when Shutdown skips the constructor body; the
        /// other two pages exist only if that body runs.
        /// </summary>
        Pages.Settings settingsPage = new Pages.Settings();
        //-----

        public MainWindow()
        {
            // When Shutdown is true, InitializeComponent is skipped, so the window gets no content
            // and every field except settingsPage stays null. Window_Closing checks the same flag.
            if (!Configuration.Config.Shutdown)
            {
                InitializeComponent();
                m_overviewMenuItem = this.menu.Children[0] as GuiUtils.SideMenu.Item;
                m_optimizingMenuItem = this.menu.Children[1] as GuiUtils.SideMenu.Item;
                m_settingsMenuItem = this.menu.Children[2] as GuiUtils.SideMenu.Item;

                //---
                control = new Controller.SSDControl();
                try
                {
                    // A failure in initial() is logged and swallowed, so the pages are still built
                    // on a possibly half-initialised control.
                    control.initial();
                }
                catch (Exception ex)
                {
                    Logging.Log(ex);
                }
                //--------------
                this.optimizationPage = new Pages.Optimization(this.control);
                // The Overview page also receives this window, so it can call public members such
                // as activateMenu.
                this.overviewPage = new Pages.Overview(this.control, this);

                this.menu.SetSelectedItem(m_overviewMenuItem);

                // Runs after both pages exist, so the forwarding at the end of setLanguage reaches
                // all three pages.
                setLanguage();
                Configuration.Config.LanguageManager.languageChanged += new Configuration.LanguageChanged(LanguageManager_languageChanged);
            }
        }

        //--------------

        public void activateMenu()
        {
            // Only enables these two items; no code here disables them again.
            m_optimizingMenuItem.IsEnabled = true;
            m_settingsMenuItem.IsEnabled = true;
        }

        //----------------
        //-----Metods----

        private void setLanguage()
        {
            // The two listed license types never show the advertising browser. Any other license
            // shows it only while online.
            if (Configuration.Config.License == AbCommons.Enums.LicenseTypeEnum.AandBandC ||Configuration.Config.License == AbCommons.Enums.LicenseTypeEnum.Premium)
            {
                this.advertising.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                if (InternetTools.IsOnline())
                {
                    this.advertising.Visibility = System.Windows.Visibility.Visible;

                    // A new Uri is built and navigated on every call, so each language change
                    // reloads the advertising page. A malformed advertisingURL makes the Uri
                    // constructor throw.
                    Uri url = new Uri(Configuration.Config.advertisingURL);
                    this.advertising.Navigate(url);
                }
                else
                {
                    this.advertising.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            this.versionBox.Text = Configuration.Config.LanguageManager.GetTranslation("Version", "Version:") + " " + Configuration.Config.ShowVersion;

            this.m_overviewMenuItem.Text = Configuration.Config.LanguageManager.GetTranslation("menuItem.Overview", "Overview");
            this.m_optimizingMenuItem.Text = Configuration.Config.LanguageManager.GetTranslation("menuItem.Optimize", "Optimization");
            this.m_settingsMenuItem.Text = Configuration.Config.LanguageManager.GetTranslation("menuItem.Settings", "Settings & Support");

            // In the constructor the pages already exist before the first call; these checks keep
            // setLanguage usable if any page is null.
            if (settingsPage != null)
                this.settingsPage.setLanguage();
            if (optimizationPage != null)
                this.optimizationPage.setLanguage();
            if (overviewPage != null)
                this.overviewPage.setLanguage();
        }

        //------------------

        private void LanguageManager_languageChanged()
        {
            setLanguage();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InternetTools.OpenURL(Configuration.Config.MainURL);
        }

        private void menu_Overview_Click(object sender, EventArgs e)
        {
            this.formSwitcher.ShowForm(this.overviewPage);
        }
        private void menu_Optimizing_Click(object sender, EventArgs e)
        {
            this.formSwitcher.ShowForm(this.optimizationPage);
        }
        private void menu_Settings_Click(object sender, EventArgs e)
        {
            this.formSwitcher.ShowForm(this.settingsPage);
        }

        //----------------
        //----------------

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Reacts only to Ctrl+F1, and only opens the application folder if it exists.
            if (e.Key == Key.F1 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (Directory.Exists(Configuration.Config.PathToAppFolder))
                {
                    // Process.Start on a directory path opens that folder in the shell.
                    Process.Start(Configuration.Config.PathToAppFolder);
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!Configuration.Config.Shutdown)
            {
                if (Configuration.Config.License != AbCommons.Enums.LicenseTypeEnum.AandBandC && Configuration.Config.License != AbCommons.Enums.LicenseTypeEnum.Premium)
                {
                    CumshawWindow cumshawWindow = new CumshawWindow();
                    // ShowDialog blocks until the dialog closes. e.Cancel is never set, so the
                    // window always closes afterwards.
                    cumshawWindow.ShowDialog();
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Closes the startup screen immediately once the main window has loaded.
            App.StartupScreen.Close(TimeSpan.FromSeconds(0));
        }
    }
}
