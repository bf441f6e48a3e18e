using System.Drawing;

namespace ChartControl
{
    class DataSeriesItem
    {
        private Color itemColor;
        private string field;
        private string legend;

        /// <summary>
        /// Constructor for DataSeriesItem
        /// </summary>
        /// <param name="field">this is what we use in data to define the value</param>
        public DataSeriesItem(string field)
        {
            this.field = field;
            // Legend starts as the field name; changing Legend later leaves Field untouched.
            this.legend = field;
            this.itemColor = Color.Red;
        }

        public Color ItemColor
        {
            get { return this.itemColor; }
            set { this.itemColor = value; }
        }

        /// <summary>
        /// Field has no setter, so it stays fixed after construction.
        /// </summary>
        public string Field
        {
            get { return this.field; }
        }

        public string Legend
        {
            get { return this.legend; }
            set { this.legend = value; }
        }
    }
}
