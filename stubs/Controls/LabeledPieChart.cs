// Stand-in for the WPF chart library Controls, which can't be had: instead of a pie, the chart
// lists its title and each series' items, each with its independent and its dependent value.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Controls
{
    public class LabeledPieChart : StackPanel
    {
        private readonly TextBlock title = new TextBlock { FontWeight = FontWeights.Bold };

        public LabeledPieChart()
        {
            Children.Add(title);
            Series = new SeriesCollection(this);
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public SeriesCollection Series { get; set; }

        public class SeriesCollection : Collection<LabeledPieSeries>
        {
            private readonly LabeledPieChart chart;

            internal SeriesCollection(LabeledPieChart chart)
            {
                this.chart = chart;
            }

            protected override void InsertItem(int index, LabeledPieSeries item)
            {
                base.InsertItem(index, item);
                chart.Children.Add(item);
            }
        }
    }

    public class LabeledPieSeries : ItemsControl
    {
        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        // Both paths are set by now, so each item's line shows "independent: dependent".
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            MultiBinding values = new MultiBinding { StringFormat = "{0}: {1}" };
            values.Bindings.Add(new Binding(IndependentValuePath));
            values.Bindings.Add(new Binding(DependentValuePath));
            FrameworkElementFactory line = new FrameworkElementFactory(typeof(TextBlock));
            line.SetBinding(TextBlock.TextProperty, values);
            ItemTemplate = new DataTemplate { VisualTree = line };
        }
    }
}
