/*
 * Renders three chart kinds into a new Bitmap with GDI+: stacked 3D bars scaled to the largest row
 * sum, stacked 3D bars where every row fills the full height split by share of its total, and a
 * pie of the first series. Each method checks the data table and series list, then lays out the
 * plot area. It draws filled shapes and lays light and shadow images over them, records every
 * segment or slice in xmlChart, and collects clickable hot spots. The bar methods shrink the
 * graphHeight and graphWidth fields to the plot area before drawing, and the axis and label
 * helpers then work with those reduced sizes. Hot spots go to the web session under rez when an
 * HTTP context exists, and the caller owns the returned Bitmap.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Drawing.Design;

namespace ChartControl
{
    public partial class Chart
    {
        /// <summary>
        /// Stacks each row's series values into one 3D bar whose height is the row sum scaled
        /// against the axis range. Throws when data is null, no series is set, the table has no
        /// rows, or any series cell is DBNull.
        /// </summary>
        private Bitmap drawStackedBars3D()
        {
            // Starting at opposite extremes lets the first row sum set both bounds.
            Decimal maxYAxisValue = Decimal.MinValue;
            Decimal minYAxisValue = Decimal.MaxValue;
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int nrRows = data.Rows.Count;
            if (nrRows == 0)
            {
                throw new Exception("No Data Found!");
            }
            int nrDataSeries = x.Count;



            // The range comes from row sums, not single values: rows summing to 30 and 70 give min
            // 30 and max 70 before zero is pulled in below.
            foreach (DataRow row in data.Rows)
            {
                decimal current = 0;
                for (int i = 0; i < nrDataSeries; i++)
                {
                    if (row[x[i]] == System.DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }
                    current += Convert.ToDecimal(row[x[i]]);
                }
                if (current < minYAxisValue)
                    minYAxisValue = current;

                if (current > maxYAxisValue)
                    maxYAxisValue = current;
            }


            // The axis always includes zero. When every row sum is positive, the range runs from 0
            // to the largest sum, and when every one is negative, from the smallest to 0.
            if (minYAxisValue > 0)
                minYAxisValue = 0;
            if (maxYAxisValue < 0)
                maxYAxisValue = 0;
            Bitmap imag = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(imag);
            g.SmoothingMode = smoothingMode;

                // The first layout pass uses the full bitmap width only to estimate bar width and
                // 3D depth, which size the left axis space; the pass below repeats it on the
                // reduced width. There is one slot per row plus one spare, so 600 px and 5 rows
                // give 100 px per slot.
                Double barPlace = graphWidth / (nrRows + 1f);
                int barWidth = Convert.ToInt32(barPlace * PercentWidth), offset3D = Convert.ToInt32(barWidth * Percent3D), initialYoffset = ComputeYAxisSpace(g, maxYAxisValue) + offset3D;
                int bottomMargin = offset3D + 10;
                offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(barPlace));
                // graphHeight and graphWidth are fields, so these subtractions change them for the
                // rest of this call and for the helpers that read them.
                graphHeight -= offsetYBottom + bottomMargin;
                 graphWidth -= initialYoffset;
                barPlace = graphWidth / (nrRows + 1f);
                barWidth = Convert.ToInt32(barPlace * PercentWidth);
                ShadowOffset.X = Convert.ToInt32(0.5 * barWidth);
                offset3D = Convert.ToInt32(barWidth * Percent3D);
                // Taking the depth out of the bar width keeps the front face plus its slanted side
                // within the width that PercentWidth allows.
                barWidth -= offset3D;

                // Example: barPlace 100 and barWidth 60 give leftOffset 20.
                int leftOffset = Convert.ToInt32(barPlace - barWidth) / 2;

                drawYAxis(g, minYAxisValue, maxYAxisValue, bottomMargin, offsetYBottom, initialYoffset, offset3D);

                drawXAxis(g, initialYoffset, (float)barPlace, offset3D, graphHeight, bottomMargin, leftOffset, false);
                // The axes are drawn with the unshifted margin; the stacks stand on the zero line.
                bottomMargin -= negativeOffset;

                // Three brushes per series, with alpha falling from front to side to top, give the
                // shaded 3D look; series colours repeat through col when there are more series
                // than colours.
                Brush[] front = new Brush[nrDataSeries];
                Brush[] left = new Brush[nrDataSeries];
                Brush[] top = new Brush[nrDataSeries];



                // Let's draw from bottom to top


                for (int i = 0; i < nrDataSeries; i++)
                {
                    Color c = col[i % col.Count];
                    front[i] = new SolidBrush(Color.FromArgb(alpha, c));
                    left[i] = new SolidBrush(Color.FromArgb(alpha * 3 / 4, c));
                    top[i] = new SolidBrush(Color.FromArgb(alpha / 2, c));
                }

                // Prepare Light Effect;

                float[][] matrixItems = { new float[] { 1, 0, 0, 0, 0 },
				      new float[] { 0, 1, 0, 0, 0 },
				      new float[] { 0, 0, 1, 0, 0 },
				      new float[] { 0, 0, 0, (float) effectopacity, 0 },
				      new float[] { 0, 0, 0, 0, 1 }
	                          };



                // The matrix leaves colour unchanged and multiplies only alpha by effectopacity,
                // so the light image lies over each face semi-transparently.
                ColorMatrix matrix = new ColorMatrix(matrixItems);
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                HotSpotCollection hotSpots = new HotSpotCollection();

                System.Drawing.Image bImage = LoadImage(string.Format("light{0}.png", effect));
                System.Drawing.Image bsImage = LoadImage("barShadow.png");
                List<Label> Labels = new List<Label>();
                for (int row = 0; row < nrRows; row++)
                {
                    // This first pass over the row only measures: yOffset ends as the stack's
                    // total height and currentHeight as the y of its top, which the shadow needs
                    // before any segment is drawn over it.
                    int yOffset = 0;
                    int currentHeight = 0;
                    for (int i = 0; i < nrDataSeries; i++)
                    {
                        int curHeight = 0;
                        try
                        {
                            // Height is value over the axis span times plot height: value 25 on a
                            // 0 to 100 span with 200 px gives 50. Any failure, such as dividing by
                            // a zero span when every row sums to 0, leaves the height at 0.
                            curHeight = Convert.ToInt32(Convert.ToDecimal(data.Rows[row][x[i]]) / (maxYAxisValue - minYAxisValue) * graphHeight);
                        }
                        catch
                        {
                        }


                        // Screen y grows downward, so a segment's top is its base minus its
                        // height, and its base is the plot bottom (graphHeight + bottomMargin)
                        // less what is already stacked.
                        currentHeight = graphHeight - curHeight - yOffset + bottomMargin;
                        yOffset += curHeight;
                    }

                    // Bars sit at slot centres shifted by the axis width: with barPlace 100, row 2
                    // starts at 250 + initialYoffset.
                    int xCoord = Convert.ToInt32((row + 0.5) * barPlace) + initialYoffset;

                    if (ShadowIsDrawn)
                    {
                        // When the stack is shorter than the shadow image, only a matching-height
                        // top part of the image is copied, so the shadow is cropped rather than
                        // squeezed; taller stacks stretch the whole image.
                        if (yOffset < bsImage.Height)
                        {
                            g.DrawImage(bsImage, new Rectangle(xCoord + ShadowOffset.X, currentHeight + ShadowOffset.Y, Convert.ToInt32(barPlace), yOffset - ShadowOffset.Y - offset3D)
                                , new Rectangle(0, 0, bsImage.Width, yOffset - ShadowOffset.Y - offset3D), GraphicsUnit.Pixel);
                        }
                        else
                        {
                            g.DrawImage(bsImage, new Rectangle(xCoord + ShadowOffset.X, currentHeight + ShadowOffset.Y, Convert.ToInt32(barPlace), yOffset - ShadowOffset.Y - offset3D));
                        }
                    }





                    // The second pass draws segments bottom to top with the same heights; each
                    // higher segment covers the top face of the one beneath, so only the uppermost
                    // top face stays visible.
                    Decimal currentValue = 0;
                    yOffset = 0;
                    currentHeight = 0;
                    for (int i = 0; i < nrDataSeries; i++)
                    {
                        int curHeight = 0;
                        try
                        {
                            curHeight = Convert.ToInt32(Convert.ToDecimal(data.Rows[row][x[i]]) / (maxYAxisValue - minYAxisValue) * graphHeight);
                        }
                        catch
                        {
                        }

                        // Example: graphHeight 200, bottomMargin 14 and a first segment of 50 give
                        // y 164 to 214; a second segment of 30 then spans 134 to 164.
                        currentHeight = graphHeight - curHeight - yOffset + bottomMargin;
                        g.FillRectangle(front[i], xCoord, currentHeight, barWidth, curHeight);

                        g.DrawImage(bImage, new Rectangle(xCoord, currentHeight, barWidth, curHeight), 0, 0, bImage.Width, bImage.Height, GraphicsUnit.Pixel, attributes);


                        // The side face is a parallelogram from the front face's right edge,
                        // shifted right and up by offset3D.
                        Point[] sideFace ={
                        new Point (xCoord+barWidth,currentHeight),
                        new Point (xCoord+barWidth,currentHeight+curHeight),
                        new Point (xCoord+barWidth+offset3D,currentHeight+curHeight-offset3D),
                        new Point (xCoord+barWidth+offset3D,currentHeight-offset3D)
                                        };

                        // DrawImage with three points maps the image's upper-left, upper-right and
                        // lower-left corners, so the light runs along the side's top edge and down
                        // its front edge.
                        Point[] sideLight = {new Point (sideFace[0].X,sideFace[0].Y),new Point (sideFace[3].X,sideFace[3].Y)
                                                     ,new Point (sideFace[1].X,sideFace[1].Y)};


                        g.FillPolygon(left[i], sideFace);
                        // A segment of no height has a flat side face, onto which the light cannot
                        // be mapped (libgdiplus aborts the process).
                        if (curHeight != 0)
                            g.DrawImage(bImage, sideLight, new Rectangle(0, 0, bImage.Width, bImage.Height), GraphicsUnit.Pixel, attributes);


                        Point[] topFace ={
                        new Point (xCoord+barWidth,currentHeight),
                        new Point (xCoord+barWidth+offset3D,currentHeight-offset3D),
                       	new Point(xCoord+offset3D,currentHeight-offset3D),
                        new Point (xCoord,currentHeight)
                       	};
                        // The same three-point mapping puts the image's top edge along the front
                        // edge of the top face.
                        Point[] topLight = {new Point (topFace[0].X,topFace[0].Y),new Point (topFace[3].X,topFace[3].Y)
                                                     ,new Point (topFace[1].X,topFace[1].Y)};


                        g.FillPolygon(top[i], topFace);
                        g.DrawImage(bImage, topLight, new Rectangle(0, 0, bImage.Width, bImage.Height), GraphicsUnit.Pixel, attributes);


                        yOffset += curHeight;

                        // add the new bar to the code-behind control
                        xmlChart.addBar(curHeight, barWidth, xCoord, currentHeight, new ColorItem(((SolidBrush)front[i]).Color).ToString(), ((SolidBrush)front[i]).Color.A, offset3D, 0, getNavigateUrl(getID(row) + "|" + x[i].str + "|" + row), getToolTip(row));

                        // Labels show running totals: series values 10 and 15 label the first
                        // segment 10 and the second 25, each centred on its front face just below
                        // its top edge.
                        if (ValueLabelsFormatString != string.Empty)
                        {
                            currentValue += Convert.ToDecimal(data.Rows[row][x[i]]);
                            string sValue = string.Format(ValueLabelsFormatString, currentValue);
                            SizeF labelsSize = g.MeasureString(sValue, ValueLabelsFont);

                            Labels.Add(new Label(sValue, xCoord + (barWidth - labelsSize.Width) / 2.0f, currentHeight + 1, labelsSize));

                        }
                        Label.DrawList(Labels, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, initialYoffset, bottomMargin);

                        // One hot spot per segment; PostBackValue uses the same row id, series and
                        // row index key as the navigate URL given to xmlChart.
                        RectangleHotSpot hotSpot = new RectangleHotSpot();
                        if (XAxisLabels != string.Empty && XAxisLabels != null)
                        {
                            hotSpot.AlternateText = data.Rows[row][XAxisLabels].ToString();

                        }

                        hotSpot.PostBackValue = getID(row) + "|" + x[i].str + "|" + row;

                        hotSpot.Left = xCoord;
                        // The hot spot spans the front face plus the depth horizontally but only
                        // the front face vertically, and is shifted down by graphstartsY.
                        hotSpot.Right = xCoord + barWidth + offset3D;
                        hotSpot.Top = currentHeight + graphstartsY;
                        hotSpot.Bottom = currentHeight + curHeight + graphstartsY;
                        hotSpots.Add(hotSpot);

                    }
                }

                if (HttpContext.Current != null)
                {
                    HttpContext.Current.Session[rez] = hotSpots;
                }
                else
                {
                    // Outside a web request, the collection replaces colectieHotspoturi only when
                    // that field already holds one.
                    if (colectieHotspoturi != null)
                        colectieHotspoturi = hotSpots;
                }

                // The Graphics, attributes, images and brushes are released here; the bitmap is
                // returned undisposed for the caller.
                g.Dispose();
                attributes.Dispose();
                bImage.Dispose();
                bsImage.Dispose();
                for (int i = 0; i < nrDataSeries; i++)
                {
                    front[i].Dispose();
                    left[i].Dispose();
                    top[i].Dispose();
                }
                return imag;
            

        }

        /// <summary>
        /// Draws every row as a full-height stack split by each series' share of the row total, on
        /// a fixed 0 to 100 axis. Unlike drawStackedBars3D, DBNull cells are not checked up front,
        /// so such a cell fails in Convert.ToDecimal.
        /// </summary>
        private Bitmap drawStackedBars3DFull()
        {


            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int nrRows = data.Rows.Count;
            if (nrRows == 0)
            {
                throw new Exception("No Data Found!");
            }
            int nrDataSeries = x.Count;
            Bitmap imag = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(imag);
            g.SmoothingMode = smoothingMode;

            // Same two-pass layout as drawStackedBars3D, with the left axis space sized for the
            // value 100.
            Double barPlace = graphWidth / (nrRows + 1f);
            int barWidth = Convert.ToInt32(barPlace * PercentWidth), offset3D = Convert.ToInt32(barWidth * Percent3D), initialYoffset = ComputeYAxisSpace(g, 100) + offset3D;
            int bottomMargin = offset3D + 10;
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(barPlace));
            graphHeight -= offsetYBottom + bottomMargin;
            graphWidth -= initialYoffset;
            barPlace = graphWidth / (nrRows + 1f);
            barWidth = Convert.ToInt32(barPlace * PercentWidth);
            ShadowOffset.X = Convert.ToInt32(0.5 * barWidth);
            offset3D = Convert.ToInt32(barWidth * Percent3D);
            barWidth -= offset3D;

            int leftOffset = Convert.ToInt32(barPlace - barWidth) / 2;


            // The axis range is fixed at 0 to 100 whatever the data holds.
            drawYAxis(g, 0, 100, bottomMargin, offsetYBottom, initialYoffset, offset3D);

            drawXAxis(g, initialYoffset, (float)barPlace, offset3D, graphHeight, bottomMargin, leftOffset, false);



            Brush[] front = new Brush[nrDataSeries];
            Brush[] left = new Brush[nrDataSeries];
            Brush[] top = new Brush[nrDataSeries];



            // Let's draw from bottom to top







            for (int i = 0; i < nrDataSeries; i++)
            {
                Color c = col[i % col.Count];
                front[i] = new SolidBrush(Color.FromArgb(alpha, c));
                left[i] = new SolidBrush(Color.FromArgb(alpha * 3 / 4, c));
                top[i] = new SolidBrush(Color.FromArgb(alpha / 2, c));
            }

            // Prepare Light Effect;

            float[][] matrixItems = { new float[] { 1, 0, 0, 0, 0 },
				      new float[] { 0, 1, 0, 0, 0 },
				      new float[] { 0, 0, 1, 0, 0 },
				      new float[] { 0, 0, 0, (float) effectopacity, 0 },
				      new float[] { 0, 0, 0, 0, 1 }
	                          };



            ColorMatrix matrix = new ColorMatrix(matrixItems);
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            HotSpotCollection hotSpots = new HotSpotCollection();


            System.Drawing.Image bImage = LoadImage(string.Format("light{0}.png", effect));
            System.Drawing.Image bsImage = LoadImage("barShadow.png");
            for (int row = 0; row < nrRows; row++)
            {
                // Row total is the divisor for every segment of this row. A row that adds up to
                // zero has nothing to share, so its segments get no height and show 0.
                Decimal total = 0;
                for (int i = 0; i < nrDataSeries; i++)
                {
                    total += Convert.ToDecimal(data.Rows[row][x[i]]);
                }





                int yOffset = 0;

                int xCoord = Convert.ToInt32((row + 0.5) * barPlace) + initialYoffset;
                // Every bar fills the plot, so the shadow always spans the full height from top y
                // offset3D + bottomMargin, and only graphHeight decides whether the shadow image
                // is cropped or stretched.
                int curHeight = graphHeight;
                int currentHeight = offset3D + bottomMargin;

                if (ShadowIsDrawn)
                {
                    if (graphHeight < bsImage.Height)
                    {
                        g.DrawImage(bsImage, new Rectangle(xCoord + ShadowOffset.X, currentHeight + ShadowOffset.Y, Convert.ToInt32(barPlace), curHeight - ShadowOffset.Y - offset3D)
                            , new Rectangle(0, 0, bsImage.Width, curHeight - ShadowOffset.Y - offset3D), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        g.DrawImage(bsImage, new Rectangle(xCoord + ShadowOffset.X, currentHeight + ShadowOffset.Y, Convert.ToInt32(barPlace), curHeight - ShadowOffset.Y - offset3D));
                    }
                }



                Decimal current = 0;
                for (int i = 0; i < nrDataSeries; i++)
                {
                    // the height of the segment
                    curHeight = total != 0 ? Convert.ToInt32(Convert.ToDecimal(data.Rows[row][x[i]]) / total * graphHeight) : 0;
                    // Heights are rounded one by one, so they can sum to slightly more or less
                    // than graphHeight: three equal values over 200 px each round to 67, totalling
                    // 201.
                    currentHeight = graphHeight - curHeight - yOffset + bottomMargin;

                    g.FillRectangle(front[i], xCoord, currentHeight, barWidth, curHeight);

                    g.DrawImage(bImage, new Rectangle(xCoord, currentHeight, barWidth, curHeight), 0, 0, bImage.Width, bImage.Height, GraphicsUnit.Pixel, attributes);


                    Point[] sideFace ={
                        new Point (xCoord+barWidth,currentHeight),
                        new Point (xCoord+barWidth,currentHeight+curHeight),
                        new Point (xCoord+barWidth+offset3D,currentHeight+curHeight-offset3D),
                        new Point (xCoord+barWidth+offset3D,currentHeight-offset3D)
                                        };

                    Point[] sideLight = {new Point (sideFace[0].X,sideFace[0].Y),new Point (sideFace[3].X,sideFace[3].Y)
                                                     ,new Point (sideFace[1].X,sideFace[1].Y)};


                    g.FillPolygon(left[i], sideFace);
                    // As in drawStackedBars3D, a flat side face gets no light.
                    if (curHeight != 0)
                        g.DrawImage(bImage, sideLight, new Rectangle(0, 0, bImage.Width, bImage.Height), GraphicsUnit.Pixel, attributes);


                    Point[] topFace ={
                        new Point (xCoord+barWidth,currentHeight),
                        new Point (xCoord+barWidth+offset3D,currentHeight-offset3D),
                       	new Point(xCoord+offset3D,currentHeight-offset3D),
                        new Point (xCoord,currentHeight)
                       	};
                    Point[] topLight = { new Point(topFace[0].X, topFace[0].Y), new Point(topFace[3].X, topFace[3].Y)
                                                     , new Point(topFace[1].X, topFace[1].Y)};


                    g.FillPolygon(top[i], topFace);
                    g.DrawImage(bImage, topLight, new Rectangle(0, 0, bImage.Width, bImage.Height), GraphicsUnit.Pixel, attributes);


                    yOffset += curHeight;

                    // add the new bar to the code-behind control
                    xmlChart.addBar(curHeight, barWidth, xCoord, currentHeight, new ColorItem(((SolidBrush)front[i]).Color).ToString(), ((SolidBrush)front[i]).Color.A, offset3D, 0, getNavigateUrl(getID(row) + "|" + x[i].str + "|" + row), getToolTip(row));


                    // afisez valoarea curenta
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        // The label shows the share, not the value: 25 out of 100 gives 0.25,
                        // which a percent format such as {0:P0} prints as 25%.
                        current = total != 0 ? Convert.ToDecimal(data.Rows[row][x[i]]) / total : 0;
                        string sValue = string.Format(ValueLabelsFormatString, current);

                        SizeF labelsSize = g.MeasureString(sValue, ValueLabelsFont);

                        // The label is drawn at once, and only when it fits the slot width and the
                        // segment height; it is centred across the front face plus the depth.
                        if (labelsSize.Width < barPlace && labelsSize.Height < curHeight)
                        {
                            g.DrawString(sValue, ValueLabelsFont, Brushes.Black, xCoord + (barWidth - labelsSize.Width + offset3D) / 2.0f, currentHeight + 1);
                        }

                    }

                    // Hot spots here follow the same key and bounds rules as in drawStackedBars3D.
                    RectangleHotSpot hotSpot = new RectangleHotSpot();
                    if (XAxisLabels != string.Empty && XAxisLabels != null)
                    {
                        hotSpot.AlternateText = data.Rows[row][XAxisLabels].ToString();

                    }

                    hotSpot.PostBackValue = getID(row) + "|" + x[i].str + "|" + row;

                    hotSpot.Left = xCoord;
                    hotSpot.Right = xCoord + barWidth + offset3D;
                    hotSpot.Top = currentHeight + graphstartsY;
                    hotSpot.Bottom = currentHeight + curHeight + graphstartsY;
                    hotSpots.Add(hotSpot);




                }
            }
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[rez] = hotSpots;
            }
            else
            {
                // Outside a web request, colectieHotspoturi is replaced only when it already holds
                // a collection.
                if (colectieHotspoturi != null)
                    colectieHotspoturi = hotSpots;
            }
            g.Dispose();
            attributes.Dispose();
            bImage.Dispose();
            bsImage.Dispose();
            for (int i = 0; i < nrDataSeries; i++)
            {
                front[i].Dispose();
                left[i].Dispose();
                top[i].Dispose();
            }
            return imag;


        }
        /// <summary>
        /// Draws a pie of the first series only, one slice per row in row order, with colours
        /// repeating through col. Throws on null data, no series, no rows, or a DBNull cell in the
        /// first series.
        /// </summary>
        private Bitmap drawPie()
        {
            Double total = 0;
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int nrItems = data.Rows.Count;
            if (nrItems == 0)
            {
                throw new Exception("No Data Found!");
            }

            foreach (DataRow row in data.Rows)
            {
                // check if the column is found
                if (row[x[0]] == System.DBNull.Value)
                {
                    throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                }
                // Only positive values count toward the total; with no positive value the total
                // stays 0.
                if (Convert.ToDouble(row[x[0]]) > 0)
                    total += Convert.ToDouble(row[x[0]]);
            }




            Bitmap imag = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(imag);
            g.SmoothingMode = smoothingMode;
            // The background is filled and recorded in xmlChart under Phase.Background before
            // switching to Phase.Ellements, so the slices added below are recorded as elements.
            g.FillRectangle(new SolidBrush(BackColor), 0, 0, graphWidth, graphHeight);
            xmlChart.CurrentPhase = Phase.Background;
            xmlChart.addBar(graphHeight, graphWidth, 0, 0, new ColorItem(BackColor).ToString(), 255, 0, 0, string.Empty, null);
            xmlChart.CurrentPhase = Phase.Ellements;
            Pen BorderPen = new Pen(Color.Black);

            // The pie is centred: 400 x 300 gives size 290, startX 55, startY 5.
            int size = Math.Min(graphWidth, graphHeight) - 10;
            int startX = (graphWidth - size) / 2;
            int startY = (graphHeight - size) / 2;
            float currentAngle = 0;

            System.Drawing.Image bImage = LoadImage(string.Format("pieLight{0}.png", effect));
            System.Drawing.Image bsImage = LoadImage("pieShadow.png");

            if (ShadowIsDrawn)
            {
                // The shadow is drawn 10 px larger than the pie, offset right by ShadowOffset.X
                // and up by ShadowOffset.Y.
                g.DrawImage(bsImage, new Rectangle(startX + ShadowOffset.X, startY - ShadowOffset.Y, size + 10, size + 10), new Rectangle(0, 0, bsImage.Width, bsImage.Height), GraphicsUnit.Pixel);
            }
            List<Label> Labels = new List<Label>();
            for (int i = 0; i < nrItems; i++)
            {


                // GDI+ sweeps clockwise from the positive x axis. Example: a value of 25 out of
                // 100 gives 90 degrees. A value of 0 or less, left out of the total, sweeps
                // nothing, so no slice runs backwards and a zero total divides nothing.
                double value = Convert.ToDouble(data.Rows[i][x[0]]);
                float currValueAngle = value > 0 ? (float)(value / total * 360) : 0;

                using (SolidBrush sliceBrush = new SolidBrush(col[i % col.Count]))
                    g.FillPie(sliceBrush, startX, startY, size, size, currentAngle, currValueAngle);
                // The border goes over the filled slice. xmlChart then receives the slice's end
                // and start angles as 90 minus the GDI+ angle, so a slice from 0 to 90 degrees
                // becomes 0 and 90, along with radius size/2, inner radius 0 and the pie centre.
                g.DrawPie(BorderPen, startX, startY, size, size, currentAngle, currValueAngle);

                // add the new bar to the code-behind control
                xmlChart.AddDonut(-(currentAngle + currValueAngle) + 90, -currentAngle + 90,
                    size / 2, 0, startX + size / 2, startY + size / 2,
                    col[i % col.Count], alpha, getNavigateUrl(getID(i) + "||" + i), 1, false, getToolTip(i));

                if (ValueLabelsFormatString != null)
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        // The label shows the slice's fraction of the circle, such as 0.25 for a
                        // 90 degree slice.
                        string sValue = string.Format(ValueLabelsFormatString, currValueAngle / 360);
                        SizeF labelsSize = g.MeasureString(sValue, ValueLabelsFont);
                        // The label centre lies a third of the diameter from the pie centre along
                        // the slice's mid-angle: size 290 gives 96 px through integer division,
                        // and a 45 degree mid-angle puts it about 68 px right and 68 px down.
                        int x1 = Convert.ToInt32(startX + size / 2 + (size / 3) * Math.Cos((currentAngle + currValueAngle / 2) * Math.PI / 180));
                        int y1 = Convert.ToInt32(startY + size / 2 + (size / 3) * Math.Sin((currentAngle + currValueAngle / 2) * Math.PI / 180));

                        Labels.Add(new Label(sValue, x1 - labelsSize.Width / 2.0f, y1 - labelsSize.Height / 2.0f + 1, labelsSize));

                    }
                // The running angle makes each slice start where the previous one ended.
                currentAngle += currValueAngle;
            }
            // Labels are drawn once after all slices so no slice covers them, with zero offsets
            // since the pie has no axes.
            Label.DrawList(Labels, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, 0, 0);
            // The light image goes over the whole pie last, on top of both the slices and the
            // labels.
            g.DrawImage(bImage, new Rectangle(startX, startY, size, size), new Rectangle(0, 0, bImage.Width, bImage.Height), GraphicsUnit.Pixel);
            g.Dispose();
            BorderPen.Dispose();
            return imag;
        }
    }
}
