/*
 * Starts the application as a single instance guarded by a named mutex. It then shows a splash
 * screen, sets up bug reporting, and runs a registration check and an optional update check before
 * the main window takes over. A second instance signals the first through MessageSender and exits
 * at once. The mutex is released on exit and in both unhandled-exception handlers, which also
 * report the error and shut down. Configuration.Config.Shutdown is the shared flag that stops
 * later startup steps.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Threading;
using AbSingleInstance;

namespace SSDFresh
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only in the first instance, so only the process that created the mutex tries to
        /// release it; the static field keeps the mutex alive for the whole run.
        /// </summary>
        private static Mutex s_mutex = null;
        public static SplashScreen StartupScreen { get; set; }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool createdNew;
            string mutexName = Configuration.Config.MutexName;
            // The thread owns the mutex only when createdNew comes back true; false means another
            // process already holds this name.
            Mutex mutex = new Mutex(true, mutexName, out createdNew);
            if (!createdNew)
            {
                MessageSender.sendActivateToFirstInstance();
                //app is already running! Exiting the application
                Configuration.Config.Shutdown = true;
                Application.Current.Shutdown();
                return;
            }
            else
            {
                //app is not running 
                s_mutex = mutex;
            }
            // Keeps the application alive while the splash screen, registration dialog and update
            // message box come and go before a main window exists; switched to OnMainWindowClose
            // once startup goes ahead.
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            StartupScreen = new SplashScreen("splashscreen.png");
            StartupScreen.Show(false);
            AbUpdateBugReporter.UpdateBugReporter.InitBugReportManager(Configuration.Config.ApplicationName, Configuration.Config.fVersion, Configuration.Config.License, Configuration.Config.LanguageManager.LanguageInfo, Configuration.Config.SettingsKeeper);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // Trial licenses skip the registration dialog through the short-circuit; for other
            // licenses a false result ends the application. Shutdown does not leave this method,
            // so the flag checked below skips the remaining steps.
            if (Configuration.Config.License != AbCommons.Enums.LicenseTypeEnum.TRIAL && !AbWpfRegistration.AbWpfRegistration.ShowRegistrationDialogIfNecessary(Configuration.Config.LanguageManager.LanguageInfo, Configuration.Config.SettingsKeeper, "SSD", Configuration.Config.ApplicationName, StartupScreen))
            {
                Configuration.Config.Shutdown = true;
                Application.Current.Shutdown();
            }
            if (!Configuration.Config.Shutdown)
            {
                if (!Configuration.Config.TipType.HasValue)
                {
                    Configuration.Config.TipType = generateRandom();
                }
                if (Configuration.Config.UpdateCheck)
                {
                    DoUpdate(Configuration.Config.ApplicationName, Configuration.Config.fVersion, Configuration.Config.License, Configuration.Config.LanguageManager.LanguageInfo, Configuration.Config.SettingsKeeper);
                }
                this.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
            }
        }
        /// <summary>
        /// Any exception from the check or the dialogs is swallowed, so a failed update check never
        /// stops startup.
        /// </summary>
        private static void DoUpdate(string appName, float version, AbCommons.Enums.LicenseTypeEnum licence, AbFlexTrans.LanguageInfo language, AbSettingsKeeper.SettingsKeeper sk)
        {
            try
            {
                AbUpdater.ManualUpdateCheck check = new AbUpdater.ManualUpdateCheck(appName, version, licence, language, sk);
                check.DownloadUpdateInfo();
                if (check.HasMajorUpdate() || check.HasSettingsUpdate())
                {
                    // Closed with no fade so the question box is not hidden behind it, and shown
                    // again once the user has answered.
                    StartupScreen.Close(TimeSpan.FromSeconds(0));
                    MessageBoxResult Result = MessageBox.Show(Configuration.Config.LanguageManager.GetTranslation("UpdateExistsInfo", "An update is available. Do you want to download it?"), Configuration.Config.LanguageManager.GetTranslation("UpdateExists", "Update available"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.Yes)
                    {
                        AbUpdater.GUI.GuiBasedUpdateCheck gui = new AbUpdater.GUI.GuiBasedUpdateCheck(check, language);
                        gui.ShowDialog();
                    }
                    StartupScreen.Show(false);
                }
            }
            catch (Exception)
            { }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AbUpdateBugReporter.UpdateBugReporter.ReportBug(e.ExceptionObject.ToString());
            ReleaseMyMutex();
            Application.Current.Shutdown();
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            AbUpdateBugReporter.UpdateBugReporter.ReportBug(e.Exception);
            // Marking the exception handled keeps WPF from rethrowing it, so the bug report and
            // shutdown here take the place of the default crash.
            e.Handled = true;
            ReleaseMyMutex();
            Application.Current.Shutdown();
        }
        private static void ReleaseMyMutex()
        {
            // ReleaseMutex throws when the calling thread does not own the mutex, for example on a
            // second release after an exception handler already ran; the empty catch absorbs that.
            try
            {
                if (s_mutex != null)
                {
                    s_mutex.ReleaseMutex();
                }
            }
            catch (Exception)
            {
            }
        }
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ReleaseMyMutex();
        }
        private static int generateRandom()
        {
            // The upper bound is exclusive, so the tip type is 0 or 1.
            Random random = new Random();
            return random.Next(0, 2);
        }
    }
}
