/*
 * Renders two bar-chart layouts onto a new Bitmap: grouped bars, where each data row gets one slot
 * holding a bar per series, and stacked bars, where a row's series values are piled into one
 * column. Both methods follow the same steps: check the data and series, find a value range
 * stretched to include zero, shrink the graphWidth and graphHeight fields by the axis margins,
 * draw the axes, then paint each bar with an optional shadow image and a translucent light image.
 * Each drawn bar is also passed to xmlChart and recorded as a RectangleHotSpot whose postback
 * value is ID|series|row. The hotspots are saved to the session under rez, or to
 * colectieHotspoturi outside a web request, and every drawing resource except the returned bitmap
 * is disposed.
 */
using System;
using System.Data;
using ChartControl;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Image = System.Drawing.Image;
using System.Security.Cryptography;
using System.Web;

namespace ChartControl
{
    public partial class Chart
    {
        #region Multiple Bar Chart

        /// <summary>
        /// Draws one bar per series inside each row's slot, scaling values through
        /// ScaleBreaks.ValRec so a scale break can shorten tall bars, and then draws value labels
        /// as a separate pass.
        /// </summary>
        private Bitmap drawMultiBars()
        {
            //Compute Max & Min
            decimal max = Decimal.MinValue;
            // Starting at the opposite extremes lets the first cell value replace both bounds.
            decimal min = Decimal.MaxValue;

            // Missing data, an empty series list or a table with no rows each throw before
            // anything is allocated.
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }

            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }

            int nrRows;
            nrRows = data.Rows.Count;

            #region handling exceptions

            if (nrRows == 0)
            {
                throw new Exception("No Data Found!");
            }

            #endregion

            int i;
            int j;
            int nrBars;

            nrBars = x.Count;

            // Every cell of every series is scanned; a DBNull cell throws, and a value
            // Convert.ToDecimal cannot read also ends the method with an exception.
            foreach (DataRow row in data.Rows)
            {
                for (j = 0; j < nrBars; j++)
                {
                    #region handling exceptions

                    if (row[x[j]] == DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + x[j] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }

                    #endregion

                    if (Convert.ToDecimal(row[x[j]]) < min)
                    {
                        min = Convert.ToDecimal(row[x[j]]);
                    }
                    if (Convert.ToDecimal(row[x[j]]) > max)
                    {
                        max = Convert.ToDecimal(row[x[j]]);
                    }
                }
            }

            #region handling exceptions

            // Both ends are clamped, so the scale always includes zero.
            if (min > 0)
            {
                min = 0;
            }
            if (max < 0)
            {
                max = 0;
            }
            #endregion

            // The bitmap takes the full size before any margin is subtracted, so the axes and
            // labels fit inside it.
            Bitmap b = new Bitmap(graphWidth, graphHeight); //create a 'virtual' canvas

            Graphics g1 = Graphics.FromImage(b);    //get a paiting brush
            g1.SmoothingMode = smoothingMode;

            int offsetYLeft;
            offsetYLeft = ComputeYAxisSpace(g1, max);
            // The graphWidth field itself is reduced here, so from this point it holds only the
            // plot width to the right of the Y axis labels.
            graphWidth -= offsetYLeft;

            int offsetYTop;
            offsetYTop = 10;

            double currWidth;
            // The plot is split into nrRows + 1 equal slots, and bars begin half a slot in; for
            // example 500 pixels and 4 rows give 100-pixel slots, with row 0 starting at 50.
            currWidth = graphWidth / (nrRows + 1f);

            int barWidth;
            // The integer share of the slot is divided among the series with integer division; a
            // 100-pixel slot at 0.8 with 2 series gives 80 / 2 = 40 pixels per bar.
            barWidth = Convert.ToInt32(currWidth * PercentWidth) / nrBars;

            // The shadow is shifted right by half a bar width.
            ShadowOffset.X = Convert.ToInt32(0.5 * barWidth);

            int offsetXLeft;
            // Half of the slot space the bars leave unused; with 100 and 2 × 40 this is 10, which
            // drawXAxis gets as the label offset.
            offsetXLeft = Convert.ToInt32(currWidth - nrBars * barWidth) / 2;

            offsetYBottom = ComputeXAxisSpace(g1, Convert.ToInt32(currWidth));

            // graphHeight becomes the plot height after the X-axis label band and the 10-pixel top
            // margin.
            graphHeight -= offsetYBottom + offsetYTop;

