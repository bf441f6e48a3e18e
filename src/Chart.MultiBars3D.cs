/*
 * Renders a clustered 3D bar chart into a new bitmap from the table in data, with one cluster per
 * row and one bar per series listed in x. A first pass reads every series value to find the Y
 * range, widened to include zero. Bar sizes come from the plot width after the Y axis space and
 * the 3D depth are taken off. The axes are drawn before any bar. Each non-zero bar then gets a
 * shadow, front, side and top faces with a light image, an xmlChart entry, an optional value label
 * and a rectangle hotspot. The method overwrites the fields graphWidth, graphHeight, offsetYBottom
 * and ShadowOffset.X with the reduced plot values.
 */
namespace ChartControl
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.Data;
    using System.Drawing.Design;
    using System.IO.IsolatedStorage;
    using System.ComponentModel.Design;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml.Serialization;



    public partial class Chart
    {
        /// <summary>
        /// Throws Exception for a missing table, an empty series list, a table with no rows or a
        /// DBNull series value; otherwise returns the drawn bitmap, which the caller must dispose.
        /// </summary>
        private Bitmap drawMultiBars3D()
        {
            // The extreme start values let the first data value replace both bounds.
            decimal ymax = Decimal.MinValue,
                    ymin = Decimal.MaxValue;


            #region Check datasource
            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int nrRows = data.Rows.Count;
            if (nrRows == 0)
                throw new Exception("No Data Found!");

            int nrData = x.Count;

            foreach (DataRow dr in data.Rows)
                for (int i = 0; i < nrData; i++)
                {
                    // Only DBNull is rejected here; a value that is not numeric makes the
                    // Convert.ToDecimal calls below throw instead.
                    if (dr[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");


                    if (Convert.ToDecimal(dr[x[i]]) < ymin)
                        ymin = Convert.ToDecimal(dr[x[i]]);

                    if (Convert.ToDecimal(dr[x[i]]) > ymax)
                        ymax = Convert.ToDecimal(dr[x[i]]);
                }
            #endregion
            
            // Keeps zero inside the range so that the bars grow from a zero baseline, also in an
            // all-negative table.
            if (ymin > 0)
                ymin = 0;
            if (ymax < 0)
                ymax = 0;

            // The bitmap takes the full requested size, before graphWidth and graphHeight are
            // reduced to the plot area.
            Bitmap BitmapChart = new Bitmap(graphWidth, graphHeight);
            Graphics GraphicsChart = Graphics.FromImage(BitmapChart);
            GraphicsChart.SmoothingMode = smoothingMode;

            // Calcule the separtions between two bars
            double dist = graphWidth / (nrRows + 1f);
            // This first pass works on the full width only to estimate bDepth, so the Y axis space
            // below can include it; for example, a width of 600 with 5 rows gives dist 100, and
            // with PercentWidth 0.8 a bar width of 80.
            int bWidth = Convert.ToInt32(dist * PercentWidth),
                bDepth;

            // See how far the 3D effect goes back
            // knowing the space between two bars
            bDepth = Convert.ToInt32(bWidth * Percent3D);

            // Now calculate the width of the Y axis and graph startPosition
            // Then correct the graph's width
            int graphstartsX = ComputeYAxisSpace(GraphicsChart,ymax) + bDepth;
            // From here graphWidth is only the plot area to the right of the axis and depth
            // margin.
            graphWidth = graphWidth - (graphstartsX);

            // Calculate the Y axis lenging using the small bar width
            int startY = bDepth + 10;

            //Re-calculate the bars' width because the
            //graph was reduced
            dist = graphWidth / (nrRows + 1f);
            
            // This is the bars width
            bWidth = Convert.ToInt32(dist * PercentWidth);

            //Calcule the 3D Effect
            bDepth = Convert.ToInt32(bWidth * Percent3D);

            #region Defining the simle clusterd bar's width
            // The cluster gives up the depth of the 3D effect and is then split evenly between the
            // series with integer division; for example, 70 minus 14 is 56, which over 3 series
            // gives 18 pixels per bar and drops the remainder.
            bWidth -= bDepth;
            bWidth /= nrData;

            // The shadow is shifted right by half of one series bar.
            ShadowOffset.X = Convert.ToInt32(0.5 * bWidth);
            #endregion

            //Calculate the extra space between the bars
            int sepSizeNS =
                Convert.ToInt32(dist - nrData * bWidth) / 2;

            // Defining where the graph ends
            offsetYBottom = ComputeXAxisSpace(GraphicsChart, Convert.ToInt32(dist));//adjust the new height by giving the space at right
            // graphHeight becomes the vertical plot extent between the top margin startY and the X
            // axis space.
            graphHeight = graphHeight - (offsetYBottom + startY);
            // The axes are drawn before the bars, so the bars are painted over the axis lines.
            drawYAxis(GraphicsChart, ymin, ymax, startY, offsetYBottom, graphstartsX, bDepth);
            drawXAxis(GraphicsChart, graphstartsX, (float)dist, bDepth, graphHeight, startY, sepSizeNS, false);

            // negativeOffset is subtracted only after the axes are drawn, so it moves the bars,
            // value labels and hotspots but not the axes.
            startY -= negativeOffset;

            #region Create the brushes for the bars' faces
            // There is one brush set per series, shared by every row's bar of that series.
            Brush[] barBrush = new Brush[nrData];
            Brush[] barBrushSide = new Brush[nrData];
            Brush[] barBrushTop = new Brush[nrData];
            for (int i = 0; i < nrData; i++)
            {
                // Colors cycle through col by modulo, so with fewer colors than series the colors
                // repeat.
                Color c = col[i % col.Count];
                barBrush[i] = new SolidBrush(Color.FromArgb(alpha, c));
                // The side face is drawn at three quarters of alpha and the top face at half,
                // using integer arithmetic; an alpha of 255 gives 191 and 127.
                barBrushSide[i] = new SolidBrush(Color.FromArgb(alpha * 3 / 4, c));
                barBrushTop[i] = new SolidBrush(Color.FromArgb(alpha / 2, c));
            }
            #endregion

            
            #region Initialize the BarGraphics
            // This is the matrix that contains the kernel to apply to 
            // the bitmap and produce the different lighting effects

            ColorMatrix Matrix = new ColorMatrix(new float[][]
		    {
                new float[] {1f, 0f, 0f, 0f, 0.0f},
                new float[] {0f, 1f, 0f, 0f, 0.0f},
                new float[] {0f, 0f, 1f, 0f, 0.0f},
                new float[] {0f, 0f, 0f, (float) effectopacity, 0.0f},
                new float[] {0f, 0f, 0f, 0f, 1f}
            });

            // The matrix is the identity apart from the alpha term, so the light image keeps its
            // colors and its alpha is scaled by effectopacity.
            ImageAttributes ImageAtt = new ImageAttributes();

            // Set the color matrix contained in the ColorMatrix object

            ImageAtt.SetColorMatrix(Matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            #endregion
            
            
            System.Web.UI.WebControls.HotSpotCollection hotSpots =
                                new HotSpotCollection();
            
            // The light image is chosen by the effect value, loaded once for all bars and disposed
            // at the end.
            System.Drawing.Image effectImg = LoadImage(string.Format("light{0}.png", effect));
            System.Drawing.Image barShadow = LoadImage("barShadow.png");

            List<Label> ValueLabels = new List<Label>();

            for (int i = 0; i < nrRows; i++)
            {
                for (int j = 0; j < nrData; j++)
                {
                    int bHeight = 0;
                    try
                    {
                        // The scaled value is divided by the data range minus the break span and
                        // multiplied by the plot height minus the break height; any exception in
                        // this step leaves bHeight at 0.
                        bHeight = Convert.ToInt32(
                            ScaleBreaks.ValRec(
                                data.Rows[i][x[j]],
                                ScaleBreakMin,
                                ScaleBreakMax) /
                                (ymax - ymin + ScaleBreakMin - ScaleBreakMax) * (graphHeight - ScaleBreakHeight));
                    }
                    catch { }

                    // A bar that rounds to zero pixels, or that failed to scale, is skipped
                    // entirely, so it gets no xmlChart entry, label or hotspot.
                    if (bHeight != 0)
                    {
                        // This define where the bar begins
                        int bX = Convert.ToInt32((i + 0.5) * dist + j * bWidth) + graphstartsX;
                        // bY is the bar top measured up from the baseline graphHeight + startY;
                        // for a negative bHeight it lies below that baseline.
                        int bY = graphHeight - bHeight + startY;

                        #region Skip Bereak
                        // A bar whose top passes above the break position is lengthened and raised
                        // by the break height, so it crosses the gap drawn by the scale break.
                        if (bY < ScaleBreakPos)
                        {
                            bHeight += ScaleBreakHeight;
                            bY -= ScaleBreakHeight;
                        }
                        #endregion

                        if (ShadowIsDrawn)
                        {
                            // For a bar shorter than the shadow image, only a strip from the top
                            // of the image, matching the target height, is copied instead of
                            // squeezing the whole image.
                            if (bHeight < barShadow.Height)
                            {
                                GraphicsChart.DrawImage(barShadow,
                                    new Rectangle(
                                        bX + ShadowOffset.X + bDepth,
                                        bY + ShadowOffset.Y,
                                        bWidth + bDepth,
                                        bHeight - ShadowOffset.Y - bDepth
                                    ),
                                    new System.Drawing.Rectangle(0, 0,
                                        barShadow.Width,
                                        bHeight - ShadowOffset.Y - bDepth),
                                    GraphicsUnit.Pixel);
                            }
                            else
                            {
                                GraphicsChart.DrawImage(barShadow,
                                    new Rectangle(
                                        bX + ShadowOffset.X + bDepth,
                                        bY + ShadowOffset.Y,
                                        bWidth + bDepth,
                                        bHeight - ShadowOffset.Y - bDepth
                                    )
                                );
                            }
                        }


                        #region Draw 3D bars and light Images
                        // Positive bars grow up from bY; negative bars take the other branch,
                        // where the rectangle starts at bY + bHeight and uses -bHeight, because
                        // rectangle heights must be positive.
                        if (bHeight > 0)
                        {
                            GraphicsChart.FillRectangle(barBrush[j], bX, bY, bWidth, bHeight);
                            GraphicsChart.DrawImage(effectImg,
                                new System.Drawing.Rectangle(bX, bY, bWidth, bHeight),
                                0, 0, effectImg.Width, effectImg.Height,
                                GraphicsUnit.Pixel,
                                ImageAtt);
                            // The side face is a parallelogram along the right edge, pushed bDepth
                            // to the right and bDepth up toward the back.
                            Point[] sideFace = {
                                new Point(bX+bWidth,bY),
                                new Point(bX+bWidth,bY + bHeight),
                                new Point(bX+bWidth+bDepth,bY + bHeight - bDepth),
                                new Point(bX+bWidth+bDepth,bY - bDepth)
                            };

                            // The three points are the upper-left, upper-right and lower-left
                            // corners that DrawImage needs, so the light image is sheared onto the
                            // side face.
                            Point[] sideLight = {	sideFace[0],
                                                    sideFace[3],
                                                     sideFace[1]};

                            GraphicsChart.FillPolygon(barBrushSide[j], sideFace);
                            GraphicsChart.DrawImage(effectImg, sideLight,
                                new System.Drawing.Rectangle(0, 0, effectImg.Width, effectImg.Height),
                                GraphicsUnit.Pixel, ImageAtt);


                            // The top face joins the front top edge to the same edge moved back by
                            // bDepth.
                            Point[] topFace =  {
                                                new Point(bX+bWidth,bY),
                                                new Point(bX+bWidth+bDepth,bY-bDepth),
                                                new Point(bX+bDepth,bY-bDepth),
                                                new Point(bX,bY)
                                            };

                            // The same three-point mapping lays the light image onto the top face.
                            Point[] topLight = {    topFace[0],
                                                    topFace[3],
                                                     topFace[1]};

                            GraphicsChart.FillPolygon(barBrushTop[j], topFace);
                            GraphicsChart.DrawImage(effectImg, topLight,
                                new System.Drawing.Rectangle(0, 0, effectImg.Width, effectImg.Height),
                                GraphicsUnit.Pixel, ImageAtt);

                            
                        }
                        else
                        {
                            // The rectangle starts at the upper edge of the negative bar, at bY +
                            // bHeight, and extends down by -bHeight.
                            GraphicsChart.FillRectangle(barBrush[j], bX, bY + bHeight, bWidth, -bHeight);
                            GraphicsChart.DrawImage(effectImg,
                                new Rectangle(bX, bY + bHeight, bWidth, -(bHeight)),
                                0, 0, effectImg.Width, effectImg.Height,
                                GraphicsUnit.Pixel, ImageAtt);
                            Point[] sideFace = {
                                    new Point(bX + bWidth, bY),
                                    new Point(bX + bWidth, bY + bHeight),
                                    new Point(bX + bWidth + bDepth, bY + bHeight - bDepth),
                                    new Point(bX + bWidth + bDepth, bY - bDepth)
                                };
                            Point[] sideLight = {	sideFace[0],
                                                    sideFace[3],
                                                     sideFace[1]};

                            GraphicsChart.FillPolygon(barBrushSide[j], sideFace);
                            GraphicsChart.DrawImage(effectImg, sideLight,
                                new System.Drawing.Rectangle(0, 0, effectImg.Width, effectImg.Height),
                                GraphicsUnit.Pixel, ImageAtt);

                            // For a negative bar the top face sits on the rectangle's upper edge
                            // at bY + bHeight.
                            Point[] topFace = { new Point(bX+ bWidth,bY+ bHeight),
                                             new Point(bX+ bWidth + bDepth, bY +bHeight- bDepth),
                                             new Point(bX+ bDepth, bY +bHeight- bDepth),
                                             new Point(bX, bY +bHeight) };

                            Point[] topLight = {	topFace[0],
                                                    topFace[3],
                                                     topFace[1]};

                            GraphicsChart.FillPolygon(barBrushTop[j], topFace);
                            GraphicsChart.DrawImage(effectImg, topLight,
                                new System.Drawing.Rectangle(0, 0, effectImg.Width, effectImg.Height),
                                GraphicsUnit.Pixel, ImageAtt);
                        }
                        #endregion

                        #region Draw XmLChart item
                        /*the bar drawed is added to the XmlChart class*/
                        xmlChart.addBar(
                            bHeight, bWidth, bX, bY, 
                            new ColorItem(((SolidBrush)barBrush[j]).Color).ToString(),
                            ((SolidBrush)barBrush[j]).Color.A, bDepth, 0,
                            getNavigateUrl(getID(i) + "|" + x[j].str + "|" + i),
                            getToolTip(i));
                        #endregion

                        #region Add a value label
                        // Value labels are made only when a format string is set; the raw table
                        // value, not the scaled height, is formatted.
                        if (ValueLabelsFormatString != string.Empty)
                        {
                            string txt = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[j]]));
                            SizeF sz = GraphicsChart.MeasureString(txt, ValueLabelsFont);

                            // The label is centered over the front plus the depth and placed above
                            // the bar top, less half the depth.
                            ValueLabels.Add(new Label(txt,
                                            bX + (bWidth - sz.Width + bDepth) / 2,
                                            bY - sz.Height + 1 - bDepth / 2,
                                            sz));
                        }
                        #endregion

                        #region Add a Hotspot
                        // A hotspot is added for every drawn bar, matching the front rectangle but
                        // not the 3D faces.
                        RectangleHotSpot hs = new RectangleHotSpot();
                        if ((XAxisLabels != string.Empty)&&
                            (XAxisLabels != null)
                            )
                        {
                            // The alternate text is taken only when XAxisLabels names a column.
                            hs.AlternateText = data.Rows[i][XAxisLabels].ToString();
                        }
                        // The postback value uses the same id, series and row string that builds
                        // the navigate URL in the xmlChart entry.
                        hs.PostBackValue =  getID(i) + "|" + x[j].str + "|" + i;
                        hs.Left = bX;
                        hs.Right = bX + bWidth;

                        // The vertical edges are shifted by graphstartsY, while the horizontal
                        // edges use the bitmap coordinates as they are.
                        hs.Top = bY + graphstartsY;
                        hs.Bottom = bY + bHeight + graphstartsY;
                        hotSpots.Add(hs);
                        #endregion
                    }
                }
            }

            #region Draw ScaleBreak
            // The break is drawn after all bars so that it covers them, and only when a real break
            // range is set.
            if (ScaleBreakMax > ScaleBreakMin)
            {
                ScaleBreaks.drawScaleBreak(
                    xmlChart,
                    GraphicsChart,
                    BackColor2,
                    ScaleBreakPos,
                    ScaleBreakHeight,
                    graphstartsX - 1,
                    graphWidth,
                    bDepth);
            }
            #endregion

            #region Draw ValueLabels
            // The labels are drawn after the bars and the break, so no bar covers them.
            Label.DrawList(ValueLabels, GraphicsChart, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, graphstartsX, startY);
            #endregion

            //save the hotspots to the session
            if (HttpContext.Current != null)
                HttpContext.Current.Session[rez] = hotSpots;
            else
                if (colectieHotspoturi != null)
                    this.colectieHotspoturi = hotSpots;

            // Every drawing resource made here is released, but the bitmap is not, because it is
            // returned.
            GraphicsChart.Dispose();
            ImageAtt.Dispose();
            effectImg.Dispose();
            barShadow.Dispose();
            for (int i = 0; i < nrData; i++)
            {
                barBrush[i].Dispose();
                barBrushSide[i].Dispose();
                barBrushTop[i].Dispose();
            }
            return BitmapChart;
        }

    }
}
