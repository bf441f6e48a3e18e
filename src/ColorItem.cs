using System;
using System.ComponentModel;
using System.Drawing;

namespace ChartControl
{
    /// <summary>
    /// One colour of the chart's palette (Chart.col).
    /// </summary>
    [TypeConverter(typeof(ColorItemConverter))]
    public class ColorItem
    {
        public Color color;

        public ColorItem(Color color)
        {
            this.color = color;
        }
        /// <summary>
        /// Reads the "A,R,G,B" form that ColorItemConverter writes, e.g. "255,0,128,255".
        /// </summary>
        public ColorItem(string argb)
        {
            string[] parts = argb.Split(',');
            this.color = Color.FromArgb(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
        }
        public static implicit operator Color(ColorItem item)
        {
            return item.color;
        }
        /// <summary>
        /// The colour code of the XML output: "0x" and RRGGBB, e.g. "0xFF8000".
        /// </summary>
        public override string ToString()
        {
            return "0x" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }
    }
}
