// Stand-in for the maker's WPF library GuiUtils, which can't be had: plain controls with only the
// members this code calls. FormSwitcher shows one page at a time (without the real library's
// animation), SideMenu.Menu is a panel of items of which one is selected, Link is a clickable text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiUtils
{
    public class FormSwitcher : ContentControl
    {
        public enum MoveingTypes
        {
            Front,
            Back
        }

        public void ShowForm(UIElement form)
        {
            ShowForm(form, MoveingTypes.Front);
        }

        public void ShowForm(UIElement form, MoveingTypes moveingType)
        {
            Content = form;
        }
    }

    public class Link : TextBlock
    {
        public Link()
        {
            Cursor = Cursors.Hand;
            TextDecorations = System.Windows.TextDecorations.Underline;
        }
    }
}

namespace GuiUtils.SideMenu
{
    public class Menu : StackPanel
    {
        public void SetSelectedItem(Item item)
        {
            foreach (UIElement child in Children)
            {
                Item other = child as Item;
                if (other != null)
                    other.IsSelected = other == item;
            }
            if (item != null)
                item.RaiseClick();
        }

        public void SetSelectedItem(int index)
        {
            SetSelectedItem(Children[index] as Item);
        }
    }

    public class Item : ContentControl
    {
        public event EventHandler Click;

        public Item()
        {
            Padding = new Thickness(8);
            Cursor = Cursors.Hand;
        }

        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }

        public bool IsSelected { get; internal set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Menu menu = Parent as Menu;
            if (menu != null)
                menu.SetSelectedItem(this);
            else
                RaiseClick();
        }

        internal virtual void RaiseClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class Item2 : Item
    {
        public ImageSource Image { get; set; }
        public Brush MouseOverBackground { get; set; }
        public Brush MouseOverBorderBrush { get; set; }
        public Brush SelectedBackground { get; set; }

        internal override void RaiseClick()
        {
            Panel panel = Parent as Panel;
            if (panel != null)
            {
                foreach (UIElement child in panel.Children)
                {
                    Item2 other = child as Item2;
                    if (other != null)
                        other.Background = other.IsSelected ? other.SelectedBackground : null;
                }
            }
            base.RaiseClick();
        }
    }
}
