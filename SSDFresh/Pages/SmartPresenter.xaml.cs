/*
 * Shows one drive's SMART attribute table, with the drive name above it and a back link. setData
 * binds the given list directly to the grid. The link raises formChanged, which Overview handles
 * by sliding back to the drive information form. setLanguage sets the labels and each column
 * header that exists.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GuiUtils;
using Controller.SmartData;
using Configuration;

namespace SSDFresh.Pages
{
    /// <summary>
    /// Interaktionslogik für SmartPresenter.xaml
    /// </summary>
    public partial class SmartPresenter : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing delegate for the custom formChanged event accessors. It is null until a handler
        /// is added and becomes null again after the last handler is removed.
        /// </summary>
        FormChanged formChangedHandler = null;
        public event FormChanged formChanged
        {
            add { formChangedHandler += value; }
            remove { formChangedHandler -= value; }
        }
        public SmartPresenter()
    {
            InitializeComponent();
            this.setLanguage();
        }
        /// <summary>
        /// The list itself becomes the ItemsSource. A List&lt;T&gt; raises no change notifications,
        /// so later edits to it do not show up in the grid until it is rebound.
        /// </summary>
        public void setData(string driveName,List<SmartAttribute> smart)
        {
            this.textBlock_DriveName.Text = driveName;
            this.dataGridSmart.ItemsSource = smart;
        }

        private void link1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The null check keeps a click from throwing when no handler is attached.
            if (formChangedHandler != null)
            {
                formChangedHandler();
            }
        }
        public void setLanguage()
        {
            this.textBlock_Drive.Text = Config.LanguageManager.GetTranslation("SmartData.Drive", "Drive");
            this.link1.Text = Config.LanguageManager.GetTranslation("SmartData.Back", "Back");
            if (this.dataGridSmart != null)
            {
                if (this.HeaderId != null)
                {
                    this.HeaderId.Header = Config.LanguageManager.GetTranslation("SmartData.IDHeader", "Id");
                }
                if (this.HeaderHexId != null)
                {
                    // Both id columns fall back to the same text "Id" when no translation exists,
                    // so without translations they look alike.
                    this.HeaderHexId.Header = Config.LanguageManager.GetTranslation("SmartData.HeaderHexId", "Id");
                }
                if (this.HeaderName != null)
                {
                    this.HeaderName.Header = Config.LanguageManager.GetTranslation("SmartData.NameHeader", "Name");
                }
                if (this.headerValue != null)
                {
                    this.headerValue.Header = Config.LanguageManager.GetTranslation("SmartData.HeaderValue", "Value");
                }
                if (this.headerWorst != null)
                {
                    this.headerWorst.Header = Config.LanguageManager.GetTranslation("SmartData.WorstHeader", "Worst");
                }
                if (this.headerThreshold != null)
                {
                    this.headerThreshold.Header = Config.LanguageManager.GetTranslation("SmartData.HeaderThreshold", "Threshold");
                }
                if (this.headerRaw != null)
                {
                    this.headerRaw.Header = Config.LanguageManager.GetTranslation("SmartData.HeaderRow", "Raw data");
                }
            }
        }
    }
}
