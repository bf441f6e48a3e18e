/*
 * Renders three kinds of multi-series chart into a new Bitmap: filled areas under each series,
 * lines with square point markers and clickable hot spots, and 3D ribbons stepped back per series.
 * Each method follows the same path: check data and x, scan every value for min and max, size the
 * plot, draw the axes with drawYAxis and drawXAxis, clip to the plot area, then draw series by
 * series. The sizing step shrinks the members graphWidth and graphHeight and sets offsetYBottom in
 * place, so each method reads them as the full image size on entry. Every shape is also recorded
 * through xmlChart, and value labels gather in one list handed to Label.DrawList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace ChartControl
{
    public partial class Chart
    {
        /// <summary>
        /// Draws one filled area per series as a chain of quadrilaterals from consecutive points
        /// down to the baseline, in colors taken from col in rotation at transparency alpha.
        /// </summary>
        private Bitmap drawMultiSurface()
        {
            // Both bounds start at the opposite extreme so the first value read sets them; the
            // checks below ensure at least one value exists.
            decimal max = Decimal.MinValue;
            decimal min = Decimal.MaxValue;

            // Any of three failures throws before drawing starts: no data table, no series in x,
            // or no rows.
            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int nrBars = data.Rows.Count;
            int nrx = x.Count;

            if (nrBars == 0)
                throw new Exception("No Data Found!");

            // Every cell of every series must hold a value; a DBNull stops the chart, and
            // Convert.ToDecimal throws on a cell it cannot convert.
            foreach (DataRow row in data.Rows)
                for (int i = 0; i < nrx; i++)
                {
                    if (row[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    if (Convert.ToDecimal(row[x[i]]) < min) min = Convert.ToDecimal(row[x[i]]);
                    if (Convert.ToDecimal(row[x[i]]) > max) max = Convert.ToDecimal(row[x[i]]);
                }
            // Clamping keeps zero on the scale: values 20 to 80 give min 0 and max 80, while a
            // lowest value of -15 keeps min at -15.
            if (min > 0) min = 0;

                // The bitmap takes the full graphWidth and graphHeight before they are cut down to
                // the plot area below; the returned bitmap belongs to the caller.
                Bitmap b = new Bitmap(graphWidth, graphHeight);
                Graphics g = Graphics.FromImage(b);
                g.SmoothingMode = smoothingMode;

                // ComputeYAxisSpace measures room for the y-axis labels from max, and the plot
                // starts that many pixels from the left edge.
                int offsetXLeft = ComputeYAxisSpace(g, max);
                // From here on graphWidth holds the plot width, not the image width.
                graphWidth -= offsetXLeft;

                // One extra slot is reserved. Together with halfBarWidth of half a slot,
                // point i lands at about (i + 1) * barWidth. Example: graphWidth 500 and 4 rows
                // give barWidth 100 and points at 100, 200, 300 and 400 past offsetXLeft.
                double barWidth = graphWidth / (nrBars + 1.0f);
                int halfBarWidth = Convert.ToInt32(barWidth / 2);
                int offsetYTop = 10;
                // offsetYBottom is a member set here, reserving room for the x-axis labels at the
                // current slot width.
                offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(barWidth));

                // graphHeight now holds only the plot height between the top margin and the x-axis
                // band.
                graphHeight -= offsetYBottom + offsetYTop;
                   
                drawYAxis(g, min, max, offsetYTop, offsetYBottom, offsetXLeft, 0);
                    
                drawXAxis(g, offsetXLeft, (float)barWidth,0,graphHeight,offsetYTop, halfBarWidth, true);
                    

//------------------------------------DRAW MULTISURFACE CHART----------------
               
                Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));

                // The baseline is taken before offsetYTop is lowered by negativeOffset, so area
                // bottoms stay on the plot's lower edge.
                int axis = offsetYTop + graphHeight;


                // Clipping to the plot rectangle keeps fills, shadows and labels out of the axis
                // label bands.
                GraphicsPath g4path = new GraphicsPath();
                g4path.AddRectangle(new RectangleF(offsetXLeft, 0, graphWidth, graphHeight + offsetYTop));
                g.SetClip(g4path);
                // The clip keeps the unadjusted top, while every point below is placed with
                // offsetYTop reduced by negativeOffset.
                offsetYTop -= negativeOffset;


                // The list is shared by all series and never cleared, so each Label.DrawList call
                // receives the labels of every series handled so far.
                List<Label> lbls = new List<Label>();

                for (int j = 0; j < nrx; j++)
                {
                    // Colors repeat once j passes col.Count; with three colors, series 3 reuses
                    // the first.
                    Brush brush = new SolidBrush(Color.FromArgb(alpha, col[j % col.Count]));
                    // int.MinValue marks that no earlier point exists, so the first row only sets
                    // the start and each later row closes one quadrilateral.
                    int lastPointx = int.MinValue;
                    int lastPointy = int.MinValue;

                    for (int i = 0; i < nrBars; i++)
                    {
                        int ysize = 0;
                        try
                        {
                            // Height scales the value by the whole range: max 80, min 0 and
                            // graphHeight 400 give a value of 20 a ysize of 100. When conversion
                            // or division fails, as when max equals min, ysize stays 0, the height
                            // of a zero value.
                            ysize = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min)) * graphHeight);
                        }
                        catch
                        {
                        }


                        // pointy counts from the top, so larger values give smaller y; ysize 100
                        // with graphHeight 400 gives pointy 300 plus the top offset.
                        int pointx = Convert.ToInt32((i + .5f) * (barWidth) + halfBarWidth) + offsetXLeft;
                        int pointy = (graphHeight - ysize) + offsetYTop;
                        if (lastPointx != int.MinValue)
                        {
                            // The shadow goes first so the series fill painted next covers the
                            // part that overlaps it; it is moved right by ShadowOffset.X and up by
                            // ShadowOffset.Y and still reaches down to the baseline.
                            if (ShadowIsDrawn == true)
                            {
                                int lastPointShadowy = lastPointy - ShadowOffset.Y;
                                int pointShadowy = pointy - ShadowOffset.Y;

                                g.FillPolygon(shadowBrush,
                                              new Point[]
                                                  {
                                                      new Point(lastPointx + ShadowOffset.X, lastPointShadowy),
                                                      new Point(pointx + ShadowOffset.X, pointShadowy),
                                                      new Point(pointx + ShadowOffset.X, axis),
                                                      new Point(lastPointx + ShadowOffset.X, axis)
                                                  }
                                    );
                            }
                            g.FillPolygon(brush,
                                              new Point[]
                                                  {
                                                      new Point(lastPointx, lastPointy),
                                                      new Point(pointx, pointy),
                                                      new Point(pointx, axis),
                                                      new Point(lastPointx, axis)
                                                  }
                                    );
                               // The same quadrilateral goes to xmlChart with the brush color and
                               // alpha, so the XML description follows the bitmap.
                               xmlChart.addQuadrilater(lastPointx, lastPointy, pointx, pointy, pointx,
                                            axis, lastPointx, axis,
                                            0, new ColorItem((brush as SolidBrush).Color).ToString(), alpha);

                        }
                        lastPointx = pointx;
                        lastPointy = pointy;


                    }
                    // Labels use a second pass so they are drawn after all fills of this series;
                    // an empty ValueLabelsFormatString turns them off.
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        for (int i = 0; i < nrBars; i++)
                        {
                            int ysize = 0;
                            try
                            {
                                ysize = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min)) * graphHeight);
                            }
                            catch {
                            }


                            int pointx = Convert.ToInt32((i + .5f) * (barWidth) + halfBarWidth) + offsetXLeft;
                            int pointy = (graphHeight - ysize) + offsetYTop;
                            string vtext = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[j]]));
                            SizeF vsize = g.MeasureString(vtext, ValueLabelsFont);
                            // Each label is centered on its point horizontally, with its bottom
                            // edge one pixel below the point.
                            lbls.Add(new Label(vtext, (pointx - vsize.Width / 2),
                                                   (pointy - vsize.Height + 1), vsize));
                        }
                        // DrawList runs once per series while labelling is on, each time with the
                        // grown list.
                        Label.DrawList(lbls, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, 10);
                    }
                    brush.Dispose();
                }
                // Resetting the clip lets later drawing on this Graphics reach the axis area again.
                g.ResetClip();
                // The Graphics and drawing helpers are released here; only the bitmap leaves the
                // method.
                g.Dispose();
                shadowBrush.Dispose();
                g4path.Dispose();
                
                 return b;
        }

        /// <summary>
        /// Draws one polyline per series with square markers at every point, and builds a hot spot
        /// around each point that posts back the row and series when clicked.
        /// </summary>
        private Bitmap drawMultiLine()
        {
            decimal max = Decimal.MinValue;
            decimal min = Decimal.MaxValue;

            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int nrBars = data.Rows.Count;
            int nrx = x.Count;

            if (nrBars == 0)
                throw new Exception("No Data Found!");

            foreach (DataRow row in data.Rows)
                for (int i = 0; i < nrx; i++)
                {
                    if (row[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    if (Convert.ToDecimal(row[x[i]]) < min) min = Convert.ToDecimal(row[x[i]]);
                    if (Convert.ToDecimal(row[x[i]]) > max) max = Convert.ToDecimal(row[x[i]]);
                }
            if (min > 0) min = 0;

            Bitmap b = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(b);
            g.SmoothingMode = smoothingMode;

            int offsetXLeft = ComputeYAxisSpace(g, max);
            graphWidth -= offsetXLeft;

            // Same slot layout as the surface chart: one spare slot, and points at about whole
            // multiples of barWidth.
            double barWidth = graphWidth / (nrBars + 1.0f);
            int halfBarWidth = Convert.ToInt32(barWidth / 2);

            int offsetYTop = 10;
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(barWidth));

            graphHeight -= offsetYBottom + offsetYTop;

            drawYAxis(g, min, max, offsetYTop, offsetYBottom, offsetXLeft, 0);
            drawXAxis(g, offsetXLeft, (float)barWidth, 0, graphHeight, offsetYTop, halfBarWidth, true);


            //------------------------------------DRAW MULTILINE CHART----------------
            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            // The shadow pen is one pixel wider than the series line; pendotb outlines the markers
            // in black.
            Pen pendot = new Pen(shadowBrush, LineGraphsLineSize + 1);
            Pen pendotb = new Pen(Color.Black, 1.0f);

//-----------CLIPPING ZONE, to hide glitch -----------
                GraphicsPath g4path = new GraphicsPath();
                g4path.AddRectangle(new Rectangle(offsetXLeft, 0, graphWidth, graphHeight+ offsetYTop));
                g.SetClip(g4path);
                // As in the surface chart, offsetYTop is lowered only after the clip rectangle has
                // been set.
                offsetYTop -= negativeOffset;
//---------------------------------------------------

                HotSpotCollection col = new HotSpotCollection();

               List<Label> lbls = new List<Label>();

                for (int j = 0; j < nrx; j++)
                {
                    // this.col is the color list, since the bare name col here means the local hot
                    // spot collection. This brush has no alpha, though alpha is still passed to
                    // xmlChart.
                    Brush brush = new SolidBrush(this.col[j % this.col.Count]);
                    Pen pen = new Pen(brush, LineGraphsLineSize);
                    // The int.MinValue sentinel means the first row draws no segment and each
                    // later row draws the segment from the previous point.
                    int lastPointx = int.MinValue;
                    int lastPointy = int.MinValue;

                    for (int i = 0; i < nrBars; i++)
                    {
                        int ysize = 0;
                        try
                        {
                            // Same scaling as the surface chart, with ysize left at 0 when the
                            // value cannot be scaled.
                            ysize = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min)) * graphHeight);
                        }
                        catch { 
                        }


                        int pointx = Convert.ToInt32((i + .5f) * (barWidth) + halfBarWidth) + offsetXLeft;
                        int pointy = (graphHeight - ysize) + offsetYTop;
                        // Each point gets a shadow square one pixel larger on every side than its
                        // marker, drawn before the segments so lines and markers paint over it.
                        if(ShadowIsDrawn == true)
                        {
                           g.FillRectangle(shadowBrush, pointx - (LineGraphsDataPointSize + 1) + ShadowOffset.X, pointy - (LineGraphsDataPointSize + 1) - ShadowOffset.Y, (LineGraphsDataPointSize+1)*2 + 1, (LineGraphsDataPointSize + 1) * 2 + 1);
                        }
                        // The segment from the previous point is drawn first, then that previous
                        // point's marker on top of the line end. With LineGraphsDataPointSize 3
                        // the marker is a 7 by 7 square centered on the point.
                        if (lastPointx != int.MinValue)
                        {
                            if (ShadowIsDrawn == true)
                            {
                                g.DrawLine(pendot, lastPointx + ShadowOffset.X, lastPointy -  ShadowOffset.Y, pointx + ShadowOffset.X, pointy -  ShadowOffset.Y);
                            }
                            g.DrawLine(pen, lastPointx, lastPointy, pointx, pointy);


                            g.FillRectangle(brush, lastPointx - LineGraphsDataPointSize, lastPointy - LineGraphsDataPointSize, LineGraphsDataPointSize * 2 + 1, LineGraphsDataPointSize * 2 + 1);
                            // A size of 0 still fills a single pixel but skips the black outline.
                            if (LineGraphsDataPointSize > 0)
                            {
                                g.DrawRectangle(pendotb, lastPointx - LineGraphsDataPointSize, lastPointy - LineGraphsDataPointSize, LineGraphsDataPointSize * 2 + 1, LineGraphsDataPointSize * 2 + 1);
                            }
                            // The XML gets the segment and the marker for row i - 1, whose
                            // navigate URL joins that row's id, the series str and the row index
                            // with '|'.
                            xmlChart.addLine(lastPointx, lastPointy, pointx, pointy, Convert.ToInt32(pen.Width), new ColorItem(pen.Color).ToString(), alpha);
                            xmlChart.addBar(
                                    LineGraphsDataPointSize * 2 + 1, LineGraphsDataPointSize * 2 + 1, lastPointx - LineGraphsDataPointSize, 
                                                            lastPointy - LineGraphsDataPointSize, new ColorItem(pen.Color).ToString(), alpha,0,1,getNavigateUrl(getID(i - 1) + "|" + x[j].str + "|" + (i - 1)),getToolTip(i - 1));
                        }
                        // The final point has no following segment, so its marker is drawn here;
                        // with a single row this is the only marker.
                        if (i == nrBars - 1)
                        {
                            g.FillRectangle(brush, pointx - LineGraphsDataPointSize, pointy - LineGraphsDataPointSize, LineGraphsDataPointSize * 2 + 1, LineGraphsDataPointSize * 2 + 1);
                            if (LineGraphsDataPointSize > 0)
                            {
                                g.DrawRectangle(pendotb, pointx - LineGraphsDataPointSize, pointy - LineGraphsDataPointSize, LineGraphsDataPointSize * 2 + 1, LineGraphsDataPointSize * 2 + 1);
                            }
                            xmlChart.addBar(
                                LineGraphsDataPointSize * 2 + 1, LineGraphsDataPointSize * 2 + 1, pointx - LineGraphsDataPointSize,
                                                        pointy - LineGraphsDataPointSize, new ColorItem(pen.Color).ToString(), alpha,0,1,getNavigateUrl(getID(i) + "|" + x[j].str + "|" + i),getToolTip(i));
                        }

                        // Every point, the first included, gets a 10 by 10 hot spot centered on it
                        // and shifted down by graphstartsY; its PostBackValue has the same
                        // id|series|index form as the navigate URLs.
                        RectangleHotSpot hspot = new RectangleHotSpot();
                        // Alternate text comes from the row's XAxisLabels column only when that
                        // column name is set.
                        if(XAxisLabels != string.Empty && XAxisLabels!=null)
                            hspot.AlternateText = data.Rows[i][XAxisLabels].ToString();
                        hspot.PostBackValue =getID(i) + "|" +x[j].str + "|" + i;
                        hspot.Left = pointx - 5;
                        hspot.Right = pointx + 5;
                        hspot.Top = (pointy) + graphstartsY - 5;
                        hspot.Bottom = (pointy) + graphstartsY + 5;
                        col.Add(hspot);

                        lastPointx = pointx;
                        lastPointy = pointy;


                    }
                   

                    if (ValueLabelsFormatString != string.Empty)
                    {
                        for (int i = 0; i < nrBars; i++)
                        {
                            int ysize = 0;
                            try
                            {
                                ysize = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min)) * graphHeight);
                            }
                            catch
                            {
                            }


                            int pointx = Convert.ToInt32((i + .5f) * (barWidth) + halfBarWidth) + offsetXLeft;
                            int pointy = (graphHeight - ysize) + offsetYTop;
                            string vtext = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[j]]));
                            SizeF vsize = g.MeasureString(vtext, ValueLabelsFont);
                            // Labels sit 5 pixels higher than in the surface chart, which keeps
                            // them above the marker.
                            lbls.Add(new Label(vtext, (pointx - vsize.Width / 2),
                                                   (pointy - vsize.Height - 5 + 1), vsize));
                        }
                       
                    }
                    // Unlike the other two charts, DrawList runs for every series even with
                    // labelling off, and then gets an empty list.
                    Label.DrawList(lbls, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, 10);
                    brush.Dispose();
                    pen.Dispose();
                }
                // During a web request the hot spots are stored in the session under the key rez;
                // otherwise they go to colectieHotspoturi only when that member already holds a
                // collection.
                if (HttpContext.Current != null)
                {
                    HttpContext.Current.Session[rez] = col;
                }

                else if(this.colectieHotspoturi!=null)
                     colectieHotspoturi = col;
                // All drawing objects are released; only the bitmap leaves the method.
                g.Dispose();
                shadowBrush.Dispose();
                pendot.Dispose();
                pendotb.Dispose();
                g4path.Dispose();

                return b;
        }

        /// <summary>
        /// Draws each series as a flat ribbon between two copies of its polyline one depth step
        /// apart, with earlier series pushed further up and to the right.
        /// </summary>
        private Bitmap drawMulti3DLine()
        {
            decimal max = Decimal.MinValue;
            decimal min = Decimal.MaxValue;

            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int nrBars = data.Rows.Count;
            int nrx = x.Count;

            if (nrBars == 0)
                throw new Exception("No Data Found!");

            foreach (DataRow row in data.Rows)
                for (int i = 0; i < nrx; i++)
                {
                    if (row[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    if (Convert.ToDecimal(row[x[i]]) < min) min = Convert.ToDecimal(row[x[i]]);
                    if (Convert.ToDecimal(row[x[i]]) > max) max = Convert.ToDecimal(row[x[i]]);
                }
            if (min > 0) min = 0;

            Bitmap b = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(b);
            g.SmoothingMode = smoothingMode;

            int offsetXLeft = ComputeYAxisSpace(g, max);
            graphWidth -= offsetXLeft;

            // Each series takes up one slot as well, leaving room for the depth shift: graphWidth
            // 600, 4 rows and 2 series give barWidth 100.
            double barWidth = graphWidth / (nrBars + nrx * 1.0f);
            int halfBarWidth = Convert.ToInt32(barWidth / 2);

            // Percent3D sets the depth step as a share of the slot; 0.2 with barWidth 100 gives
            // zOffset 20.
            int zOffset = Convert.ToInt32(barWidth * Percent3D);

            // The top margin grows by one depth step per series so the highest ribbon stays inside
            // the image; 2 series with zOffset 20 give 50.
            int offsetYTop = 10 + nrx * zOffset;
            
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(barWidth));

            graphHeight -= offsetYBottom + offsetYTop;

            // Both axes receive the total depth nrx * zOffset, so they are drawn with the same 3D
            // shift as the ribbons.
            drawYAxis(g, min, max, offsetYTop, offsetYBottom, offsetXLeft, nrx * zOffset);
            drawXAxis(g, offsetXLeft, (float)barWidth, nrx * zOffset, graphHeight, offsetYTop, halfBarWidth, true);




            //------------------------------------DRAW 3DLINE CHART----------------

            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            //-----------CLIPPING ZONE, to hide glitch -----------
            GraphicsPath g4path = new GraphicsPath();
            g4path.AddRectangle(new Rectangle(offsetXLeft, 0, graphWidth, graphHeight + offsetYTop));
            g.SetClip(g4path);
            offsetYTop -= negativeOffset;
            //---------------------------------------------------

            List<Label> lbls = new List<Label>();

            for (int j = 0; j < nrx; j++)
            {
                // Series 0 is drawn first and sits deepest, so each later series paints over the
                // ones behind it.
                Brush brush = new SolidBrush(Color.FromArgb(alpha, col[j % col.Count]));
                int lastPointx = int.MinValue;
                int lastPointy = int.MinValue;

                for (int i = 0; i < nrBars; i++)
                {
                    int ysize = 0;
                    try
                    {
                        ysize = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min)) * graphHeight);
                    }
                    catch
                    {
                    }


                    int pointx = Convert.ToInt32((i + .5f) * (barWidth) + halfBarWidth) + offsetXLeft;
                    int pointy = (graphHeight - ysize) + offsetYTop;

                    if (lastPointx != int.MinValue)
                    {
                        if (ShadowIsDrawn == true)
                        {
                            // The shadow ribbon uses the same depth steps, moved by ShadowOffset;
                            // here y grows by ShadowOffset.Y, where the flat charts subtract it.
                            g.FillPolygon(shadowBrush,
                                              new Point[]
                                                  {
                                                      new Point(lastPointx + ShadowOffset.X + (nrx - j - 1 ) * zOffset, lastPointy + ShadowOffset.Y - (nrx - j - 1) * zOffset),
                                                      new Point(pointx + ShadowOffset.X + (nrx - j - 1) * zOffset, pointy + ShadowOffset.Y - (nrx - j - 1) * zOffset),
                                                      new Point(pointx + ShadowOffset.X + (nrx - j ) * zOffset, pointy + ShadowOffset.Y - (nrx - j ) * zOffset),
                                                      new Point(lastPointx + ShadowOffset.X + (nrx - j ) * zOffset, lastPointy + ShadowOffset.Y - (nrx - j ) * zOffset)
                                                  }
                                    );
                        }
                        // The ribbon joins the polyline shifted by nrx - j - 1 steps to the one
                        // shifted by nrx - j steps, each step zOffset right and zOffset up. With 2
                        // series and zOffset 20, series 0 spans shifts 20 to 40 and series 1 spans
                        // 0 to 20.
                        g.FillPolygon(brush,
                                          new Point[]
                                                  {
                                                      new Point(lastPointx + (nrx - j -1) * zOffset, lastPointy - (nrx - j -1) * zOffset),
                                                      new Point(pointx + (nrx - j -1) * zOffset, pointy - (nrx - j -1) * zOffset),
                                                      new Point(pointx + (nrx - j ) * zOffset, pointy - (nrx - j ) * zOffset),
                                                      new Point(lastPointx + (nrx - j ) * zOffset, lastPointy - (nrx - j ) * zOffset)
                                                  }
                            );
                        // xmlChart receives the same four shifted corners in the same order, so
                        // the XML ribbon matches the drawn one.
                        xmlChart.addQuadrilater(lastPointx + (nrx - j - 1) * zOffset, lastPointy - (nrx - j - 1) * zOffset, 
                                                pointx + (nrx - j -1) * zOffset, pointy - (nrx - j - 1) * zOffset, 
                                                pointx + (nrx - j ) * zOffset, pointy - (nrx - j ) * zOffset,
                                                lastPointx + (nrx - j ) * zOffset, lastPointy - (nrx -j ) * zOffset,
                                                0, new ColorItem((brush as SolidBrush).Color).ToString(), alpha);
                    }
                    lastPointx = pointx;
                    lastPointy = pointy;


                }
                if (ValueLabelsFormatString != string.Empty)
                {
                    for (int i = 0; i < nrBars; i++)
                    {
                        int ysize = 0;
                        try
                        {
                            ysize = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min)) * graphHeight);
                        }
                        catch
                        {
                        }


                        int pointx = Convert.ToInt32((i + .5f) * (barWidth) + halfBarWidth) + offsetXLeft;
                        int pointy = (graphHeight - ysize) + offsetYTop;
                        string vtext = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[j]]));
                        SizeF vsize = g.MeasureString(vtext, ValueLabelsFont);
                        // Each label takes the near-edge shift of its series so it sits over the
                        // ribbon's front line.
                        lbls.Add(new Label(vtext, (pointx - vsize.Width / 2) + (nrx - j - 1) * zOffset,
                                              (pointy - vsize.Height) - (nrx - j - 1) * zOffset + 1 , vsize));
                    }
                    Label.DrawList(lbls, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, 10);
                }
                brush.Dispose();
            }
            // The Graphics and drawing helpers are released; only the bitmap leaves the method.
            g.Dispose();
            shadowBrush.Dispose();
            g4path.Dispose();
            return b;
        }
    }
}
