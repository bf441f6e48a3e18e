/*
 * Renders two bar-chart variants into a Bitmap with GDI+. The first is a 100% stacked bar, where
 * each row's series are drawn as shares of that row's total. The second is a single-series 3D bar
 * with an optional scale break. Both methods check the data, take axis space out of graphWidth and
 * graphHeight, draw the axes with drawYAxis and drawXAxis, then walk the rows to draw shadows,
 * bars and a translucent lighting image. Each bar is also recorded in xmlChart and as a
 * RectangleHotSpot. The hotspots go to the session under rez when an HTTP context exists,
 * otherwise to colectieHotspoturi if that field is already set.
 */
namespace ChartControl
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Web;
    using System.Web.UI.WebControls;

    public partial class Chart
    {
        /// <summary>
        /// Draws every data row as one full-height bar split into one segment per series in x, each
        /// segment sized by its share of the row sum, on a fixed 0–100 Y axis.
        /// </summary>
        private Bitmap drawStackedBarsFull()
        {
            // verificari de datasource si date
            if (data == null)
            {
                // The three checks run in this order so that each failure names its cause before
                // any drawing resources are created.
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int numberofdatapairs = data.Rows.Count;
            if (numberofdatapairs == 0)
            {
                throw new Exception("No Data Found!");
            }
            int nSeries = this.x.Count;
            Bitmap bmp = new Bitmap(graphWidth, graphHeight);
            Graphics gph = Graphics.FromImage(bmp);
            gph.SmoothingMode = this.smoothingMode;
            // The Y axis is always labelled up to 100, so its width is measured for that value
            // rather than for the data.
            int yaxisspace = ComputeYAxisSpace(gph, 100M);
            // width-ul graficului este redus prin scaderea spatiului pentru axa y
            graphWidth -= yaxisspace;
            // Dividing by row count + 1 leaves half a slot of margin at each end, e.g. width 560
            // with 6 rows gives sp = 80.
            double sp = ((float) graphWidth) / ((float) (numberofdatapairs + 1));
            // The X-axis label band is sized from the slot width, and graphHeight then shrinks by
            // that band plus a fixed 10-pixel top margin.
            this.offsetYBottom = ComputeXAxisSpace(gph, Convert.ToInt32(sp));
            int offsetYtop = 10;
            graphHeight -= this.offsetYBottom + offsetYtop;
            // With sp = 80 and PercentWidth = 0.5, barwidth = 40 and emptyspace = (80 - 40) / 2 =
            // 20, the gap on each side of a bar within its slot.
            int barwidth = Convert.ToInt32(sp * this.PercentWidth);
            int emptyspace = Convert.ToInt32(sp - barwidth) / 2;
            // axele sunt desenate
            drawYAxis(gph, 0M, 100M, offsetYtop, this.offsetYBottom, yaxisspace, 0);
            drawXAxis(gph, yaxisspace, (float) sp, 0, graphHeight, offsetYtop, emptyspace, false);
            // The shadow is pushed right by half a bar width, e.g. 20 pixels for a 40-pixel bar.
            this.ShadowOffset.X = Convert.ToInt32(0.5 * barwidth);
            // culorile sunt incarcate
            Brush[] brushCol = new Brush[nSeries];
            for (int h = 0; h < nSeries; h++)
            {
                // Colours cycle through col by modulo; with 3 colours and 5 series, series 3
                // reuses col[0] and series 4 reuses col[1].
                brushCol[h] = new SolidBrush(this.col[h % this.col.Count]);
            }
            // Identity colour matrix except the alpha term, which scales the lighting image's
            // alpha by effectopacity; 0.4 draws it at 40% of its own opacity.
            float[][] colorMatrixElements = new float[][] { new float[] { 1f, 0f, 0f, 0f, 0f }, new float[] { 0f, 1f, 0f, 0f, 0f }, new float[] { 0f, 0f, 1f, 0f, 0f }, new float[] { 0f, 0f, 0f, (float) this.effectopacity, 0f }, new float[] { 0f, 0f, 0f, 0f, 1f } };
            ColorMatrix matrix = new ColorMatrix(colorMatrixElements);
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            HotSpotCollection hp = new HotSpotCollection();
            System.Drawing.Image effectImage = LoadImage(string.Format("light{0}.png", this.effect));
            System.Drawing.Image imShadow = LoadImage("barShadow.png");
            // For row i the bar starts at (0.5 + i) * sp past the Y axis, e.g. row 0 with sp = 80
            // and axis 40 gives barX = 80.
            for (int i = 0; i < numberofdatapairs; i++)
            {
                int y = graphHeight;
                int barX = Convert.ToInt32((0.5 + i) * sp) + yaxisspace;
                int yoffsetted = offsetYtop;
                // Every stacked bar is full height, so the shadow uses graphHeight and the top
                // margin before the segment loop changes y and yoffsetted.
                if (this.ShadowIsDrawn)
                {
                    // If the shadow image is taller than the bar, only its top slice of matching
                    // height is copied so the image is cropped rather than squeezed.
                    if (y < imShadow.Height)
                    {
                        gph.DrawImage(imShadow, new Rectangle(barX + this.ShadowOffset.X, yoffsetted + this.ShadowOffset.Y, barwidth, y - this.ShadowOffset.Y), new Rectangle(0, 0, imShadow.Width, y - this.ShadowOffset.Y), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        gph.DrawImage(imShadow, new Rectangle(barX + this.ShadowOffset.X, yoffsetted + this.ShadowOffset.Y, barwidth, y - this.ShadowOffset.Y));
                    }
                }
                // The row total is the divisor for every segment. A row whose series add up to
                // zero has nothing to share, so its segments get no height and show 0.
                decimal SumaParts = 0M;
                for (int j = 0; j < nSeries; j++)
                {
                    SumaParts += Convert.ToDecimal(data.Rows[i][x[j]]);
                }
                // yoffset accumulates the pixel height already stacked below the current segment.
                int yoffset = 0;
                decimal pValue = 0M;
                for (int j = 0; j < nSeries; j++)
                {
                    // Rounding is per segment, so the stacked heights can differ from graphHeight
                    // by a few pixels. With values 1 and 3 and height 200, the segments are 50 and
                    // 150.
                    y = SumaParts != 0 ? Convert.ToInt32(Convert.ToDecimal(data.Rows[i][x[j]]) / SumaParts * graphHeight) : 0;
                    // Segment top: for the values above with top margin 10, segment 0 sits at 200
                    // - 50 - 0 + 10 = 160 and segment 1 at 200 - 150 - 50 + 10 = 10.
                    yoffsetted = (graphHeight - y) - yoffset + offsetYtop;
                    gph.FillRectangle(brushCol[j], barX, yoffsetted, barwidth, y);
                    this.xmlChart.addBar(y, barwidth, barX, yoffsetted, new ColorItem(((SolidBrush) brushCol[j]).Color).ToString(), ((SolidBrush) brushCol[j]).Color.A, 0, 0, getNavigateUrl(getID(i) + "|" + this.x[j].str + "|" + i), getToolTip(i));
                    if (this.ValueLabelsFormatString != string.Empty)
                    {
                        // The label value is the share as a fraction between 0 and 1, e.g. 0.25,
                        // and the format string decides how it prints.
                        pValue = SumaParts != 0 ? Convert.ToDecimal(data.Rows[i][x[j]]) / SumaParts : 0M;
                        string stringOfLabelToPrint = string.Format(ValueLabelsFormatString, pValue);
                        SizeF _sizelabel = gph.MeasureString(stringOfLabelToPrint, ValueLabelsFont);
                        // A label is drawn only if it is shorter than the segment and narrower
                        // than the slot; otherwise it is dropped.
                        if (_sizelabel.Height < y && _sizelabel.Width < sp)
                        {
                            gph.DrawString(stringOfLabelToPrint, ValueLabelsFont, Brushes.Black, barX + (barwidth - _sizelabel.Width) / 2f, yoffsetted + 1);
                        }
                    }
                    yoffset += y;
                    RectangleHotSpot rspot = new RectangleHotSpot();
                    if ((XAxisLabels != string.Empty) && (XAxisLabels != null))
                    {
                        rspot.AlternateText = data.Rows[i][XAxisLabels].ToString();
                    }
                    // The postback value joins the row ID, series name and row index with pipes,
                    // the same key passed to getNavigateUrl.
                    rspot.PostBackValue = getID(i) + "|" + this.x[j].str + "|" + i;
                    rspot.Left = barX;
                    rspot.Right = barX + barwidth;
                    // Hotspot coordinates are shifted by graphstartsY, while the drawing itself
                    // uses bitmap coordinates.
                    rspot.Top = yoffsetted + this.graphstartsY;
                    rspot.Bottom = (yoffsetted + y) + this.graphstartsY;
                    hp.Add(rspot);
                }
                // After the loop, yoffsetted is the top of the last segment and yoffset the total
                // stacked height, so one lighting image covers the whole bar. A zero-sum row gives
                // a zero-height image.
                gph.DrawImage(effectImage, new Rectangle(barX, yoffsetted, barwidth, yoffset), 0, 0, effectImage.Width, effectImage.Height, GraphicsUnit.Pixel, imageAttributes);
            }
            if (HttpContext.Current != null)
            {
                // The collection is stored under rez in the session when a request is active.
                // Outside a request it replaces colectieHotspoturi only if that field is non-null.
                HttpContext.Current.Session[this.rez] = hp;
            }
            else if (this.colectieHotspoturi != null)
            {
                this.colectieHotspoturi = hp;
            }
            // The bitmap is not disposed here; the caller owns it.
            gph.Dispose();
            imageAttributes.Dispose();
            effectImage.Dispose();
            imShadow.Dispose();
            foreach (Brush segmentBrush in brushCol)
                segmentBrush.Dispose();
            return bmp;
        }

        /// <summary>
        /// Draws the first series only as 3D bars with a front face, a right side and a top, scaled
        /// between the data minimum and maximum.
        /// </summary>
        private Bitmap drawBars3D()
        {
            decimal maxBound = decimal.MinValue;
            decimal minBound = decimal.MaxValue;
            #region verificari de datasource si date
            
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int numberofdatapairs = data.Rows.Count;
            if (numberofdatapairs == 0)
            {
                throw new Exception("No Data Found!");
            }
            // Only x[0] is scanned; a DBNull in any row aborts with an exception before anything
            // is drawn.
            foreach (DataRow row in data.Rows)
            {
                if (row[x[0]] == System.DBNull.Value)
                {
                    throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                }
                if (Convert.ToDecimal(row[x[0]]) < minBound)
                {
                    minBound = Convert.ToDecimal(row[x[0]]);
                }
                if (Convert.ToDecimal(row[x[0]]) > maxBound)
                {
                    maxBound = Convert.ToDecimal(row[x[0]]);
                }

            }
            // The axis always includes zero, also with all-negative data.
            if (minBound > 0)
                minBound = 0;
            // After these two clamps the range always spans zero, e.g. values 5..20 give an axis
            // of 0..20.
            if (maxBound < 0)
                maxBound = 0;
            #endregion
            Bitmap bmp = new Bitmap(graphWidth, graphHeight);
            Graphics gph = Graphics.FromImage(bmp);
            gph.SmoothingMode = this.smoothingMode;
            // Layout runs twice. This first pass uses the full width only to estimate the 3D depth
            // and the X-axis band; sp and barwidth are recomputed once the Y-axis width is
            // removed.
            int maxvalLength = ComputeYAxisSpace(gph, maxBound);
            // width-ul graficului este redus prin scaderea spatiului pentru axa y
            double sp = ((float) graphWidth) / ((float) (numberofdatapairs + 1));
            int barwidth = Convert.ToInt32(sp * this.PercentWidth);

            int threedcoef = Convert.ToInt32(barwidth * this.Percent3D);
            // The Y-axis space and top margin both grow by the 3D depth so the slanted back edges
            // stay inside the bitmap.
            maxvalLength += threedcoef;
            int yOffsetTop = threedcoef + 10;
            this.offsetYBottom = ComputeXAxisSpace(gph, Convert.ToInt32(sp));
            graphHeight -= this.offsetYBottom + yOffsetTop;
            graphWidth -= maxvalLength;
            // Second pass, e.g. width 558 and 5 rows give sp = 93, barwidth = 56, threedcoef = 11
            // with Percent3D 0.2. The front face is then 45 wide and emptyspace is 24.
            sp = ((float) graphWidth) / ((float) (numberofdatapairs + 1));
            barwidth = Convert.ToInt32(sp * this.PercentWidth);
            this.ShadowOffset.X = Convert.ToInt32(0.5 * barwidth);
            threedcoef = Convert.ToInt32(barwidth * this.Percent3D);
            barwidth -= threedcoef;
            int emptyspace = Convert.ToInt32(sp - barwidth) / 2;
            // axele sunt desenate
            drawYAxis(gph, minBound, maxBound, yOffsetTop, this.offsetYBottom, maxvalLength, threedcoef);
            drawXAxis(gph, maxvalLength, (float) sp, threedcoef, graphHeight, yOffsetTop, emptyspace, false);
            // negativeOffset is subtracted only after the axes are drawn, so it moves the bars
            // while the axes keep the original top offset.
            yOffsetTop -= this.negativeOffset;
            Color color = this.col[0];
            // Front, side and top use falling alpha: alpha 200 gives 200, 150 and 100 (integer
            // division), so the faces appear differently shaded.
            Brush releasePerspective = new SolidBrush(Color.FromArgb(this.alpha, color));
            Brush shadowPerspective = new SolidBrush(Color.FromArgb((this.alpha * 3) / 4, color));
            Brush backPerspective = new SolidBrush(Color.FromArgb(this.alpha / 2, color));
            float[][] colorMatrixElements = new float[][] { new float[] { 1f, 0f, 0f, 0f, 0f }, new float[] { 0f, 1f, 0f, 0f, 0f }, new float[] { 0f, 0f, 1f, 0f, 0f }, new float[] { 0f, 0f, 0f, (float) this.effectopacity, 0f }, new float[] { 0f, 0f, 0f, 0f, 1f } };
            ColorMatrix matrix = new ColorMatrix(colorMatrixElements);
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            HotSpotCollection hp = new HotSpotCollection();
            System.Drawing.Image effectImage = LoadImage(string.Format("light{0}.png", this.effect));
            System.Drawing.Image imShadow = LoadImage("barShadow.png");
            System.Collections.Generic.List<Label> etichete = new System.Collections.Generic.List<Label>();
            for (int i = 0; i < numberofdatapairs; i++)
            {
                int y = 0;
                try
                {
                    // Pixel height is the scaled value divided by the data range minus the break
                    // span, times the height left after removing the break band. If the conversion
                    // throws, y stays 0 and the row is skipped.
                    y = Convert.ToInt32(ScaleBreaks.ValRec(data.Rows[i][x[0]], this.ScaleBreakMin, this.ScaleBreakMax) / ((maxBound - minBound) + (this.ScaleBreakMin - this.ScaleBreakMax)) * (graphHeight - this.ScaleBreakHeight));
                }
                catch
                {
                }
                // Rows with a zero height get no bar, label or hotspot.
                if (y != 0)
                {
                    int barX = Convert.ToInt32((0.5 + i) * sp) + maxvalLength;
                    // For positive y this is the bar top. For negative y it lies below the
                    // baseline, and the bar is later drawn from yoffsetted + y downward.
                    int yoffsetted = (graphHeight - y) + yOffsetTop;
                    // Bars reaching above the break position are lengthened by the break band,
                    // which was taken out of the scale height above.
                    if (yoffsetted < this.ScaleBreakPos)
                    {
                        y += this.ScaleBreakHeight;
                        yoffsetted -= this.ScaleBreakHeight;
                    }
                    if (this.ShadowIsDrawn)
                    {
                        if (y < imShadow.Height)
                        {
                            gph.DrawImage(imShadow, new Rectangle(barX + this.ShadowOffset.X, yoffsetted + this.ShadowOffset.Y, Convert.ToInt32(sp), y - this.ShadowOffset.Y - threedcoef), new Rectangle(0, 0, imShadow.Width, y - this.ShadowOffset.Y - threedcoef), GraphicsUnit.Pixel);
                        }
                        else
                        {
                            gph.DrawImage(imShadow, new Rectangle(barX + this.ShadowOffset.X, yoffsetted + this.ShadowOffset.Y, Convert.ToInt32(sp), y - this.ShadowOffset.Y - threedcoef));
                        }
                    }
                    if (y > 0)
                    {
                        gph.FillRectangle(releasePerspective, barX, yoffsetted, barwidth, y);
                        gph.DrawImage(effectImage, new Rectangle(barX, yoffsetted, barwidth, y), 0, 0, effectImage.Width, effectImage.Height, GraphicsUnit.Pixel, imageAttributes);
                        // The side face is a parallelogram from the front face's right edge,
                        // shifted right and up by threedcoef.
                        Point[] lateralShadow = new Point[] { new Point(barX + barwidth, yoffsetted), new Point(barX + barwidth, yoffsetted + y), new Point((barX + barwidth) + threedcoef, (yoffsetted + y) - threedcoef), new Point((barX + barwidth) + threedcoef, yoffsetted - threedcoef) };
                        // A three-point destination maps the source image's upper-left,
                        // upper-right and lower-left corners, so the lighting image is skewed onto
                        // the side face.
                        Point[] lateralEffect = new Point[] { lateralShadow[0], lateralShadow[3], lateralShadow[1] };
                        gph.FillPolygon(shadowPerspective, lateralShadow);
                        gph.DrawImage(effectImage, lateralEffect, new Rectangle(0, 0, effectImage.Width, effectImage.Height), GraphicsUnit.Pixel, imageAttributes);
                        Point[] TopShadow = new Point[] { new Point(barX + barwidth, yoffsetted), new Point((barX + barwidth) + threedcoef, yoffsetted - threedcoef), new Point(barX + threedcoef, yoffsetted - threedcoef), new Point(barX, yoffsetted) };
                        Point[] topEffect = new Point[] { TopShadow[0], TopShadow[3], TopShadow[1] };
                        // The top face joins the front face's top edge to its copy shifted by
                        // threedcoef, again with the lighting image skewed onto it.
                        gph.FillPolygon(backPerspective, TopShadow);
                        gph.DrawImage(effectImage, topEffect, new Rectangle(0, 0, effectImage.Width, effectImage.Height), GraphicsUnit.Pixel, imageAttributes);
                    }
                    else
                    {
                        // Negative heights are flipped into a positive-height rectangle starting
                        // at the baseline, and the top face is placed at yoffsetted + y.
                        gph.FillRectangle(releasePerspective, barX, yoffsetted + y, barwidth, -y);
                        gph.DrawImage(effectImage, new Rectangle(barX, yoffsetted + y, barwidth, -y), 0, 0, effectImage.Width, effectImage.Height, GraphicsUnit.Pixel, imageAttributes);
                        Point[] lateralShadow = new Point[] { new Point(barX + barwidth, yoffsetted), new Point(barX + barwidth, yoffsetted + y), new Point((barX + barwidth) + threedcoef, (yoffsetted + y) - threedcoef), new Point((barX + barwidth) + threedcoef, yoffsetted - threedcoef) };
                        Point[] lateralEffect = new Point[] { lateralShadow[0], lateralShadow[3], lateralShadow[1] };
                        gph.FillPolygon(shadowPerspective, lateralShadow);
                        gph.DrawImage(effectImage, lateralEffect, new Rectangle(0, 0, effectImage.Width, effectImage.Height), GraphicsUnit.Pixel, imageAttributes);
                        Point[] TopShadow = new Point[] { new Point(barX + barwidth, yoffsetted + y), new Point((barX + barwidth) + threedcoef, (yoffsetted + y) - threedcoef), new Point(barX + threedcoef, (yoffsetted + y) - threedcoef), new Point(barX, yoffsetted + y) };
                        Point[] topEffect = new Point[] { TopShadow[0], TopShadow[3], TopShadow[1] };
                        gph.FillPolygon(backPerspective, TopShadow);
                        gph.DrawImage(effectImage, topEffect, new Rectangle(0, 0, effectImage.Width, effectImage.Height), GraphicsUnit.Pixel, imageAttributes);
                    }
                    this.xmlChart.addBar(y, barwidth, barX, yoffsetted, new ColorItem(((SolidBrush) releasePerspective).Color).ToString(), ((SolidBrush) releasePerspective).Color.A, threedcoef, 0, getNavigateUrl(getID(i) + "||" + i), getToolTip(i));
                    if (this.ValueLabelsFormatString != string.Empty)
                    {
                        string stringOfLabelToPrint = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[0]]));
                        SizeF _sizelabel = gph.MeasureString(stringOfLabelToPrint, ValueLabelsFont);
                        // Labels are only collected here and drawn after all bars and the scale
                        // break, so no later bar paints over them.
                        etichete.Add(new Label(stringOfLabelToPrint, barX + (barwidth - _sizelabel.Width) / 2f, yoffsetted - _sizelabel.Height, _sizelabel));
                    }
                    RectangleHotSpot rspot = new RectangleHotSpot();
                    if ((XAxisLabels != string.Empty) && (XAxisLabels != null))
                    {
                        rspot.AlternateText = data.Rows[i][XAxisLabels].ToString();
                    }
                    rspot.PostBackValue = getID(i) + "||" + i;
                    rspot.Left = barX;
                    
                    // The hotspot's right edge includes the 3D depth so the side face is clickable
                    // too.
                    rspot.Right = (barX + barwidth) + threedcoef;
                    rspot.Top = yoffsetted + this.graphstartsY;
                    rspot.Bottom = (yoffsetted + y) + this.graphstartsY;
                    hp.Add(rspot);
                }
            }
            // The break marker is drawn only when ScaleBreakMax exceeds ScaleBreakMin.
            if (this.ScaleBreakMax > this.ScaleBreakMin)
            {
                ScaleBreaks.drawScaleBreak(this.xmlChart, gph, BackColor2, this.ScaleBreakPos, this.ScaleBreakHeight, (maxvalLength - 1), graphWidth, threedcoef);
            }
            // Label.DrawList receives the reduced width, height and top offset so it can place the
            // collected labels within the plot area.
            Label.DrawList(etichete, gph, ValueLabelsFont, System.Drawing.Brushes.Black, this.graphWidth, this.graphHeight, maxvalLength,  yOffsetTop);
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[this.rez] = hp;
            }
            else if (this.colectieHotspoturi != null)
            {
                this.colectieHotspoturi = hp;
            }
            gph.Dispose();
            imageAttributes.Dispose();
            effectImage.Dispose();
            imShadow.Dispose();
            // The three face brushes are owned by this method and released here; the returned
            // bitmap belongs to the caller.
            releasePerspective.Dispose();
            shadowPerspective.Dispose();
            backPerspective.Dispose();
            return bmp;
        }
    }
}
