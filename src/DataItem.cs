using System.ComponentModel;

namespace ChartControl
{
    /// <summary>
    /// One data series of the chart (Chart.x): the name of a column of the data table.
    /// </summary>
    [TypeConverter(typeof(DataItemConverter))]
    public class DataItem
    {
        public string str;

        public DataItem(string str)
        {
            this.str = str;
        }
        public static implicit operator string(DataItem item)
        {
            return item.str;
        }
        public override string ToString()
        {
            return str;
        }
    }
}
