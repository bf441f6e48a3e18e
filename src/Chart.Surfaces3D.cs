/*
 * Renders two 3D surface (area) charts from the data table into bitmaps for the Chart class: one
 * draws each series as its own band set back in depth, the other stacks the series so each band
 * sits on the running row total. Both methods check the data source, the series list and the rows,
 * find the value range, size the bitmap from the graphWidth and graphHeight fields, and then
 * reduce those fields in place to the plot area after reserving axis space. The axes are drawn
 * before the surfaces. Each surface is painted one segment at a time, between consecutive rows, as
 * filled quadrilaterals, with back faces before front ones so that nearer fills cover farther
 * ones. Value labels are collected in a list and drawn through Label.DrawList after the surfaces
 * they belong to.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartControl
{
    public partial class Chart
    {
        /// <summary>
        /// Draw a multi surface 3d chart with the values from the 2d data table
        /// </summary>
        private Bitmap drawMultiSurface3D()
        {
            // maxVal starts at the smallest decimal so the first value replaces it; minVal starts
            // at zero and only moves down for negative values, so the vertical scale always
            // includes zero.
            decimal maxVal = Decimal.MinValue, minVal = Decimal.Zero;

            // These checks run before any drawing, so a missing source, an empty series list or an
            // empty table throws instead of producing a blank bitmap.
            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int no = data.Rows.Count, noSeries = x.Count;
            if (no == 0)
                throw new Exception("No Data Found!");

            // One pass over every cell of every chosen series finds the range, and a DBNull cell
            // anywhere throws, so the conversions in the drawing loop never meet a null.
            foreach (DataRow r in data.Rows)
                for (int i = 0; i < noSeries; i++)
                {
                    if (r[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    if (Convert.ToDecimal(r[x[i]]) < minVal)
                        minVal = Convert.ToDecimal(r[x[i]]);

                    if (Convert.ToDecimal(r[x[i]]) > maxVal)
                        maxVal = Convert.ToDecimal(r[x[i]]);
                }//foreach

            if (minVal > Decimal.Zero)
                minVal = Decimal.Zero;

            // The bitmap takes the full control size before graphWidth and graphHeight are reduced
            // to the plot area below.
            Bitmap bmp = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(bmp);

            g.SmoothingMode = smoothingMode;

            // First pass at the slot width per row over the full width: one slot per row, one
            // spare slot and the depth fraction. A width of 400, 9 rows and a Percent3D of 0.5
            // give about 38.1 pixels, an integer slot of 38 and a depth of 19.
            double cubeSize = graphWidth / (no + 1 + Percent3D);
            int intCubeSize = Convert.ToInt32(cubeSize);
            int percentOfCube = Convert.ToInt32(intCubeSize * Percent3D);
            // The left margin is the width ComputeYAxisSpace returns for maxVal plus the depth,
            // and the top margin is the depth plus 10, so the receding back edges stay inside the
            // bitmap.
            int offsetXLeft = ComputeYAxisSpace(g, maxVal) + percentOfCube, offsetYTop;
            offsetYTop = percentOfCube + 10;
            // offsetYBottom is a member, not a local, and is set from the first-pass slot width.
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(cubeSize));

            // The clip starts at the left and top margins and is as large as the whole bitmap, so
            // in effect it only cuts off drawing to the left of and above the plot area.
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new RectangleF(offsetXLeft, offsetYTop, graphWidth, graphHeight));
            g.SetClip(gp);

            // The fields now shrink to the plot area, and the slot, half slot and depth are
            // recomputed from the narrower width, so the drawing geometry is smaller than the
            // first-pass values used for the margins.
            graphHeight -= offsetYBottom + offsetYTop;
            graphWidth -= offsetXLeft;
            cubeSize = graphWidth / (no + 1 + Percent3D);
            intCubeSize = Convert.ToInt32(cubeSize);
            int halfCube = intCubeSize / 2;
            percentOfCube = Convert.ToInt32(cubeSize * Percent3D);

            // The axes get the top margin before negativeOffset is subtracted; the surfaces below
            // use the shifted top.
            drawYAxis(g, minVal, maxVal, offsetYTop, offsetYBottom, offsetXLeft, percentOfCube);
            drawXAxis(g, offsetXLeft, (float)cubeSize, percentOfCube, graphHeight, offsetYTop, halfCube, false);
            offsetYTop -= negativeOffset;

            // The depth is split among the series so each layer gets its own slice: a depth of 19
            // with 3 series sets each layer 6 pixels back (integer division) from the one in
            // front.
            percentOfCube = percentOfCube / noSeries;

            // Colours cycle through col by modulo, so more series than colours reuse them. The
            // dark variant roughly halves each channel in integer steps: 200 becomes 20 * 5 = 100
            // and 255 becomes 25 * 5 = 125.
            Brush[] brushArray = new SolidBrush[noSeries];
            Brush[] brushArrayDark = new SolidBrush[noSeries];
            for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
            {
                int index = seriesNo % col.Count;
                Color clr = col[index].color;
                brushArray[seriesNo] = new SolidBrush(Color.FromArgb(alpha, col[index]));
                Color clrDark = Color.FromArgb(clr.R / 10 * 5, clr.G / 10 * 5, clr.B / 10 * 5);
                brushArrayDark[seriesNo] = new SolidBrush(Color.FromArgb(alpha, Color.FromArgb(alpha, clrDark)));
            }

            Pen blackPen = new Pen(ForeColor);

            // Shadows use a fixed black at alpha 50, whatever the series colours are.
            SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            List<Label> labels = new List<Label>();

            // Series 0 is shifted furthest right and up, so it is the rearmost layer and is
            // painted first; each later series is nearer and paints over those behind it. cyClose
            // is the current layer's baseline, raised by the same shift.
            for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
            {
                // Int32.MinValue means no previous point exists yet, so row 0 only records its
                // point and segments start at row 1.
                int prevX = Int32.MinValue,
                    prevY = Int32.MinValue,
                    cyClose = offsetYTop + graphHeight - (noSeries - 1 - seriesNo) * percentOfCube;
                for (int row = 0; row < no; row++)
                {
                    // The height is the value's share of the range times the plot height. If this
                    // fails, as when every value is zero and maxVal minus minVal is zero, the
                    // empty catch leaves 0 and the point sits on cyClose. A negative value gives a
                    // negative height and a point below the baseline.
                    int height = 0;
                    try
                    {
                        height = Convert.ToInt32((Convert.ToDecimal(data.Rows[row][x[seriesNo]]) / (maxVal - minVal)) * graphHeight);
                    }
                    catch
                    {
                    }
                    // posX is the centre of the row's slot plus half a slot plus the layer shift:
                    // with a slot of 38, row 0 of the front layer lands 19 + 19 = 38 pixels right
                    // of offsetXLeft. posY grows downward, so larger values give smaller y.
                    int posX = Convert.ToInt32(((cubeSize * (row + 0.5)) + halfCube)) + offsetXLeft + (noSeries - 1 - seriesNo) * percentOfCube, posY = graphHeight - height + offsetYTop - (noSeries - 1 - seriesNo) * percentOfCube;

                    if (prevX != Int32.MinValue)
                    {
                        int prevShadowY, shadowY;
                        // The shadow copies the back face moved by ShadowOffset and is filled
                        // first, so every face of the segment is drawn over it.
                        if (ShadowIsDrawn)
                        {
                            prevShadowY = prevY - ShadowOffset.Y;
                            shadowY = posY - ShadowOffset.Y;

                            g.FillPolygon(
                                    shadowBrush,
                                    new Point[] {
                                        new Point(prevX + ShadowOffset.X + percentOfCube, prevShadowY - percentOfCube),
                                        new Point(posX + ShadowOffset.X + percentOfCube, shadowY - percentOfCube),
                                        new Point(posX + ShadowOffset.X + percentOfCube, cyClose - percentOfCube),
                                        new Point(prevX + ShadowOffset.X + percentOfCube, cyClose - percentOfCube)});
                        }
                        // Back face: the front quadrilateral of the segment, moved right and up by
                        // the layer depth.
                        g.FillPolygon(
                                brushArray[seriesNo],
                                new Point[] {
                                    new Point(prevX + percentOfCube, prevY - percentOfCube),
                                    new Point(posX + percentOfCube, posY - percentOfCube),
                                    new Point(posX + percentOfCube, cyClose - percentOfCube),
                                    new Point(prevX + percentOfCube, cyClose - percentOfCube)});

                        // Bottom face joining the back and front baselines.
                        g.FillPolygon(
                                brushArrayDark[seriesNo],
                                new Point[] {
                                    new Point(prevX + percentOfCube, cyClose - percentOfCube),
                                    new Point(posX + percentOfCube, cyClose - percentOfCube),
                                    new Point(posX, cyClose),
                                    new Point(prevX, cyClose)});

                        // row 1 is the first segment that has a previous point, so the left
                        // end cap is drawn only once per layer.
                        if (row == 1)
                            g.FillPolygon(
                                brushArrayDark[seriesNo],
                                new Point[] {
                                    new Point(prevX + percentOfCube, prevY - percentOfCube),
                                    new Point(prevX, prevY),
                                    new Point(prevX, cyClose),
                                    new Point(prevX + percentOfCube, cyClose- percentOfCube)});

                        // Top face between the back and front edges of the line from the previous
                        // point to this one.
                        g.FillPolygon(
                                brushArrayDark[seriesNo],
                                new Point[] {
                                    new Point(prevX + percentOfCube, prevY - percentOfCube),
                                    new Point(posX + percentOfCube, posY - percentOfCube),
                                    new Point(posX, posY),
                                    new Point(prevX, prevY)});

                        // Right end cap at the current point, drawn for every segment; wherever
                        // they overlap, the next segment's faces are painted after it.
                        g.FillPolygon(
                                brushArrayDark[seriesNo],
                                new Point[] {
                                    new Point(posX + percentOfCube, posY - percentOfCube),
                                    new Point(posX, posY),
                                    new Point(posX, cyClose),
                                    new Point(posX + percentOfCube, cyClose- percentOfCube)});

                        // Front face, filled last in the segment so it lies over the faces behind
                        // it.
                        g.FillPolygon(
                                brushArray[seriesNo],
                                new Point[] {
                                    new Point(prevX, prevY),
                                    new Point(posX, posY),
                                    new Point(posX, cyClose),
                                    new Point(prevX, cyClose)});
                    }
                    // Labels are only collected here, with the text centred horizontally on the
                    // point, and are drawn after the layer.
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        string label = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[row][x[seriesNo]]));
                        SizeF sz = g.MeasureString(label, ValueLabelsFont);
                        labels.Add(new Label(label, posX - sz.Width / 2, posY, sz));
                    }
                    // The current point becomes the left end of the next segment of this layer.
                    prevX = posX;
                    prevY = posY;
                }
                // The list is not cleared between layers, so each call draws the labels of all
                // layers so far again, after the layer just painted.
                Label.DrawList(labels, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, offsetYTop);
            }
            // The clip is removed before the bitmap is returned.
            g.ResetClip();
            // The Graphics, pen, brushes and path are released; the bitmap stays open and is
            // handed to the caller.
            g.Dispose();
            blackPen.Dispose();
            shadowBrush.Dispose();
            gp.Dispose();
            for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
            {
                brushArray[seriesNo].Dispose();
                brushArrayDark[seriesNo].Dispose();
            }
            return bmp;
        }

        /// <summary>
        /// Draws a stacked surface 3d chart with the values from the 2d data table
        /// </summary>
        private Bitmap drawStackedSurface3D()
        {
            // minVal stays zero for the whole method; maxVal becomes the largest row total across
            // the series, so the scale runs from zero to the tallest stack.
            decimal maxVal = Decimal.MinValue, minVal = Decimal.Zero;

            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int no = data.Rows.Count, noSeries = x.Count;
            if (no == 0)
                throw new Exception("No Data Found!");

            // Row totals are summed over the chosen series, and a DBNull cell throws before any
            // drawing; negative values lower a total rather than the minimum.
            foreach (DataRow r in data.Rows)
            {
                decimal totalInRow = 0;
                for (int i = 0; i < noSeries; i++)
                {
                    if (r[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    totalInRow += Convert.ToDecimal(r[x[i]]);
                }
                if (totalInRow > maxVal)
                    maxVal = totalInRow;
            }

            // As in the multi surface chart, the bitmap takes the full size before the fields are
            // reduced.
            Bitmap bmp = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(bmp);

            g.SmoothingMode = smoothingMode;

            // Same two-pass layout as the multi surface chart, but the depth is not split among
            // the series, so all stacked bands share a single depth.
            double cubeSize = graphWidth / (no + 1 + Percent3D);
            int intCubeSize = Convert.ToInt32(cubeSize);
            int percentOfCube = Convert.ToInt32(intCubeSize * Percent3D);
            int offsetXLeft = ComputeYAxisSpace(g, maxVal) + percentOfCube, offsetYTop;
            offsetYTop = percentOfCube + 10;
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(cubeSize));

            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new RectangleF(offsetXLeft, offsetYTop, graphWidth, graphHeight));
            g.SetClip(gp);

            // Here negativeOffset is subtracted before the plot height is reduced and before the
            // axes are drawn, so the axes and surfaces use the same top.
            offsetYTop -= negativeOffset;
            graphHeight -= offsetYBottom + offsetYTop;
            graphWidth -= offsetXLeft;
            cubeSize = graphWidth / (no + 1 + Percent3D);
            intCubeSize = Convert.ToInt32(cubeSize);
            int halfCube = intCubeSize / 2;
            percentOfCube = Convert.ToInt32(cubeSize * Percent3D);

            drawYAxis(g, minVal, maxVal, offsetYTop, offsetYBottom, offsetXLeft, percentOfCube);
            drawXAxis(g, offsetXLeft, (float)cubeSize, percentOfCube, graphHeight, offsetYTop, halfCube, false);

            // The horizontal shadow offset is forced to be non-negative; this writes to
            // ShadowOffset, so the change lasts beyond this call.
            ShadowOffset.X = Math.Abs(ShadowOffset.X);

            Brush[] brushArray = new SolidBrush[noSeries];
            Brush[] brushArrayDark = new SolidBrush[noSeries];
            for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
            {
                int index = seriesNo % col.Count;
                Color clr = col[index].color;
                brushArray[seriesNo] = new SolidBrush(Color.FromArgb(alpha, col[index]));
                Color clrDark = Color.FromArgb(clr.R / 10 * 5, clr.G / 10 * 5, clr.B / 10 * 5);
                brushArrayDark[seriesNo] = new SolidBrush(Color.FromArgb(alpha, Color.FromArgb(alpha, clrDark)));
            }

            Pen blackPen = new Pen(ForeColor);

            SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            // Per-series state: posX and posY hold this row's stack tops, prevX and prevY the
            // previous row's, val this row's running totals and currentValues the previous row's.
            // Only prevX[0] carries the sentinel, because every prev entry is filled together at
            // the end of row 0.
            int[] posX = new int[noSeries];
            int[] posY = new int[noSeries];
            int[] prevX = new int[noSeries];
            int[] prevY = new int[noSeries];
            decimal[] currentValues = new decimal[noSeries];
            decimal[] val = new decimal[noSeries];
            prevX[0] = Int32.MinValue;
            List<Label> labels = new List<Label>();

            for (int row = 0; row < no; row++)
            {
                // totalInRow accumulates across the series, so series s is drawn at the sum of
                // series 0 to s: values 3, 4 and 5 put the tops at 3, 7 and 12.
                decimal totalInRow = 0;
                for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
                {
                    totalInRow += Convert.ToDecimal(data.Rows[row][x[seriesNo]]);

                    int height = 0;
                    // The height is the running total's share of maxVal times the plot height; if
                    // every total is zero the division fails, the empty catch leaves 0 and the
                    // point sits on the baseline.
                    try
                    {
                        height = Convert.ToInt32((totalInRow / (maxVal - minVal)) * graphHeight);
                    }
                    catch
                    {
                    }
                    // Every series in a row shares the same x, with no layer shift.
                    posX[seriesNo] = Convert.ToInt32(((cubeSize * (row + 0.5)) + halfCube)) + offsetXLeft;
                    posY[seriesNo] = graphHeight - height + offsetYTop;
                    val[seriesNo] = totalInRow;


                    // Segments start at row 1, once previous points exist.
                    if (prevX[0] != Int32.MinValue)
                    {
                        int baseY;

                        if (ShadowIsDrawn)
                        {
                            // An upper band casts a shadow between its own top line and the top
                            // line of the band below; the bottom band's shadow drops to the plot
                            // baseline.
                            if (seriesNo > 0)
                            {
                                g.FillPolygon(
                                    shadowBrush,
                                    new Point[] {
                                        new Point(posX[seriesNo] + ShadowOffset.X + percentOfCube, posY[seriesNo] + ShadowOffset.Y - percentOfCube),
                                        new Point(prevX[seriesNo] + ShadowOffset.X + percentOfCube, prevY[seriesNo] + ShadowOffset.Y -percentOfCube),
                                        new Point(prevX[seriesNo-1] + ShadowOffset.X + percentOfCube, prevY[seriesNo-1] + ShadowOffset.Y - percentOfCube),
                                        new Point(posX[seriesNo-1] + ShadowOffset.X + percentOfCube, posY[seriesNo-1] + ShadowOffset.Y - percentOfCube)});
                            }
                            else
                            {
                                baseY = graphHeight + offsetYTop;
                                g.FillPolygon(
                                        shadowBrush,
                                        new Point[] {
                                            new Point(posX[seriesNo] + ShadowOffset.X + percentOfCube, posY[seriesNo] + ShadowOffset.Y - percentOfCube),
                                            new Point(prevX[seriesNo] + ShadowOffset.X + percentOfCube, prevY[seriesNo]+ ShadowOffset.Y - percentOfCube),
                                            new Point(prevX[seriesNo] + ShadowOffset.X + percentOfCube, baseY),
                                            new Point(posX[seriesNo] + ShadowOffset.X + percentOfCube, baseY)});
                            }
                        }

                        // A band above series 0 has no back or bottom face: only its top face, its
                        // right cap from its own top down to the top of the band below, and its
                        // front face between the two lines.
                        if (seriesNo > 0)
                        {
                            g.FillPolygon(
                                    brushArrayDark[seriesNo],
                                    new Point[] {
                                        new Point(prevX[seriesNo] + percentOfCube, prevY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo] + percentOfCube, posY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo], posY[seriesNo]),
                                        new Point(prevX[seriesNo], prevY[seriesNo])});

                            g.FillPolygon(
                                    brushArrayDark[seriesNo],
                                    new Point[] {
                                        new Point(posX[seriesNo] + percentOfCube, posY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo], posY[seriesNo]),
                                        new Point(posX[seriesNo], posY[seriesNo - 1]),
                                        new Point(posX[seriesNo] + percentOfCube, posY[seriesNo - 1] - percentOfCube)});

                            g.FillPolygon(
                                brushArray[seriesNo],
                                new Point[] {
                                    new Point(prevX[seriesNo], prevY[seriesNo]),
                                    new Point(posX[seriesNo], posY[seriesNo]),
                                    new Point(posX[seriesNo], posY[seriesNo - 1]),
                                    new Point(prevX[seriesNo], prevY[seriesNo - 1])});

                            // The front quadrilateral, starting at the lower band's previous
                            // point, goes to xmlChart together with the series colour, alpha,
                            // depth and dark colour.
                            xmlChart.addQuadrilater3D(prevX[seriesNo - 1], prevY[seriesNo - 1], prevX[seriesNo], prevY[seriesNo], posX[seriesNo], posY[seriesNo], posX[seriesNo - 1], posY[seriesNo - 1], 0, col[seriesNo % col.Count].ToString(), alpha, percentOfCube, new ColorItem(((SolidBrush)brushArrayDark[seriesNo]).Color).ToString());
                        }
                        else
                        {
                            // Series 0 is drawn as a full solid from the baseline: back, bottom,
                            // left cap on the first segment, top, right cap and front, in that
                            // order so nearer faces cover farther ones.
                            baseY = graphHeight + offsetYTop;
                            g.FillPolygon(
                                    brushArray[seriesNo],
                                    new Point[] {
                                        new Point(prevX[seriesNo] + percentOfCube, prevY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo] + percentOfCube, posY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo] + percentOfCube, baseY - percentOfCube),
                                        new Point(prevX[seriesNo] + percentOfCube, baseY - percentOfCube)});

                            g.FillPolygon(
                                    brushArrayDark[seriesNo],
                                    new Point[] {
                                        new Point(prevX[seriesNo] + percentOfCube, baseY - percentOfCube),
                                        new Point(posX[seriesNo] + percentOfCube, baseY - percentOfCube),
                                        new Point(posX[seriesNo], baseY),
                                        new Point(prevX[seriesNo], baseY)});

                            // The left end cap is drawn only on the first segment, the one at
                            // row 1.
                            if (row == 1)
                                g.FillPolygon(
                                    brushArrayDark[seriesNo],
                                    new Point[] {
                                        new Point(prevX[seriesNo] + percentOfCube, baseY - percentOfCube),
                                        new Point(prevX[seriesNo], baseY),
                                        new Point(prevX[seriesNo], prevY[seriesNo]),
                                        new Point(prevX[seriesNo] + percentOfCube, prevY[seriesNo] - percentOfCube)});

                            g.FillPolygon(
                                    brushArrayDark[seriesNo],
                                    new Point[] {
                                        new Point(prevX[seriesNo] + percentOfCube, prevY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo] + percentOfCube, posY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo], posY[seriesNo]),
                                        new Point(prevX[seriesNo], prevY[seriesNo])});

                            g.FillPolygon(
                                    brushArrayDark[seriesNo],
                                    new Point[] {
                                        new Point(posX[seriesNo] + percentOfCube, posY[seriesNo] - percentOfCube),
                                        new Point(posX[seriesNo], posY[seriesNo]),
                                        new Point(posX[seriesNo], baseY),
                                        new Point(posX[seriesNo] + percentOfCube, baseY - percentOfCube)});

                            g.FillPolygon(
                                    brushArray[seriesNo],
                                    new Point[] {
                                        new Point(prevX[seriesNo], prevY[seriesNo]),
                                        new Point(posX[seriesNo], posY[seriesNo]),
                                        new Point(posX[seriesNo], baseY),
                                        new Point(prevX[seriesNo], baseY)});

                            // The bottom band's front quadrilateral, from the baseline up to its
                            // top line, goes to xmlChart with its colours and depth.
                            xmlChart.addQuadrilater3D(prevX[seriesNo], baseY, prevX[seriesNo], prevY[seriesNo], posX[seriesNo], posY[seriesNo], posX[seriesNo], baseY, 0, col[seriesNo % col.Count].ToString(), alpha, percentOfCube, new ColorItem(((SolidBrush)brushArrayDark[seriesNo]).Color).ToString());
                        }
                    }
                    // Labels show running totals, not each series' own value; this one marks the
                    // previous row's point with the total copied into currentValues when that row
                    // ended, one pixel below the point.
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        string label = string.Format(ValueLabelsFormatString, currentValues[seriesNo]);
                        SizeF sz = g.MeasureString(label, ValueLabelsFont);
                        labels.Add(new Label(label, prevX[seriesNo] - sz.Width / 2, prevY[seriesNo] + 1, sz));
                    }
                    // The top series also labels its current point, so the last row's stack top
                    // gets a label too.
                    if (seriesNo == noSeries - 1 && ValueLabelsFormatString != string.Empty)
                    {
                        string label = string.Format(ValueLabelsFormatString, val[seriesNo]);
                        SizeF sz = g.MeasureString(label, ValueLabelsFont);
                        labels.Add(new Label(label, posX[seriesNo] - sz.Width / 2, posY[seriesNo] + 1, sz));
                    }
                }
                // The copy into the prev arrays waits until every series of the row is drawn,
                // because series s reads both posY[s-1] and prevY[s-1] of the band below.
                for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
                {
                    prevX[seriesNo] = posX[seriesNo];
                    prevY[seriesNo] = posY[seriesNo];
                    currentValues[seriesNo] = val[seriesNo];
                }
            }
            // All labels are drawn once, after every band, with a fixed top offset of 10.
            Label.DrawList(labels, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, 10);
            // The clip is removed and the drawing objects are released; the bitmap is returned
            // open to the caller.
            g.ResetClip();
            g.Dispose();
            blackPen.Dispose();
            shadowBrush.Dispose();
            gp.Dispose();
            for (int seriesNo = 0; seriesNo < noSeries; seriesNo++)
            {
                brushArray[seriesNo].Dispose();
                brushArrayDark[seriesNo].Dispose();
            }
            return bmp;
        }


    }
}