            drawYAxis(g1, min, max, offsetYTop, offsetYBottom, offsetYLeft, 0);
            drawXAxis(g1, offsetYLeft, (float)currWidth, 0, graphHeight, offsetYTop, offsetXLeft, false);

            // Bars are measured from graphHeight + offsetYTop, so this shift moves their shared
            // base line up by negativeOffset, leaving room below it for negative bars.
            offsetYTop -= negativeOffset; 

            Brush[] brush = new Brush[nrBars];
            for (i = 0; i < nrBars; i++)
            {
                // Colors repeat when there are more series than colors; with 3 colors, series 3
                // and 4 reuse colors 0 and 1.
                brush[i] = new SolidBrush(col[i % col.Count]);
            }//End For (i)


            #region Draw Graph

            // The matrix keeps the RGB channels and multiplies only alpha by effectopacity, so 0.4
            // draws the light image at 40% of its own opacity.
            float[][] matrixItems ={ new float[] {1, 0, 0, 0, 0},
               new float[] {0, 1, 0, 0, 0},
               new float[] {0, 0, 1, 0, 0},
               new float[] {0, 0, 0, (float)effectopacity, 0},
               new float[] {0, 0, 0, 0, 1}};

            ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
            ImageAttributes imageAttributes = new ImageAttributes();

            imageAttributes.SetColorMatrix(
               colorMatrix,
               ColorMatrixFlag.Default,
               ColorAdjustType.Bitmap);

            HotSpotCollection hsc = new HotSpotCollection();
            // The effect image name depends on effect; both images are loaded on each call and
            // disposed at the end.
            Image imgLight = LoadImage(String.Format("light{0}.png", effect));
            Image imgShadow = LoadImage("barShadow.png");
            for (i = 0; i < nrRows; i++)
            {
                for (j = 0; j < nrBars; j++)
                {
                    int height = 0;
                    try
                    {
                        // The value from ValRec is divided by the range minus the break span and
                        // multiplied by the plot height minus the break height. Any failure, such
                        // as division by zero when max and min are both zero, is swallowed and
                        // leaves height at 0.
                        height = Convert.ToInt32(ScaleBreaks.ValRec(data.Rows[i][x[j]], ScaleBreakMin, ScaleBreakMax) / (max - min + ScaleBreakMin - ScaleBreakMax) * (graphHeight - ScaleBreakHeight));
                    }
                    catch { }

                    // A bar whose height rounds to zero is skipped entirely: it gets no drawing,
                    // no xmlChart entry and no hotspot.
                    if (height != 0)
                    {
                        int posX = Convert.ToInt32((i + 0.5) * currWidth + j * barWidth) + offsetYLeft;
                        int y = graphHeight - height + offsetYTop;

                        // A bar whose top would sit above the break position is extended by
                        // ScaleBreakHeight so it reaches past the break band.
                        if (y < ScaleBreakPos)
                        {
                            height += ScaleBreakHeight;
                            y -= ScaleBreakHeight;
                        }

                        if (height > 0)
                        {
                            if (ShadowIsDrawn)
                            {
                                // A bar shorter than the shadow image takes only the top part of
                                // the image, without scaling. Taller bars stretch the whole image.
                                if (height < imgShadow.Height)
                                    g1.DrawImage(imgShadow, new Rectangle(posX + ShadowOffset.X, y + ShadowOffset.Y, barWidth, height - ShadowOffset.Y),
                                    new Rectangle(0, 0, imgShadow.Width, height - ShadowOffset.Y), GraphicsUnit.Pixel);
                                else g1.DrawImage(imgShadow, new Rectangle(posX + ShadowOffset.X, y + ShadowOffset.Y, barWidth, height - ShadowOffset.Y));
                            }
                            // The solid fill goes first, then the light image is stretched over
                            // the same rectangle using the alpha-scaling attributes.
                            g1.FillRectangle(brush[j], posX, y, barWidth, height);
                            g1.DrawImage(imgLight, new Rectangle(posX, y, barWidth, height), 0, 0, imgLight.Width, imgLight.Height, GraphicsUnit.Pixel, imageAttributes);

                            // xmlChart receives the same geometry, the color as a ColorItem string
                            // with its alpha, and a navigate URL built from the postback key.
                            xmlChart.addBar(height, barWidth, posX, y,
                                new ColorItem(((SolidBrush)brush[j]).Color).ToString(), ((SolidBrush)brush[j]).Color.A, 0, 0, getNavigateUrl(getID(i) + "|" + x[j].str + "|" + i), getToolTip(i));
                        }
                        else
                        {
                            // For a negative height the rectangle starts at y + height, which is
                            // the base line, and runs -height pixels downward.
                            if (ShadowIsDrawn)
                                if (-height < imgShadow.Height)
                                    g1.DrawImage(imgShadow, new Rectangle(posX + ShadowOffset.X, y + height + ShadowOffset.Y, barWidth, -height - ShadowOffset.Y),
                                        new Rectangle(0, 0, imgShadow.Width, -height - ShadowOffset.Y), GraphicsUnit.Pixel);
                                else g1.DrawImage(imgShadow, new Rectangle(posX + ShadowOffset.X, y + height + ShadowOffset.Y, barWidth, -height - ShadowOffset.Y));
                            g1.FillRectangle(brush[j], posX, y + height, barWidth, -height);
                            g1.DrawImage(imgLight, new Rectangle(posX, y + height, barWidth, -height), 0, 0, imgLight.Width, imgLight.Height, GraphicsUnit.Pixel, imageAttributes);
                            
                            xmlChart.addBar(-height, barWidth, posX, y+height,
                                new ColorItem(((SolidBrush)brush[j]).Color).ToString(), ((SolidBrush)brush[j]).Color.A, 0, 0, getNavigateUrl(getID(i) + "|" + x[j].str + "|" + i), getToolTip(i));
                        }

                        #region Hotspot
                        //Save the current rectangle
                        RectangleHotSpot hotSpot = new RectangleHotSpot();

                        // Alternate text is taken from the row only when XAxisLabels names a
                        // column.
                        if (XAxisLabels != string.Empty && XAxisLabels != null) hotSpot.AlternateText = data.Rows[i][XAxisLabels].ToString();

                        // The key is the row ID, the series name and the row index joined by '|';
                        // the navigate URL above uses the same key.
                        hotSpot.PostBackValue = getID(i) + "|" + x[j].str + "|" + i;
                        hotSpot.Left = posX;
                        hotSpot.Right = posX + barWidth;
                        // graphstartsY is added so the hotspot coordinates line up with the chart
                        // image rather than the plot area.
                        hotSpot.Top = y + graphstartsY;
                        hotSpot.Bottom = y + height + graphstartsY;
                        hsc.Add(hotSpot);
                        #endregion
                    }//End If	
                }//End For (j)
            }//End For (i)

