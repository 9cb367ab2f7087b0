/*
 * Shows the drive overview page. A tab control with hidden headers is switched only from code, and
 * the tab chosen at construction depends on which disks were found. A side menu has one entry per
 * logical disk. A form switcher slides between two drive information forms and one SMART data
 * form. Choosing a disk loads it into whichever drive form is hidden, so the two forms take turns.
 * A drive form's formChanged brings in the SMART form, and the SMART form's event returns to the
 * drive form last shown.
 */
using Controller;
using GuiUtils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Net.NetworkInformation;
using AbCommons;
using System.Timers;
using AbUpdater.GUI;
using System.Windows.Forms;
using Configuration;
using System.Windows.Threading;
using AbSingleInstance;
using AbUpdateBugReporter;
using Microsoft.Win32;
using AbSettingsKeeper;
using AbFlexTrans;
using Controller.SmartData;

namespace SSDFresh.Pages
{
    /// <summary>
    /// Interaktionslogik für Overview.xaml
    /// </summary>
    public partial class Overview : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// the main window
        /// </summary>
        MainWindow mainWindow = null;
        /// <summary>
        /// Source of the disk list. When it is null or holds no disks, the constructor selects tab
        /// 2 and builds no menu.
        /// </summary>
        SSDControl control = null;
        /// <summary>
        /// Two drive forms let the incoming form slide in while the outgoing one is still shown.
        /// aVisible is true while driveInformationA is the current one.
        /// </summary>
        DriveInformation driveInformationA = null;
        DriveInformation driveInformationB = null;
        bool aVisible = false;
        SmartPresenter smartPage = null;
        /// <summary>
        /// Disk chosen last in the menu. Its drive's SMART attributes are what smartPage shows.
        /// </summary>
        LogicalDisk selectedDisk = null;
        public Overview(SSDControl c, MainWindow main)
        {
            InitializeComponent();
            mainWindow = main;
            // A container style that collapses every tab item hides all tab headers, so tabs
            // change only through SelectedIndex.
            Style hiddenHeaderStyle = new Style();
            hiddenHeaderStyle.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed));
            tabControl.ItemContainerStyle = hiddenHeaderStyle;
            // This runs before the drive and SMART forms are created, so setLanguage's null checks
            // skip them here.
            setLanguage();
            driveInformationA = new DriveInformation();
            driveInformationA.formChanged += driveInformation_formChanged;
            driveInformationB = new DriveInformation();
            driveInformationB.formChanged += driveInformation_formChanged;
            smartPage = new SmartPresenter();
            smartPage.formChanged += smartPage_formChanged;
            control = c;
            if (control == null || control.LogicalDisks == null || control.LogicalDisks.Count<=0)
            {
                this.tabControl.SelectedIndex = 2;
                if (mainWindow != null)
                {
                    mainWindow.activateMenu();
                }
            }
            else
            {
                // Appends the disk count directly after the error text that setLanguage set. For
                // example, three disks add "DiskNum3".
                this.textBlockErrorText.Text +="DiskNum" + control.LogicalDisks.Count;
                createMenu();

                // Drives were found; without an SSD among them the no-SSD tab (index 1) opens.
                this.tabControl.SelectedIndex = control.existsSSD ? 0 : 1;
                if (mainWindow != null)
                {
                    mainWindow.activateMenu();
                }
            }
        }
        /// <summary>
        /// Slides back to the drive form that was shown last, which aVisible identifies.
        /// </summary>
        void smartPage_formChanged()
        {
            if (aVisible && driveInformationA != null)
                
                this.formSwitcher1.ShowForm(driveInformationA, GuiUtils.FormSwitcher.MoveingTypes.Back);
            else if (!aVisible && driveInformationB != null)
                this.formSwitcher1.ShowForm(driveInformationB, GuiUtils.FormSwitcher.MoveingTypes.Back);
        }
        /// <summary>
        /// Both drive forms share this handler, so either one brings in the same SMART form.
        /// </summary>
        void driveInformation_formChanged()
        {
            if (smartPage != null)
            {
                this.formSwitcher1.ShowForm(smartPage);
            }
        }
        /// <summary>
        /// Rebuilds the side menu from control.LogicalDisks, adding one 70-pixel item per disk
        /// labelled with its name. An item gets the SSD icon only when the disk has a Drive flagged
        /// isSSD; a disk without a Drive gets the HDD icon. Hover and selection brushes are looked
        /// up from menu1's resources, and any resource that is not a Brush leaves that property
        /// null because of the as cast.
        /// </summary>
        private void createMenu()
        {
            this.menu1.Children.Clear();
            if (control != null && control.LogicalDisks != null && control.LogicalDisks.Count>0)
            {
                foreach (LogicalDisk disk in control.LogicalDisks)
                {
                    GuiUtils.SideMenu.Item2 item = new GuiUtils.SideMenu.Item2();
                    item.Text = disk.Name;
                    item.Height = 70;
                    item.Margin = new Thickness(10, 0, 0, 0);
                    BitmapImage icon = new BitmapImage();
                    icon.BeginInit();
                    if (disk.Drive != null && disk.Drive.isSSD)
                    {
                        icon.UriSource = new Uri("/Images/SSD.png", UriKind.Relative);
                    }
                    else
                    {
                        icon.UriSource = new Uri("/Images/HDD.png", UriKind.Relative);
                    }
                    icon.EndInit();
                    item.Image = icon;
                    item.MouseOverBackground = this.menu1.FindResource("MenuMouseOverBackground") as System.Windows.Media.Brush;
                    item.MouseOverBorderBrush = this.menu1.FindResource("MenuMouseOverBorderBrush") as System.Windows.Media.Brush;
                    item.SelectedBackground = this.menu1.FindResource("MenuSelectedBackground") as System.Windows.Media.Brush;
                    item.Click += item_Click;
                    this.menu1.Children.Add(item);
                }
            }
            if (this.menu1.Children != null && this.menu1.Children.Count>0)
            {
                // Selects the first entry whenever at least one disk was added.
                this.menu1.SetSelectedItem(0);
            }
        }

        /// <summary>
        /// Finds the disk by comparing the item text with disk names. With duplicate names,
        /// List.Find returns the first match, so every item with that name shows the same disk.
        /// </summary>
        void item_Click(object sender, EventArgs e)
        {
            GuiUtils.SideMenu.Item2 item = sender as GuiUtils.SideMenu.Item2;
            if (control != null && item != null)
            {
                LogicalDisk disk = control.LogicalDisks.Find(p => p.Name == item.Text);
                if (disk != null)
                {
                    // The hidden form gets the data and slides in from the front, then aVisible
                    // flips. Starting from false, the first click fills A, the second fills B and
                    // the third fills A again.
                    if (aVisible)
                    {
                        this.selectedDisk = disk;
                        this.driveInformationB.setData(disk);
                        this.formSwitcher1.ShowForm(this.driveInformationB, GuiUtils.FormSwitcher.MoveingTypes.Front);
                        this.aVisible=false;
                    }
                    else
                    {
                        this.selectedDisk = disk;
                        this.driveInformationA.setData(disk);
                        this.formSwitcher1.ShowForm(this.driveInformationA,GuiUtils.FormSwitcher.MoveingTypes.Front);
                        this.aVisible=true;
                    }
                    // SMART data is replaced only when the disk has a drive with at least one
                    // attribute. Otherwise smartPage keeps showing the previous disk's data.
                    if(this.selectedDisk.Drive!=null &&this.selectedDisk.Drive.SmartAttributes != null && this.selectedDisk.Drive.SmartAttributes.Count > 0)
                    {
                        this.smartPage.setData(this.selectedDisk.Drive.Name, this.selectedDisk.Drive.SmartAttributes);
                    }
                }
            }
        }
        /// <summary>
        /// Sets every page text from translation keys with fallbacks, then forwards to each child
        /// form that already exists.
        /// </summary>
        public void setLanguage()
        {
            this.textBlockWarning.Text = Config.LanguageManager.GetTranslation("Overview.WarningHeader", "Warning");
            this.textBlockWarningText.Text = Config.LanguageManager.GetTranslation("Overview.WarningText", "Warning");
            this.textBlockQuestion.Text = Config.LanguageManager.GetTranslation("Overview.QuestionText", "Question");
            this.commandLinkError.Title = Config.LanguageManager.GetTranslation("Overview.ButtonTitle", "Question");
            this.commandLinkError.Info =Config.LanguageManager.GetTranslation("Overview.ButtonInfo", "Question");
            this.textBlockError.Text = Config.LanguageManager.GetTranslation("Overview.Error", "No drive data found");
            this.textBlockErrorText.Text = Config.LanguageManager.GetTranslation("Overview.ErrorText", "Could not read the drive data. Maybe the needed interface is deactivated, not available or you have insufficient rights on this system. If you are sure that your system contain an SSD you can use the optimization!");
            if (this.driveInformationA!=null)
            {
                this.driveInformationA.setLanguage();
            }
            if (this.driveInformationB != null)
            {
                this.driveInformationB.setLanguage();
            }
            if (this.smartPage != null)
            {
                this.smartPage.setLanguage();
            }
        }

        /// <summary>
        /// Sends the drive report only when it is non-empty. Config.SendDrivesAtError is set and
        /// tab 0 is selected in either case. If any step throws, the exception is logged and the
        /// steps after it are skipped.
        /// </summary>
        private void commandLinkError_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (control != null)
                {
                    string report = control.getDriveReport();

                    if (!string.IsNullOrEmpty(report))
                    {
                        sendReport(report, Config.ApplicationName, Config.fVersion, Config.LanguageManager.LanguageInfo, Config.License);
                    }

                    Config.SendDrivesAtError = true;

                    tabControl.SelectedIndex = 0;
                    if (mainWindow != null)
                    {
                        mainWindow.activateMenu();
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Logging.Log(ex);
            }
        }

        /// <summary>
        /// The report text is passed as the message of a new Exception, which is handed to the bug
        /// report manager's Show.
        /// </summary>
        private static void sendReport(string report, string appName, float currentAppVersion, LanguageInfo language, AbCommons.Enums.LicenseTypeEnum licenseType)
        {
            DradeRia.BugReportManager manager = new DradeRia.BugReportManager(appName, currentAppVersion, licenseType, language);
            manager.Show(new Exception(report));
        }
    }
}
