using System.Drawing;

namespace ChartControl
{
    /// <summary>
    /// A horizontal band from MinValue to MaxValue that the Y axis paints behind the chart.
    /// </summary>
    public class BackgroundStripe
    {
        public decimal MinValue;
        public decimal MaxValue;
        public Color BrushColor;
    }
}