            #region scaleBreak
            // The break is drawn after the bars so it paints over them, and only when
            // ScaleBreakMax is greater than ScaleBreakMin.
            if (ScaleBreakMax > ScaleBreakMin)
            {
                ScaleBreaks.drawScaleBreak(xmlChart, g1, BackColor2, ScaleBreakPos, ScaleBreakHeight, offsetYLeft - 1, graphWidth, 0);
            }
            #endregion


            #region labels

            // Value labels are produced only when a format string is set.
            if (ValueLabelsFormatString != string.Empty)
            {
                List<Label> labelsList = new List<Label>();
                for (i = 0; i < nrRows; i++)
                {
                    for (j = 0; j < nrBars; j++)
                    {
                        int value = 0;
                        try
                        {
                            // The same height calculation is repeated, but bars with zero height
                            // still get a label here.
                            value = Convert.ToInt32(ScaleBreaks.ValRec(data.Rows[i][x[j]], ScaleBreakMin, ScaleBreakMax) / (max - min + ScaleBreakMin - ScaleBreakMax) * (graphHeight - ScaleBreakHeight));
                        }
                        catch { }

                        int PosX = Convert.ToInt32((i + 0.5) * currWidth + j * barWidth) + offsetYLeft;
                        int PosY = graphHeight - value + offsetYTop;

                        if (PosY < ScaleBreakPos)
                        {
                            value += ScaleBreakHeight;
                            PosY -= ScaleBreakHeight;
                        }

                        // The text is formatted from the raw cell value, not the scaled height.
                        String text = String.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[j]]));
                        SizeF size = g1.MeasureString(text, ValueLabelsFont);
                        // Each label is centered on its bar; its top is its height above PosY,
                        // minus one pixel, so the text sits just above the bar top.
                        labelsList.Add(new Label(text, PosX + (barWidth - size.Width) / 2, PosY - size.Height + 1, size));
                    }
                }

                // The whole list goes to Label.DrawList in one call, along with the plot bounds.
                Label.DrawList(labelsList, g1, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetYLeft, offsetYTop);
            }
            #endregion


            // In a web request the hotspots are stored in session state under rez. Otherwise they
            // replace colectieHotspoturi only when that field is already set.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[rez] = hsc;
            }
            else
                if (colectieHotspoturi != null)
                    colectieHotspoturi = hsc;

            // The returned bitmap is the only object left undisposed; the caller owns it.
            g1.Dispose();
            imageAttributes.Dispose();
            imgLight.Dispose();
            imgShadow.Dispose();
            foreach (Brush barBrush in brush)
                barBrush.Dispose();
            return b; //return the canvas

            #endregion
        }
        #endregion

        #region StackedBarChart

        /// <summary>
        /// Draws one column per row with the series values stacked bottom to top, scaled directly
        /// against the range of the row totals, without scale-break mapping.
        /// </summary>
        private Bitmap drawStackedBars()
        {
            //Compute Max & Min
            decimal max = Decimal.MinValue;
            decimal min = Decimal.MaxValue;

            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }

            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }

            int nrRows;
            nrRows = data.Rows.Count;

            #region handling exceptions

            if (nrRows == 0)
            {
                throw new Exception("No Data Found!");
            }

            #endregion

            int i;
            int j;
            int nrBars;

            nrBars = x.Count;

            // The range comes from each row's total rather than from single cells; values 30 and
            // -10 count as 20.
            foreach (DataRow row in data.Rows)
            {
                decimal sum = 0;

                for (j = 0; j < nrBars; j++)
                {
                    #region handling exceptions

                    if (row[x[j]] == DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + x[j] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }

                    #endregion
                    sum += Convert.ToDecimal(row[x[j]]);
                }

                if (sum < min)
                {
                    min = sum;
                }

                if (sum > max)
                {
                    max = sum;
                }
            }

            #region handling exceptions

            // Clamping puts zero inside the range, the same as for the grouped bars.
            if (min > 0)
            {
                min = 0;
            }
            if (max < 0)
            {
                max = 0;
            }
            #endregion

            Bitmap b = new Bitmap(graphWidth, graphHeight); //create a 'virtual' canvas

            Graphics g1 = Graphics.FromImage(b);    //get a paiting brush
            g1.SmoothingMode = smoothingMode;

            int offsetYLeft;
            offsetYLeft = ComputeYAxisSpace(g1, max);
            graphWidth -= offsetYLeft;

            double presetWidth;
            // Same slot layout as the grouped chart: nrRows + 1 slots, with columns starting half
            // a slot in.
            presetWidth = graphWidth / (nrRows + 1f);

            offsetYBottom = ComputeXAxisSpace(g1, Convert.ToInt32(presetWidth));
            int offsetYTop;
            offsetYTop = 10;
            graphHeight -= offsetYBottom + offsetYTop;

            int barWidth;
            // A stack takes the whole PercentWidth share of its slot, since it holds only one
            // column.
            barWidth = Convert.ToInt32(presetWidth * PercentWidth);

            ShadowOffset.X = Convert.ToInt32(0.5 * barWidth);

            int offsetXLeft;
            // Half of the slot space left around the column; drawXAxis uses it to place the
            // labels.
            offsetXLeft = Convert.ToInt32(presetWidth - barWidth) / 2;


            drawYAxis(g1, min, max, offsetYTop, offsetYBottom, offsetYLeft, 0);
            drawXAxis(g1, offsetYLeft, (float)presetWidth, 0, graphHeight, offsetYTop, offsetXLeft, false);
            // As in the multi bar chart, the stacks stand on the zero line.
            offsetYTop -= negativeOffset;

            Brush[] brush = new Brush[nrBars];
            for (i = 0; i < nrBars; i++)
            {
                brush[i] = new SolidBrush(col[i % col.Count]);
            }//End For (i)

            #region Draw Graph
            float[][] matrixItems ={ new float[] {1, 0, 0, 0, 0},
               new float[] {0, 1, 0, 0, 0},
               new float[] {0, 0, 1, 0, 0},
               new float[] {0, 0, 0, (float) effectopacity, 0},
               new float[] {0, 0, 0, 0, 1}};

            ColorMatrix colorMatrix = new ColorMatrix(matrixItems);

            ImageAttributes imageAttributes = new ImageAttributes();

            imageAttributes.SetColorMatrix(
               colorMatrix,
               ColorMatrixFlag.Default,
               ColorAdjustType.Bitmap);

            HotSpotCollection hsc = new HotSpotCollection();
            Image imgLight = LoadImage(String.Format("light{0}.png", effect));
            Image imgShadow = LoadImage("barShadow.png");
            for (i = 0; i < nrRows; i++)
            {
                // currUnitPosY holds the stacked height so far, and currPosY holds the top of the
                // latest segment.
                decimal currUnitPosY = 0;
                int currPosY = 0;

                // A first pass only measures the stack, so the shadow can be sized to the full
                // column and drawn underneath before any segment is filled.
                for (j = 0; j < nrBars; j++)
                {
                    int height = 0;
                    try
                    {
                        // Each segment is its value divided by the range, times the plot height. A
                        // failure leaves 0, but unlike the grouped chart the segment is still
                        // processed and gets a hotspot.
                        height = Convert.ToInt32(Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min) * graphHeight);
                    }
                    catch { }
                    // With plot height 200, range 100 and offsetYTop 10, values 30 and 20 give
                    // heights 60 and 40, segment tops at 150 and 110, and a total of 100.
                    currPosY = graphHeight - height - (int)currUnitPosY + offsetYTop;
                    currUnitPosY += height;
                }

                int currPosX = Convert.ToInt32((i + 0.5) * presetWidth) + offsetYLeft;

                // The shadow is cropped or stretched by the same rule as the grouped bars, using
                // the total stack height.
                if (ShadowIsDrawn)
                    if (currUnitPosY < imgShadow.Height)
                        g1.DrawImage(imgShadow, new Rectangle(currPosX + ShadowOffset.X, currPosY + ShadowOffset.Y, barWidth, (int)currUnitPosY - ShadowOffset.Y),
                        new Rectangle(0, 0, imgShadow.Width, (int)currUnitPosY - ShadowOffset.Y), GraphicsUnit.Pixel);
                    else
                        g1.DrawImage(imgShadow, new Rectangle(currPosX + ShadowOffset.X, currPosY + ShadowOffset.Y, barWidth, (int)currUnitPosY - ShadowOffset.Y));

                // The accumulator is reset so the drawing pass stacks from the base line again.
                currUnitPosY = 0;
                for (j = 0; j < nrBars; j++)
                {
                    int height = 0;
                    try
                    {
                        height = Convert.ToInt32(Convert.ToDecimal(data.Rows[i][x[j]]) / (max - min) * graphHeight);
                    }
                    catch { }
                    // Each segment sits directly on top of the ones before it.
                    currPosY = graphHeight - height - (int)currUnitPosY + offsetYTop;
                    g1.FillRectangle(brush[j], currPosX, currPosY, barWidth, height);

                    xmlChart.addBar(height, barWidth, currPosX, currPosY,
                        new ColorItem(((SolidBrush)brush[j]).Color).ToString(), ((SolidBrush)brush[j]).Color.A, 0, 0, getNavigateUrl(getID(i) + "|" + x[j].str + "|" + i), getToolTip(i));

                    if (ValueLabelsFormatString != string.Empty)
                    {
                        String text = String.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[j]]));
                        SizeF size = g1.MeasureString(text, ValueLabelsFont);
                        // A label is drawn only if it fits inside its segment's height and the
                        // slot width; it is placed one pixel below the segment top.
                        if (size.Height < height && size.Width < presetWidth)
                            g1.DrawString(text, ValueLabelsFont, Brushes.Black, currPosX + (barWidth - size.Width) / 2, currPosY + 1);
                    }

                    currUnitPosY += height;

                    #region hotspot

                    //Save the current rectangle
                    RectangleHotSpot hs = new RectangleHotSpot();

                    if (XAxisLabels != string.Empty && XAxisLabels != null) hs.AlternateText = data.Rows[i][XAxisLabels].ToString();

                    hs.PostBackValue = getID(i) + "|" + x[j].str + "|" + i;
                    hs.Left = currPosX;
                    hs.Right = currPosX + barWidth;
                    hs.Top = currPosY + graphstartsY;
                    hs.Bottom = currPosY + height + graphstartsY;
                    hsc.Add(hs);

                    #endregion
                }
                // After the loop currPosY is the top of the last segment, so the light image
                // covers the whole stack, including the labels already drawn on it.
                g1.DrawImage(imgLight, new Rectangle(currPosX, currPosY, barWidth, (int)currUnitPosY), 0, 0, imgLight.Width, imgLight.Height, GraphicsUnit.Pixel, imageAttributes);
            }
            #endregion
            // Hotspots are saved the same way as for the grouped chart.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[rez] = hsc;
            }
            else
                if (colectieHotspoturi != null)
                    colectieHotspoturi = hsc;

            g1.Dispose();
            imageAttributes.Dispose();
            imgLight.Dispose();
            imgShadow.Dispose();
            foreach (Brush barBrush in brush)
                barBrush.Dispose();
            return b; //return the canvas
        }
        #endregion

    }
}
