/*
 * Supports a value axis with a gap cut out of it. ValRec maps data onto the shortened scale, and
 * drawScaleBreak paints the break band and its 3D side while recording matching shapes in the
 * XmlChart. UsesScaleBreaks names the chart types that take part.
 */
using System;
using System.Drawing;

namespace ChartControl
{
    internal class ScaleBreaks
    {
        /// <summary>
        /// Values at or below ScaleBreakMin are kept, values at or above ScaleBreakMax shift down
        /// by the gap, and values in between collapse onto ScaleBreakMin. With min 100 and max
        /// 1000, 50 stays 50, 1500 becomes 600 and 500 becomes 100.
        /// </summary>
        public static decimal ValRec(Object DecimalValue, decimal ScaleBreakMin, decimal ScaleBreakMax)
        {
            decimal val1 = Convert.ToDecimal(DecimalValue);
            if (val1 <= ScaleBreakMin)
            {
                return val1;
            }
            else
            {
                if (val1 >= ScaleBreakMax)
                {
                    return val1 - ScaleBreakMax + ScaleBreakMin;
                }
                else
                {
                    return ScaleBreakMin;
                }
            }
        }
        public static void drawScaleBreak(XmlChart xmlchart, Graphics g, Color BackColor, int ScaleBreakPos, int ScaleBreakHeigh, int x, int width, int h3D)
        {
            xmlchart.CurrentPhase = Phase.ScaleBreak;

            width++;
            Pen myPen1 = Pens.Black;
            Brush backBrush = new SolidBrush(BackColor);

            //pos rectangle
            g.FillRectangle(backBrush, x + h3D, ScaleBreakPos - ScaleBreakHeigh, width - h3D, ScaleBreakHeigh);
            // Each Graphics call is paired with an XmlChart add call using the same coordinates.
            // The band fills the ScaleBreakHeigh pixels just above ScaleBreakPos, shifted right by
            // h3D.
            xmlchart.addBar(ScaleBreakHeigh, width - h3D, x + h3D, ScaleBreakPos - ScaleBreakHeigh, new ColorItem(BackColor).ToString(), 255, 0, 0, "", "");

            //pos line
            g.DrawLine(myPen1, x + h3D, ScaleBreakPos, x + width, ScaleBreakPos);
            xmlchart.addLine(x + h3D, ScaleBreakPos, x + width, ScaleBreakPos, 1, "0", 255);


            //first lines 
            g.DrawLine(myPen1, x + h3D, ScaleBreakPos - ScaleBreakHeigh, x + width, ScaleBreakPos - ScaleBreakHeigh);
            xmlchart.addLine(x + h3D, ScaleBreakPos - ScaleBreakHeigh, x + width, ScaleBreakPos - ScaleBreakHeigh, 1, "0", 255);
            //first back
            g.FillPolygon(backBrush, new Point[] {
				        new Point(x + h3D+1, ScaleBreakPos), 
				        new Point(x + h3D+1, ScaleBreakPos - ScaleBreakHeigh),
				        new Point(x-1 , ScaleBreakPos - ScaleBreakHeigh+h3D),
				        new Point(x-1, ScaleBreakPos+ h3D)});

            // The back face slants down-left by h3D from the band's left edge. The recorded
            // quadrilateral repeats its four corners in the same order.
            xmlchart.addQuadrilater(x + h3D + 1, ScaleBreakPos, x + h3D + 1, ScaleBreakPos - ScaleBreakHeigh, x - 1, ScaleBreakPos - ScaleBreakHeigh + h3D, x - 1, ScaleBreakPos + h3D, 0, new ColorItem(BackColor).ToString(), 255);
            //first sides
            g.DrawLine(myPen1, x + h3D + 1, ScaleBreakPos, x, ScaleBreakPos + h3D);
            xmlchart.addLine(x + h3D + 1, ScaleBreakPos, x, ScaleBreakPos + h3D, 1, "0", 255);
            g.DrawLine(myPen1, x + h3D + 1, ScaleBreakPos - ScaleBreakHeigh, x, ScaleBreakPos - ScaleBreakHeigh + h3D);
            xmlchart.addLine(x + h3D + 1, ScaleBreakPos - ScaleBreakHeigh, x, ScaleBreakPos - ScaleBreakHeigh + h3D, 1, "0", 255);
            // Only the brush created here is disposed, because Pens.Black is a shared system pen.
            backBrush.Dispose();
        }
        /// <summary>
        /// Returns true for the six chart types listed and false for any other value.
        /// </summary>
        public static bool UsesScaleBreaks(int ChartType)
        {
            if (ChartType == (int)ChartTypes.Bars ||
                ChartType == (int)ChartTypes.MultiBars ||
                ChartType == (int)ChartTypes.Bars3D ||
                ChartType == (int)ChartTypes.MultiBars3D ||
                ChartType == (int)ChartTypes.Cylinders ||
                ChartType == (int)ChartTypes.WideBars3D)
            {
                return true;
            }
            return false;
        }
    }
}
