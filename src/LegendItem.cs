using System.ComponentModel;

namespace ChartControl
{
    /// <summary>
    /// The legend text of one series, and the regression equation (hint) that Statistics writes.
    /// </summary>
    [TypeConverter(typeof(LegendItemConverter))]
    public class LegendItem
    {
        public string str;
        public string hint;

        public LegendItem()
        {
        }
        public LegendItem(string str)
        {
            this.str = str;
        }
        public static implicit operator string(LegendItem item)
        {
            return item.str;
        }
    }
}
