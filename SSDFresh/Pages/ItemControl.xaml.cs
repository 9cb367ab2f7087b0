/*
 * Shows one optimizer item as a card with header, description, status, a state icon, and Optimize
 * and Restore links. Setting Item fills the card, picks the icon and tooltip from the item's
 * isOptimized and Manually flags, and subscribes to the item's itemChanged event. From then on
 * item_itemChanged refreshes the card and plays a storyboard after each optimize or restore. The
 * link clicks only call the item; the card itself changes only when the item raises itemChanged.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace SSDFresh.Pages
{
    /// <summary>
    /// Interaction logic for ItemControl.xaml
    /// </summary>
    public partial class ItemControl : UserControl
    {
        #region properties
        private Controller.Interfaces.OptimizerItem item;
        /// <summary>
        /// The tooltip texts are static, so every card shares them and each setLanguage call
        /// refreshes them for all cards.
        /// </summary>
        private static string optimizedText;
        private static string unoptimizedText;
        private static string manualText;
        #endregion

        #region (con/de)structors
        /// <summary>
        /// Leaves item null; Item must be set before setLanguage is called, since setLanguage reads
        /// the item's status, name and description.
        /// </summary>
        public ItemControl()
        {
            InitializeComponent();
        }
        public ItemControl(Controller.Interfaces.OptimizerItem i)
        {
            InitializeComponent();
            this.Item = i;
        }
        #endregion

        #region set-methods
        public Controller.Interfaces.OptimizerItem Item
        {
            set
            {
                this.item = value;
                // Runs before the tooltips are assigned below so that the shared tooltip texts are
                // already translated.
                setLanguage();
                // Three display states: optimized shows the check mark; not optimized but manual
                // shows the question mark; otherwise the exclamation mark signals a recommended
                // change.
                if (item.isOptimized)
                {
                    this.hyperlink_Optimize.IsEnabled = false;
                    this.imageCheck.Opacity = 100;
                    this.toolTip.ToolTip = optimizedText;
                    this.imageExclamination.Opacity = 0;
                    this.imageQuestion.Opacity = 0;
                }
                else
                {
                    if (item.Manually)
                    {
                        this.hyperlink_Optimize.IsEnabled = true;
                        this.imageCheck.Opacity = 0;
                        this.imageExclamination.Opacity = 0;
                        this.imageQuestion.Opacity = 100;
                        this.toolTip.ToolTip = manualText;
                    }
                    else
                    {
                        this.hyperlink_Optimize.IsEnabled = true;
                        this.imageCheck.Opacity = 0;
                        this.imageExclamination.Opacity = 100;
                        this.imageQuestion.Opacity = 0;
                        this.toolTip.ToolTip = unoptimizedText;

                    }

                }
                if (item.backupExists)
                {
                    this.hyperlink_Restore.IsEnabled = true;
                }
                else
                {
                    this.hyperlink_Restore.IsEnabled = false;
                }

                // Each assignment adds another handler to the item's event.
                item.itemChanged += new Controller.Interfaces.ItemChanged(item_itemChanged);
            }
        }
        #endregion
        #region language
        public void setLanguage()
        {
            optimizedText = Configuration.Config.LanguageManager.GetTranslation("tooltipOptimized", "This setting is optimized!");
            unoptimizedText = Configuration.Config.LanguageManager.GetTranslation("tooltipUnoptimized", "This setting is still not optimized and a change is recommended!");
            manualText = Configuration.Config.LanguageManager.GetTranslation("tooltipManual", "This setting is still not optimized. Please select manually, if you need this functionality.");

            Run optimizeRun = new Run(Configuration.Config.LanguageManager.GetTranslation("Optimize", "Optimize"));
            // Clearing the inlines first means repeated language changes replace the link text
            // instead of appending to it.
            hyperlink_Optimize.Inlines.Clear();
            hyperlink_Optimize.Inlines.Add(optimizeRun);
            Run restoreRun = new Run(Configuration.Config.LanguageManager.GetTranslation("Restore", "Restore from backup"));
            hyperlink_Restore.Inlines.Clear();
            hyperlink_Restore.Inlines.Add(restoreRun);
            labelStatus.Content = item.getStatusString;
            label_Header.Content = item.DisplayName;
            label_Description.Text = item.Description;
        }
        #endregion
        #region item_itemChanged
        void item_itemChanged(bool success, string error)
        {
            if (success)
            {
                labelStatus.Content = item.getStatusString;
                // The storyboard depends on both flags: Optimized or OptimizedManually after an
                // optimize, Restore or RestoreManually otherwise. FindResource throws if the key
                // is not found.
                if (item.isOptimized)
                {
                    this.hyperlink_Optimize.IsEnabled = false;
                    if (item.Manually)
                    {
                        Storyboard storyboard = (Storyboard)this.FindResource("OptimizedManually");
                        storyboard.Begin();
                    }
                    else
                    {
                        Storyboard storyboard = (Storyboard)this.FindResource("Optimized");
                        storyboard.Begin();
                    }
                    this.toolTip.ToolTip = optimizedText;
                }
                else
                {
                    this.hyperlink_Optimize.IsEnabled = true;
                    if (item.Manually)
                    {
                        Storyboard storyboard = (Storyboard)this.FindResource("RestoreManually");
                        storyboard.Begin();
                        this.toolTip.ToolTip = manualText;
                    }
                    else
                    {
                        Storyboard storyboard = (Storyboard)this.FindResource("Restore");
                        storyboard.Begin();
                        this.toolTip.ToolTip = unoptimizedText;
                    }
                }
                if (item.backupExists)
                {
                    this.hyperlink_Restore.IsEnabled = true;
                }
                else
                {
                    this.hyperlink_Restore.IsEnabled = false;
                }
            }
            else
            {
                // A failure with an empty or whitespace error message is not shown at all, and the
                // card is left unchanged.
                if (!string.IsNullOrWhiteSpace(error))
                {
                    MessageBox.Show(error);
                }
            }
        }
        #endregion
        #region Hyperlink clicks
        private void hyperlink_Optimize_Click(object sender, RoutedEventArgs e)
        {
            item.optimize(true);
        }
        private void hyperlink_Restore_Click(object sender, RoutedEventArgs e)
        {
            item.restore(true);
        }
        #endregion
    }
}
