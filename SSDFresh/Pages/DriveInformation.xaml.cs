/*
 * Shows details of one logical disk and its physical drive in labels, plus a pie chart of used
 * versus free space, with all visible text taken from the language manager. setData fills the
 * fields from a LogicalDisk and hands the free and used byte counts to LoadPieChartData. That
 * method builds the two MemoryUsage entries and makes them the DataContext the chart binds to.
 * setLanguage runs from the constructor before any disk is known and can run again later; once a
 * disk is set, it also rebuilds the chart so the slice names change language too. The SMART button
 * only raises formChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace SSDFresh.Pages
{
    /// <summary>
    /// Interaction logic for DriveInformation.xaml
    /// </summary>
    public partial class DriveInformation : UserControl
    {
        /// <summary>
        /// Raised with no arguments when the SMART button is clicked; nothing happens if no handler
        /// is attached.
        /// </summary>
        public event FormChanged formChanged;

        /// <summary>
        /// Replaced by a new collection on every chart load rather than updated in place.
        /// </summary>
        private ObservableCollection<MemoryUsage> memoryUsages
            = new ObservableCollection<MemoryUsage>();

        private Controller.SmartData.LogicalDisk disk;

        public DriveInformation()
        {
            InitializeComponent();
            setLanguage();
        }
        public void setData(Controller.SmartData.LogicalDisk d)
        {
            disk = d;
            // A null disk leaves every field as it was.
            if (disk != null)
            {

                // The SMART button is enabled only when the drive reports at least one SMART
                // attribute.
                if (disk.Drive != null && disk.Drive.SmartAttributes != null && disk.Drive.SmartAttributes.Count > 0)
                {
                    this.buttonSmart.IsEnabled = true;
                }
                else
                {
                    this.buttonSmart.IsEnabled = false;
                }
                if (disk.Drive != null)
                {
                    if (!string.IsNullOrEmpty(disk.Drive.Name))
                    {
                        textBox_DriveName.Content = disk.Drive.Name;
                    }
                    else
                    {
                        textBox_DriveName.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.NotAvailable", "Not available");
                    }
                    if (disk.Drive.isSSD)
                        textBox_SSD.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.Yes", "yes");
                    else
                        textBox_SSD.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.No", "no");
                    if (!string.IsNullOrEmpty(disk.Drive.InterfaceType))
                    {
                        textBox_DriveType.Content = disk.Drive.InterfaceType;
                    }
                    else
                    {
                        textBox_DriveType.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.NotAvailable", "Not available");
                    }
                    // 1073741824 is 1024 cubed, so sizes are shown in binary gigabytes:
                    // 500107862016 bytes gives 465.76 GB. Math.Round on decimal rounds halves to
                    // even, and ToString uses the current culture's decimal separator.
                    decimal driveGigabytes = disk.Drive.Size / 1073741824;
                    textBox_DriveSize.Content = Math.Round(driveGigabytes, 2).ToString() + " GB";
                    textBox_PartitionNumber.Content = disk.Drive.PartitionsNumber;
                }
					 if(!string.IsNullOrEmpty(disk.FileSystem)){
						 textBox_FileSystem.Content = disk.FileSystem;
					 }else
					 {
						 textBox_FileSystem.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.NotAvailable","Not available");
					 }
					 if(!string.IsNullOrEmpty(disk.ToString())){
						 textBox_DiskName.Content = disk.ToString();
					 }else
					 {
						 textBox_DiskName.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.NotAvailable","Not available");
					 }
					decimal size = disk.Size;
					decimal diskGigabytes = size / 1073741824;
					textBox_DiskSize.Content = Math.Round(diskGigabytes, 2).ToString() + " GB";
					decimal freespace = disk.FreeSpace;
					// Used space is derived rather than read: a 256 GB disk with 56 GB free gives
					// 200 GB used.
					decimal usedspace = size - freespace;
					LoadPieChartData(freespace, usedspace);
				
            }
        }
        private void LoadPieChartData(decimal freeData, decimal usedData)
        {
            // Each slice is rounded on its own, so the two labels can add up to 0.01 GB more or
            // less than the rounded disk size.
            decimal usedGigabytes = usedData / 1073741824;
            decimal freeGigabytes = freeData / 1073741824;
            memoryUsages = new ObservableCollection<MemoryUsage>() 
            { 
                new MemoryUsage() 
                { 
                    Name= Configuration.Config.LanguageManager.GetTranslation("DriveInformation.UsedDiskSpace", "Used disk space"),
                    Size = Math.Round(usedGigabytes, 2),
                    Label = Math.Round(usedGigabytes, 2) + " GB"
                } , 
                new MemoryUsage() 
                { 
                    Name= Configuration.Config.LanguageManager.GetTranslation("DriveInformation.FreeDiskSpace", "Free disk space"),
                    Size = Math.Round(freeGigabytes, 2),
                    Label = Math.Round(freeGigabytes, 2) + " GB"
                } 
            };
            // Assigning the new collection as DataContext is what makes the chart show it, since
            // the old collection is never changed.
            this.DataContext = memoryUsages;
        }
        private void buttonSmart_Click(object sender, RoutedEventArgs e)
        {
            if (formChanged != null)
                formChanged();
        }
        public void setLanguage()
        {
            this.textBlock_Header.Text = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.DriveInformation", "Drive information");
            this.label_DriveName.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.DriveName", "Drivename");
            this.label_DriveType.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.DriveType", "DriveType");
            this.label_DriveSize.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.DriveSize", "DriveSize");
            this.label_SSD.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.SSD", "Is a SSD");
            this.label_PartitionNumber.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.PartitionNumber", "PartitionNumber");
            this.label_DiskName.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.DiskName", "DiskName");
            this.label_DiskSize.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.DiskSize", "DiskSize");
            this.label_FileSystem.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.FileSystem", "FileSystem");
            this.buttonSmart.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.ShowSmart", "Show smart data");
            mcChart.Title = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.MemoryUsage", "Memory Usage");
            // Without a disk, as on the call from the constructor, the SSD field reads "no".
            if (disk != null && disk.Drive != null && disk.Drive.isSSD)
                textBox_SSD.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.Yes", "yes");
            else
                textBox_SSD.Content = Configuration.Config.LanguageManager.GetTranslation("DriveInformation.No", "no");
            if (disk != null)
            {
                decimal size = disk.Size;
                decimal freespace = disk.FreeSpace;
                decimal usedspace = size - freespace;
                LoadPieChartData(freespace, usedspace);
            }
        }
    }
    /// <summary>
    /// One chart slice: Name is the translated slice name, Size is the value in gigabytes rounded
    /// to two places, and Label is that value with a GB suffix.
    /// </summary>
    public class MemoryUsage
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public decimal Size { get; set; }
    }
}
