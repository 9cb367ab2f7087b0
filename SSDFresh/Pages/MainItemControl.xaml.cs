/*
 * Shows the overall optimization state as a gauge of optimized settings against the total, with
 * Optimize all and Restore all links that act on an SSDControl. The Item setter sizes the gauge,
 * sets which links are enabled and subscribes to itemChanged. The gauge's current value is set
 * when the control loads and after each change. On each change, fillControl also updates which
 * links are enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SSDFresh.Pages
{
    /// <summary>
    /// Interaction logic for MainItemControl.xaml
    /// </summary>
    public partial class MainItemControl : UserControl
    {
        private Controller.SSDControl item;
        /// <summary>
        /// Leaves item null, so Item must be set before the control loads, since the Loaded handler
        /// reads it.
        /// </summary>
        public MainItemControl()
        {
            InitializeComponent();
            setLanguage();
        }
        public MainItemControl(Controller.SSDControl i)
        {
            InitializeComponent();
            this.Item = i;
            setLanguage();
        }

        public void setLanguage()
        {
            this.labelNumber.Content = Configuration.Config.LanguageManager.GetTranslation("OptimizedSettings", "Optimized settings");
            this.commandLinkRestore.Title = Configuration.Config.LanguageManager.GetTranslation("RestoreAll", "Restore all");
            this.commandLinkOptimize.Title = Configuration.Config.LanguageManager.GetTranslation("OptimizeAll", "Optimize all");
            this.commandLinkRestore.Info = Configuration.Config.LanguageManager.GetTranslation("RestoreAllInfo", "Restore all backups");
            this.commandLinkOptimize.Info = Configuration.Config.LanguageManager.GetTranslation("OptimizeAllInfo", "Optimize all settings");
        }
        public Controller.SSDControl Item
        {
            set
            {
                this.item = value;
                myGauge1.MaxValue = item.NumItems;
                // One major division per setting, so each tick on the gauge stands for one
                // setting.
                myGauge1.MajorDivisionsCount = item.NumItems;
                // The optimal range covers the top two values once there are five or more
                // settings, e.g. 10 settings give 8 to 10; with fewer, such as 4, it spans the
                // whole gauge from 0 to 4.
                if (item.NumItems < 5)
                {
                    myGauge1.OptimalRangeStartValue = 0;
                }
                else
                {
                    myGauge1.OptimalRangeStartValue = item.NumItems - 2;
                }

                myGauge1.OptimalRangeEndValue = item.NumItems;
                if (item.isOptimized)
                {
                    commandLinkOptimize.IsEnabled = false;
                }
                else
                {
                    commandLinkOptimize.IsEnabled = true;
                }
                if (item.backupExists)
                {
                    commandLinkRestore.IsEnabled = true;
                }
                else
                {
                    commandLinkRestore.IsEnabled = false;
                }

                // Each assignment adds another handler to the item's event.
                item.itemChanged+=new Controller.Interfaces.ItemChanged(item_itemChanged);
            }
        }
        private void fillControl()
        {
                myGauge1.CurrentValue = item.NumOptimized;
                if (item.isOptimized)
                {
                    commandLinkOptimize.IsEnabled = false;
                }
                else
                {
                    commandLinkOptimize.IsEnabled = true;
                }
                if (item.backupExists)
                {
                    commandLinkRestore.IsEnabled = true;
                }
                else
                {
                    commandLinkRestore.IsEnabled = false;
                }
        }
        void item_itemChanged(bool success, string error)
        {
            // The success flag and error text are ignored; the gauge and links are refreshed
            // either way.
            fillControl();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            myGauge1.CurrentValue = item.NumOptimized;
        }

        private void commandLinkRestore_MouseDown(object sender, MouseButtonEventArgs e)
        {
            item.restore(true);
        }

        private void commandLinkOptimize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            item.optimize(true);
        }
    }
}
