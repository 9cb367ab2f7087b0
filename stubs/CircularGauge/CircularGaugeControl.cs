// Stand-in for the WPF gauge library CircularGauge, which can't be had: a plain bar instead of the
// round gauge, with the members this code sets.
using System.Windows.Controls;

namespace CircularGauge
{
    public class CircularGaugeControl : ProgressBar
    {
        public CircularGaugeControl()
        {
            Width = 120;
            Height = 20;
        }

        public double MaxValue
        {
            get { return Maximum; }
            set { Maximum = value; }
        }

        public double CurrentValue
        {
            get { return Value; }
            set { Value = value; }
        }

        public int MajorDivisionsCount { get; set; }
        public double OptimalRangeStartValue { get; set; }
        public double OptimalRangeEndValue { get; set; }
    }
}
