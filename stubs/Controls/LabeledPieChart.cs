// Stand-in for the WPF chart library Controls, which can't be had: instead of a pie, the chart
// lists its title and each series' items by their independent value.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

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
        public string IndependentValuePath
        {
            get { return DisplayMemberPath; }
            set { DisplayMemberPath = value; }
        }

        public string DependentValuePath { get; set; }
    }
}
