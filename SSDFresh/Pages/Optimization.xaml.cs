/*
 * Fills the optimization page from the shared SSDControl. One MainItemControl goes into
 * stackPanel, and one ItemControl per OptimizerItem goes into stackPanel1. viewerBox's top margin
 * is then set below stackPanel. If the control is null or has no items, both panels stay empty.
 * setLanguage forwards the language refresh to every child control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Controller;


namespace SSDFresh.Pages
{
    public partial class Optimization : UserControl
    {
        /// <summary>
        /// The constructor always replaces this field's value with its argument, even when that
        /// argument is null.
        /// </summary>
        SSDControl control = new SSDControl();
        

        //-------------
        public Optimization(SSDControl c)
        {
            InitializeComponent();
            this.control = c;

            if (this.control != null && this.control.Items != null && this.control.Items.Count > 0)
            {
                MainItemControl mainItemControl = new MainItemControl(control);
                this.stackPanel.Children.Add(mainItemControl);
                // The 4 extra units hold the main item's top margin of 4. For example, a main item
                // of Height 100 gives a panel height of 104 and a viewerBox top margin of 108.
                this.stackPanel.Height = mainItemControl.Height + 4;
                this.viewerBox.Margin = new Thickness(16, this.stackPanel.Height + 4, 4, 0);

                mainItemControl.SetValue(FrameworkElement.MarginProperty, new Thickness(16, 4, 4, 0));
                
                foreach (Controller.Interfaces.OptimizerItem item in this.control.Items)
                {
                     ItemControl itemControl = new ItemControl(item);
                     this.stackPanel1.Children.Add(itemControl);
                     itemControl.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 8, 4, 0));
                }
            }
        }

        //--------------------
        //--Methods---------

        public void setLanguage()
        {
            if (this.stackPanel.Children != null && this.stackPanel.Children.Count > 0)
            {
                foreach (Object item in this.stackPanel.Children)
                {
                    MainItemControl itemControl = item as MainItemControl;
                    if (itemControl != null)
                    {
                        itemControl.setLanguage();
                    }
                }
            }
            if (this.stackPanel1.Children != null && this.stackPanel1.Children.Count > 0)
            {
                // Unlike the loop above, this loop casts every child to ItemControl. That holds
                // because the constructor adds only ItemControls to stackPanel1.
                foreach (ItemControl itemControl in this.stackPanel1.Children)
                {
                    if (itemControl != null)
                    {
                        itemControl.setLanguage();
                    }
                }
            }
        }

    }
}
