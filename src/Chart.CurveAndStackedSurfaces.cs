/*
 * Renders three chart styles into bitmaps for the partial Chart class: smoothed multi-series
 * curves, stacked area bands, and stacked bands scaled so each row's total fills the plot height.
 * All three methods check data and x, size the margins with ComputeYAxisSpace and
 * ComputeXAxisSpace, and shrink the graphWidth and graphHeight fields to the plot area. They then
 * draw the axes, clip, plot one point per series for every row of data, and hand the bitmap to the
 * caller, who must dispose it. The curve method stores click hotspots. The two area methods copy
 * every filled polygon into xmlChart. Value labels appear only when ValueLabelsFormatString is
 * non-empty.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Caching;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data.SqlClient;

#endregion

namespace ChartControl
{
    public partial class Chart
    {
        /// <summary>
        /// Draws one cardinal curve per entry of x, with a square marker and a hotspot at every
        /// data point. It also reduces graphWidth, graphHeight and offsetYBottom as side effects,
        /// so a second call on the same instance starts from smaller sizes.
        /// </summary>
        private Bitmap drawMultiCurve()
        {
            // Starting from the int extremes means the first value read replaces both bounds.
            decimal max = int.MinValue, min = int.MaxValue;

            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int numOfPoints = data.Rows.Count; //number of line points
            int numOfColumns = x.Count; //number of graphs

            if (numOfPoints == 0)
            {
                throw new Exception("No Data Found!");
            }

            //compute min and max
            foreach (DataRow dr in data.Rows)
            {
                for (int k = 0; k < numOfColumns; k++)
                {
                    // Any null cell in a plotted column aborts the whole render, not just that
                    // point.
                    if (dr[x[k]] == System.DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + x[k] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }
                    // Min and max cover every series together, so all curves share one Y scale.
                    if (Convert.ToDecimal(dr[x[k]]) < min)
                        min = Convert.ToDecimal(dr[x[k]]);
                    if (Convert.ToDecimal(dr[x[k]]) > max)
                        max = Convert.ToDecimal(dr[x[k]]);
                }
            }

            if (min > 0) min = 0; //zero always on Y

            Bitmap bm = new Bitmap(graphWidth, graphHeight);
            
            Graphics g = Graphics.FromImage(bm);
            g.SmoothingMode = smoothingMode;
            
            // The left margin depends on the widest Y label, which is derived from max.
            int offsetYleft = ComputeYAxisSpace(g, max);
            graphWidth -= offsetYleft; //available space for graph

            // Dividing by numOfPoints + 1 leaves a spare slot of width, for example 600 px over 5
            // points gives 100 px per step.
            double stepping = graphWidth / (numOfPoints+1f); //minimal spcing between horizontal points
            // With a 100 px step, sp is 50, so point i sits at (i + 0.5) * 100 + 50: 100, 200 and
            // so on up to 500, plus offsetYleft.
            int sp = Convert.ToInt32(stepping / 2); //the spacing required for the first point to appear right

            int offsetYTop = 10;
            // offsetYBottom is a field and is consumed by drawYAxis below, so it must be set
            // before the axes are drawn.
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(stepping));
            graphHeight -= offsetYBottom + offsetYTop;

                                  
            // The axes are drawn before the clip is set, so the labels in the margins are not cut
            // off.
            drawYAxis(g, min, max, offsetYTop, offsetYBottom, offsetYleft, 0);
            drawXAxis(g, offsetYleft, (float)stepping, 0, graphHeight, offsetYTop, sp, true);

            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            Pen pSh = new Pen(shadowBrush, LineGraphsLineSize + 1);
            Pen p1 = new Pen(Color.Black, 1);

            GraphicsPath clippingPath = new GraphicsPath();
            // The clip covers the plot columns from the top edge down to the X axis, which keeps
            // curves and markers out of the Y label margin.
            clippingPath.AddRectangle(new Rectangle(offsetYleft, 0, graphWidth, graphHeight + offsetYTop));
            g.SetClip(clippingPath);

            // This runs after the axes and the clip are drawn, so only the plotted points are
            // moved by negativeOffset and the axes are not.
            offsetYTop -= negativeOffset;
            // Both arrays are reused for every series; each pass overwrites all numOfPoints
            // entries before drawing.
            Point[] p = new Point[numOfPoints];
            Point[] ps = new Point[numOfPoints];

            HotSpotCollection hs = new HotSpotCollection();            
            List<Label> l = new List<Label>();

            for (int k = 0; k < numOfColumns; k++)
            {
                Brush b = new SolidBrush(col[k % col.Count]);
                Pen pen = new Pen(b, LineGraphsLineSize);

                for (int i = 0; i < numOfPoints; i++)
                {
                    int y = 0;
                    try
                    {
                        // The value is scaled by the whole range, for example 50 with min 0 and
                        // max 100 on a 200 px plot gives 100 px. If max equals min, the decimal
                        // division throws and the empty catch leaves y at 0, putting the point on
                        // the offset baseline.
                        y = Convert.ToInt32(Convert.ToDecimal(data.Rows[i][x[k]]) / (max - min) * graphHeight);
                    }
                    catch { }

                    int xx = Convert.ToInt32((i + 0.5) * stepping + sp) + offsetYleft;
                    int yy = graphHeight - y + offsetYTop;
                    p[i] = new Point(xx, yy);
                    // The shadow copy is the same curve moved by ShadowOffset and drawn first, so
                    // the real curve paints over it.
                    ps[i] = new Point(xx + ShadowOffset.X, yy + ShadowOffset.Y);

                }
                if (ShadowIsDrawn)
                {
                    // A tension of 0.5 gives a moderate smoothing between points; the same tension
                    // is used for the real curve so the shadow lines up.
                    g.DrawCurve(pSh, ps, 0.5f);
                    foreach (Point pp in ps)
                        g.FillRectangle(shadowBrush, new Rectangle(pp.X - (LineGraphsDataPointSize + 1), pp.Y - (LineGraphsDataPointSize + 1), (LineGraphsDataPointSize + 1)*2 + 1, (LineGraphsDataPointSize + 1)*2 + 1));
                }
 
                g.DrawCurve(pen, p, 0.5f);
        
                // j follows the row index in step with the foreach, because the Point array holds
                // no row number.
                int j = 0;
                foreach (Point pp in p)
                {
                    // The marker is a (2n+1)-pixel square centred on the point, for example 7x7
                    // starting 3 px left and above when LineGraphsDataPointSize is 3.
                    g.FillRectangle(b, new Rectangle(pp.X - LineGraphsDataPointSize, pp.Y - LineGraphsDataPointSize, LineGraphsDataPointSize*2 + 1, LineGraphsDataPointSize*2 + 1));
                    // The black outline is skipped at size 0, which would otherwise leave a 1x1
                    // outline drawn over the filled pixel.
                    if (LineGraphsDataPointSize > 0)
                        g.DrawRectangle(p1, new Rectangle(pp.X - LineGraphsDataPointSize, pp.Y - LineGraphsDataPointSize, LineGraphsDataPointSize*2 + 1, LineGraphsDataPointSize*2 + 1));
                    
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        // The label shows the raw cell value, not the scaled pixel value, and sits
                        // 4 px above the marker.
                        string s = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[j][x[k]]));
                        SizeF size = g.MeasureString(s, ValueLabelsFont);
                        l.Add(new Label(s, pp.X - size.Width / 2f, pp.Y - size.Height - 5 + 1, size));
                    }
                    
                    RectangleHotSpot crh = new RectangleHotSpot();
                    // The comparison with string.Empty does not throw on null, so a null
                    // XAxisLabels falls through to the null test and no alternate text is set.
                    if (XAxisLabels != string.Empty && XAxisLabels!=null)
                        crh.AlternateText = data.Rows[j][XAxisLabels].ToString();
                    // The postback value joins getID(j), the series' str text and the row index
                    // with '|', for example "7|Sales|2".
                    crh.PostBackValue = getID(j) + "|" + x[k].str + "|" + j;
                    crh.Left = pp.X - 5;
                    crh.Right = pp.X + 5;
                    // The 10x10 hotspot box is moved down by graphstartsY, so its coordinates
                    // refer to a frame other than the bitmap.
                    crh.Top = pp.Y + graphstartsY - 5;
                    crh.Bottom = pp.Y + 5 + graphstartsY;
                    hs.Add(crh);

                    j++;
                }
                // Label.DrawList is given the label list gathered so far, along with the plot
                // width, plot height and left offset.
                Label.DrawList(l, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetYleft,10);
                b.Dispose();
                pen.Dispose();
            }
            // With a live HTTP context the hotspots go into session under the key rez. Otherwise
            // they replace colectieHotspoturi only if that field already holds a collection.
            if (HttpContext.Current != null)
                HttpContext.Current.Session[rez] = hs;
            else if (colectieHotspoturi != null)
             colectieHotspoturi = hs;
            // The Graphics and the drawing tools are released here, but the bitmap is returned
            // undisposed for the caller.
            g.Dispose();
            shadowBrush.Dispose();
            pSh.Dispose();
            p1.Dispose();
            clippingPath.Dispose();

            return bm;
        }

        /// <summary>
        /// Draws stacked area bands. Each series is drawn on top of the running total of the series
        /// before it, and every pair of adjacent rows is joined by a filled quadrilateral for each
        /// band.
        /// </summary>
        private Bitmap drawStackedSurface() 
        {
            decimal max = int.MinValue, min = int.MaxValue;

            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int numOfPoints = data.Rows.Count; //number of line points
            int numOfColumns = x.Count; //number of graphs

            if (numOfPoints == 0)
            {
                throw new Exception("No Data Found!");
            }

            //compute min and max
            foreach (DataRow dr in data.Rows)
            {
                // The scale range uses each row's stacked total, not the single values, so the top
                // band fits the plot.
                decimal sum = 0;
                for (int k = 0; k < numOfColumns; k++)
                {
                    if (dr[x[k]] == System.DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + x[k] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }
                    sum += Convert.ToDecimal(dr[x[k]]);
                }
                if (sum < min)
                    min = sum;
                if (sum > max)
                    max = sum;
            }

            if (min > 0) min = 0; //zero always on Y
            // If every row total is negative, max is raised to 0 so the range still includes zero.
            if (max < 0) max = 0;

            Bitmap bm = new Bitmap(graphWidth, graphHeight);

            Graphics g = Graphics.FromImage(bm);
            g.SmoothingMode = smoothingMode;

            int offsetYleft = ComputeYAxisSpace(g, max);
            graphWidth -= offsetYleft; //available space for graph

            double stepping = graphWidth / (numOfPoints + 1f); //minimal spcing between horizontal points
            int sp = Convert.ToInt32(stepping / 2); //the spacing required for the first point to appear right

            int offsetYTop = 10;
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(stepping));
            graphHeight -= offsetYBottom + offsetYTop;


            drawYAxis(g, min, max, offsetYTop, offsetYBottom, offsetYleft, 0);
            drawXAxis(g, offsetYleft, (float)stepping, 0, graphHeight, offsetYTop, sp, true);

            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));

            GraphicsPath clippingPath = new GraphicsPath();
            // This clip starts at offsetYTop and is exactly the plot rectangle, unlike the curve
            // clip, which begins at the bitmap's top edge.
            clippingPath.AddRectangle(new RectangleF(offsetYleft, offsetYTop, graphWidth, graphHeight));
            g.SetClip(clippingPath);

            offsetYTop -= negativeOffset;

            // xa and ya hold the current row's stacked top points and yy holds their totals. xaa,
            // yaa and suma hold the same values from the previous row.
            int[] xa = new int[numOfColumns];
            int[] ya = new int[numOfColumns];
            int[] xaa = new int[numOfColumns];
            // Int32.MinValue marks that no previous row exists yet, so the first row only records
            // points. The copy loop at the end of a row replaces it with a real coordinate.
            xaa[0] = Int32.MinValue;
            int[] yaa = new int[numOfColumns];
            decimal[] yy = new decimal[numOfColumns];
            decimal[] suma = new decimal[numOfColumns];

            List<Label> l = new List<Label>();

            for (int i = 0; i < numOfPoints; i++)
            {
                decimal sum2 = 0;
                for (int k = 0; k < numOfColumns; k++)
                {
                    // sum2 is the cumulative total up to series k; values 3 and 5 give tops at 3
                    // and 8, so the second band spans 3 to 8.
                    sum2 += Convert.ToDecimal(data.Rows[i][x[k]]);
                    int y = 0;
                    try{
                        // With min 0, max 8 and a 200 px plot, totals 3 and 8 map to 75 px and 200
                        // px. A zero range is caught and leaves y at 0.
                        y = Convert.ToInt32(sum2 / (max - min) * graphHeight);
                    }
                    catch { }

                    xa[k] = Convert.ToInt32((i + 0.5) * stepping + sp) + offsetYleft;
                    ya[k] = graphHeight - y + offsetYTop;
                    yy[k] = sum2;

                    if (xaa[0] != int.MinValue)
                    {
                        // alpha makes the bands translucent, so the shadow and any overlap show
                        // through.
                        Brush b = new SolidBrush(Color.FromArgb(alpha, col[k % col.Count]));
                        if (ShadowIsDrawn)
                        {
                            // Shadows use the same shapes as the fills, moved by ShadowOffset, and
                            // are painted first so each fill covers its own shadow.
                            if (k > 0)
                                g.FillPolygon(shadowBrush, new Point[] {new Point(xa[k]+ShadowOffset.X,ya[k]+ShadowOffset.Y), 
                                    new Point(xaa[k]+ShadowOffset.X,yaa[k]+ShadowOffset.Y), 
                                    new Point(xaa[k-1]+ShadowOffset.X,yaa[k-1]+ShadowOffset.Y), 
                                    new Point(xa[k-1]+ShadowOffset.X,ya[k-1]+ShadowOffset.Y) });
                            else
                            {
                                // p is the pixel row of the zero baseline after the negativeOffset
                                // shift. The lowest band is closed down to this row instead of to
                                // a lower band.
                                int p = graphHeight + offsetYTop;
                                g.FillPolygon(shadowBrush, new Point[] {new Point(xa[k]+ShadowOffset.X,ya[k]+ShadowOffset.Y), 
                                    new Point(xaa[k]+ShadowOffset.X,yaa[k]+ShadowOffset.Y), 
                                    new Point(xaa[k]+ShadowOffset.X,p+ShadowOffset.Y), 
                                    new Point(xa[k]+ShadowOffset.X,p+ShadowOffset.Y)});
                            }
                        }

                        if (k > 0)
                        {
                            // The vertices run current top k, previous top k, previous top k-1,
                            // current top k-1, which outlines the band between series k-1 and k
                            // across one step.
                            g.FillPolygon(b, new Point[] { new Point(xa[k], ya[k]), new Point(xaa[k], yaa[k]), new Point(xaa[k - 1], yaa[k - 1]), new Point(xa[k - 1], ya[k - 1]) });
                            // xmlChart receives the same four corners together with the colour
                            // text and alpha, so the XML output matches the bitmap.
                            xmlChart.addQuadrilater(xa[k], ya[k], xaa[k], yaa[k], xaa[k - 1], yaa[k - 1], xa[k - 1], ya[k - 1], 0, new ColorItem(((SolidBrush)b).Color).ToString(), alpha);
                        }
                        else
                        {
                            int p = graphHeight + offsetYTop;
                            g.FillPolygon(b, new Point[] { new Point(xa[k], ya[k]), new Point(xaa[k], yaa[k]), new Point(xaa[k], p), new Point(xa[k], p) });
                            xmlChart.addQuadrilater(xa[k], ya[k], xaa[k], yaa[k], xaa[k], p, xa[k], p, 0, new ColorItem(((SolidBrush)b).Color).ToString(), alpha);
                        }
                            if (ValueLabelsFormatString != string.Empty)
                            {
                                // suma[k] is the previous row's cumulative total, so this labels
                                // the left end of the segment and places the text just below that
                                // point.
                                string s = string.Format(ValueLabelsFormatString, suma[k]);
                                SizeF size = g.MeasureString(s, ValueLabelsFont);
                                l.Add(new Label(s, xaa[k] - size.Width / 2f, yaa[k] + 1, size));
                            }
                            // The final row's points are labelled here, since no later row
                            // labels them.
                            if (i == numOfPoints - 1 && ValueLabelsFormatString != string.Empty)
                            {
                                string s = string.Format(ValueLabelsFormatString, yy[k]);
                                SizeF size = g.MeasureString(s, ValueLabelsFont);
                                l.Add(new Label(s, xa[k] - size.Width / 2f, ya[k] + 1, size));
                            }
                        b.Dispose();
                    }
                }
                // Copying only after every series is done keeps xaa and yaa as the previous row
                // while the whole current row is being drawn.
                for (int k = 0; k < numOfColumns; k++)
                {
                    xaa[k] = xa[k];
                    yaa[k] = ya[k];
                    suma[k] = yy[k];
                }
            }
            // Labels are drawn after all polygons so later bands cannot paint over them.
            Label.DrawList(l, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetYleft, 10);
            // Clipping is cleared before the bitmap is returned.
            g.ResetClip();
            g.Dispose();
            shadowBrush.Dispose();
            clippingPath.Dispose();
            return bm;
        }

        /// <summary>
        /// Draws stacked bands in which each row's total is stretched to the full plot height, so
        /// each band's thickness is its share of the row.
        /// </summary>
        private Bitmap drawFullStackedSurface() //numarul de elemente trebuie sa fie mai mare de 0
        {
            // The range is fixed at 0 to 100 for the Y axis only; the point heights below are
            // computed from fractions of the row total, not from this range.
            decimal max = 100, min = 0;

            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int numOfPoints = data.Rows.Count; //number of line points
            int numOfColumns = x.Count; //number of graphs

            if (numOfPoints == 0)
            {
                throw new Exception("No Data Found!");
            }

            Bitmap bm = new Bitmap(graphWidth, graphHeight);

            Graphics g = Graphics.FromImage(bm);
            g.SmoothingMode = smoothingMode;

            int offsetYleft = ComputeYAxisSpace(g, max);
            graphWidth -= offsetYleft; //available space for graph

            double stepping = graphWidth / (numOfPoints + 1f); //minimal spcing between horizontal points
            int sp = Convert.ToInt32(stepping / 2); //the spacing required for the first point to appear right

            int offsetYTop = 10;
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(stepping));
            graphHeight -= offsetYBottom + offsetYTop;

            drawYAxis(g, min, max, offsetYTop, offsetYBottom, offsetYleft, 0);
            drawXAxis(g, offsetYleft, (float)stepping, 0, graphHeight, offsetYTop, sp, true);

            GraphicsPath clippingPath = new GraphicsPath();
            clippingPath.AddRectangle(new RectangleF(offsetYleft, offsetYTop, graphWidth, graphHeight));
            g.SetClip(clippingPath);

            offsetYTop -= negativeOffset;

            int[] xa = new int[numOfColumns];
            int[] ya = new int[numOfColumns];
            int[] xaa = new int[numOfColumns];
            xaa[0] = Int32.MinValue;
            int[] yaa = new int[numOfColumns];
            decimal[] suma = new decimal[numOfColumns];
            decimal[] yy = new decimal[numOfColumns];

            for (int i = 0; i < numOfPoints; i++)
            {
                // The row total is needed before any point can be placed, so the row is summed in
                // a separate first pass.
                decimal sum = 0;
                for (int k = 0; k < numOfColumns; k++)
                {
                    sum += Convert.ToDecimal(data.Rows[i][x[k]]);
                }

                decimal sum2 = 0;
                for (int k = 0; k < numOfColumns; k++)
                {
                    sum2 += Convert.ToDecimal(data.Rows[i][x[k]]);
                    int y = 0;
                    try
                    {
                        // Values 1 and 3 on a 200 px plot give a total of 4, so the tops land at
                        // 50 px and 200 px. A row total of zero throws inside the division and the
                        // catch leaves y at 0.
                        y = Convert.ToInt32(sum2 / sum * graphHeight);
                    }
                    catch { }

                    xa[k] = Convert.ToInt32((i + 0.5) * stepping + sp) + offsetYleft;
                    ya[k] = graphHeight - y + offsetYTop;
                    // Stored as a fraction, between 0 and 1 for non-negative data, not as a
                    // percentage, and this fraction is what the labels format. A row total of zero
                    // shows 0.
                    yy[k] = sum != 0 ? sum2 / sum : 0;

                    // The same sentinel as in the stacked surface keeps the first row from drawing
                    // polygons back to a row that does not exist.
                    if (xaa[0] != Int32.MinValue)
                    {
                        Brush b = new SolidBrush(Color.FromArgb(alpha, col[k % col.Count]));
                        if (k > 0) { 
                            // The vertex order matches the stacked surface, outlining the band
                            // between the top of series k-1 and the top of series k.
                            g.FillPolygon(b, new Point[] { new Point(xa[k], ya[k]), new Point(xaa[k], yaa[k]), new Point(xaa[k - 1], yaa[k - 1]),                                               new Point(xa[k - 1], ya[k - 1]) });
                            xmlChart.addQuadrilater(xa[k], ya[k], xaa[k], yaa[k], xaa[k - 1], yaa[k - 1], xa[k - 1], ya[k - 1], 0, new ColorItem(((SolidBrush)b).Color).ToString(), alpha);
                        }
                        else
                        {
                            // The bottom band is closed down to the baseline row p.
                            int p = graphHeight + offsetYTop;
                            g.FillPolygon(b, new Point[] { new Point(xa[k], ya[k]), new Point(xaa[k], yaa[k]), new Point(xaa[k], p), new Point(xa[k], p) });
                            xmlChart.addQuadrilater(xa[k], ya[k], xaa[k], yaa[k], xaa[k], p, xa[k], p, 0, new ColorItem(((SolidBrush)b).Color).ToString(), alpha);
                        }
                        b.Dispose();
                    }
                }
                
                // Labels are drawn straight onto the bitmap here instead of through
                // Label.DrawList, so overlapping labels are not sorted out.
                for (int k = 0; k < numOfColumns; k++)
                {
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        string s = string.Format(ValueLabelsFormatString, suma[k]);
                        SizeF size = g.MeasureString(s, ValueLabelsFont);
                        // This places the previous row's fraction just above its point, the
                        // opposite side from the stacked surface's labels.
                        g.DrawString(s, ValueLabelsFont, Brushes.Black, xaa[k] - size.Width / 2f, yaa[k] - size.Height + 1);
                    }
                    // The shift to previous-row values happens between the two label blocks, so on
                    // the last row the second block labels the current points.
                    xaa[k] = xa[k];
                    yaa[k] = ya[k];
                    suma[k] = yy[k];
                    if (i == numOfPoints - 1 && ValueLabelsFormatString != string.Empty)
                    {
                        string s = string.Format(ValueLabelsFormatString, suma[k]);
                        SizeF size = g.MeasureString(s, ValueLabelsFont);
                        g.DrawString(s, ValueLabelsFont, Brushes.Black, xaa[k] - size.Width / 2f, yaa[k] - size.Height + 1);
                    }
                }
            }
            // Clipping is cleared, and then the Graphics and the path are released, while the
            // bitmap goes to the caller.
            g.ResetClip();
            g.Dispose();
            clippingPath.Dispose();
            return bm;
        }
    }
}
