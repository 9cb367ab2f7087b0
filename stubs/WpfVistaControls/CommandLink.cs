// Stand-in for the WPF library WpfVistaControls, which can't be had: a command link, a clickable
// title with an explanation below it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfVistaControls
{
    public class CommandLink : ContentControl
    {
        private readonly TextBlock title = new TextBlock { FontSize = 14 };
        private readonly TextBlock info = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public CommandLink()
        {
            Cursor = Cursors.Hand;
            StackPanel panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(info);
            Content = panel;
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public string Info
        {
            get { return info.Text; }
            set { info.Text = value; }
        }
    }
}
