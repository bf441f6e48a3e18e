/*
 * Renders three chart kinds onto new bitmaps sized from graphWidth and graphHeight: a multi-series
 * radar, a flat area surface and a pseudo-3D area surface built from the first data series. Each
 * method validates data and the series list x, scans the rows for the value range, and clamps the
 * minimum to zero so scaling starts from zero when all values are positive. Axes are drawn first,
 * then optional shadows, then the filled shapes, and finally value labels on top. Every filled or
 * stroked shape is also passed to xmlChart with the same coordinates, colour text and alpha. The
 * surface methods reduce the shared graphWidth, graphHeight and offsetYBottom members while laying
 * out the plot area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Drawing.Drawing2D;

namespace ChartControl {
    public partial class Chart {

        /// <summary>
        /// When full is false each series is drawn as a 5-pixel closed outline; when true it is
        /// drawn as a fan of triangles from the centre. For example, with 4 rows the spokes lie at
        /// angles 0, π/2, π and 3π/2.
        /// </summary>
        private Bitmap drawMultiRadar(bool full) {
            decimal yMin, yMax;
            yMin = decimal.MaxValue;
            yMax = decimal.MinValue;

            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");


            int seriesCount = x.Count;
            int seriesRecords = data.Rows.Count;
            if (seriesRecords == 0)
                throw new Exception("No Data Found!");

            // Every series column of every row must be non-null, otherwise the whole chart fails;
            // the same pass finds yMin and yMax across all series, so all series share one scale.
            foreach (DataRow dr in data.Rows) {
                for (int i = 0; i < seriesCount; i++) {
                    if (dr[x[i]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    if (Convert.ToDecimal(dr[x[i]]) < yMin)
                        yMin = Convert.ToDecimal(dr[x[i]]);
                    if (Convert.ToDecimal(dr[x[i]]) > yMax)
                        yMax = Convert.ToDecimal(dr[x[i]]);

                }
            }
            // With values 10..50 yMin becomes 0, so a value of 25 scales to 25/50 of the radius
            // rather than to the 10..50 span.
            if (yMin > 0)
                yMin = 0;

            Bitmap img = new Bitmap(graphWidth, graphHeight);
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;

            // Leaves 40 pixels of margin on each side of the smaller dimension; a 400x300 image
            // gives R = (300-80)/2 = 110.
            int R = (Math.Min(graphHeight, graphWidth) - 80) / 2;
            int centerX = graphWidth / 2;
            int centerY = graphHeight / 2;

            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));

            Pen shadowpen = new Pen(shadowBrush, 5);
            Pen spokesPen = new Pen(Color.Black, 1);

            GraphicsPath gp = new GraphicsPath();
            // The clip covers the whole image, so it only bounds drawing to the bitmap itself.
            gp.AddRectangle(new Rectangle(0, 0, graphWidth, graphHeight));
            gr.SetClip(gp);

            // Axis grid is drawn before any series so the series polygons and lines paint over it.
            drawRadarAxis(gr, centerX, centerY, R, yMax, seriesRecords);
            // Created once, outside the series loop, so it collects labels from every series drawn
            // so far; each DrawList call receives all of them.
            List<Label> labels = new List<Label>();

            for (int i = 0; i < seriesCount; i++) {


                int lastX = Int32.MinValue;
                int lastY = Int32.MinValue;

                Brush colBrush = new SolidBrush(
                    Color.FromArgb(alpha,
                    col[i % col.Count]));

                Pen colPen = new Pen(Color.FromArgb(alpha,
                    col[i % col.Count]), 5);

                // The unbraced if governs the whole shadow loop, and the shadow pass runs before
                // the coloured pass so the series covers its own shadow.
                if(ShadowIsDrawn)
                for (int row = 0; row < seriesRecords + 1; row++) {
                    // The loop runs seriesRecords + 1 times and wraps back to row 0, so the last
                    // segment closes the shape; with 4 rows the indices are 0,1,2,3,0.
                    int _row = row % seriesRecords;

                    int valY = 0;

                    try {
                        // Scales the value by the value span into pixels: with yMin 0, yMax 50 and
                        // R 110, a value of 25 gives 55. If yMax equals yMin the decimal division
                        // throws, the exception is swallowed and valY stays 0, placing the point
                        // at the centre.
                        valY = Convert.ToInt32((Convert.ToDecimal(data.Rows[_row][x[i]]) / (yMax - yMin) * R));
                    } catch {

                    }
                    // Angles are spaced evenly by row index only, so every series uses the same
                    // spoke for the same row.
                    double angle = (_row * 2 * Math.PI) / (seriesRecords);

                    // Sin feeds X and Cos feeds Y, and image Y grows downward, so angle 0 points
                    // straight down from the centre and later rows proceed counter-clockwise.
                    int xg = Convert.ToInt32(Math.Sin(angle) * valY) + centerX + ShadowOffset.X;
                    int yg = Convert.ToInt32(Math.Cos(angle) * valY) + centerY + ShadowOffset.Y;


                    // The Int32.MinValue sentinel skips drawing for the first point, which has no
                    // previous point to connect to.
                    if (lastX != Int32.MinValue) {
                        if (!full)
                            gr.DrawLine(shadowpen, lastX, lastY, xg, yg);
                        else
                            gr.FillPolygon(shadowBrush, new Point[] { new Point(lastX, lastY), new Point(xg, yg), new Point(centerX, centerY) });

                    }

                    lastX = xg;
                    lastY = yg;
                }


                // Reset so the coloured pass starts without a previous point, independent of the
                // shadow pass.
                lastX = Int32.MinValue;
                lastY = Int32.MinValue;





                // Same geometry as the shadow pass but without ShadowOffset, also adding a black
                // spoke to each point and collecting value labels.
                for (int row = 0; row < seriesRecords + 1; row++) {
                    int _row = row % seriesRecords;

                    int valY = 0;

                    try {
                        valY = Convert.ToInt32((Convert.ToDecimal(data.Rows[_row][x[i]]) / (yMax - yMin) * R));
                    } catch {

                    }
                    double angle = (_row * 2 * Math.PI) / (seriesRecords);

                    int xg = Convert.ToInt32(Math.Sin(angle) * valY) + centerX;
                    int yg = Convert.ToInt32(Math.Cos(angle) * valY) + centerY;


                    if (lastX != Int32.MinValue) {
                        if (!full) {
                            gr.DrawLine(colPen, lastX, lastY, xg, yg);
                            // Mirrors the drawn segment into xmlChart with the same width and
                            // colour, keeping the bitmap and that output in step.
                            xmlChart.addLine(lastX, lastY, xg, yg, 5, col[i % col.Count].ToString(), alpha);
                        }
                        else {

                            gr.FillPolygon(colBrush, new Point[] { new Point(lastX, lastY), new Point(xg, yg), new Point(centerX, centerY) });
                            xmlChart.addTriangle(lastX, lastY, xg, yg, centerX, centerY, 0, col[i % col.Count].ToString(), alpha);
                        }
                        // Spokes are drawn after the fill so they remain visible over the filled
                        // triangle.
                        gr.DrawLine(spokesPen, centerX, centerY, xg, yg);
                    }

                    // Labels are added for every loop step, including the closing step, so row 0
                    // receives a label twice per series.
                    if (ValueLabelsFormatString != null && ValueLabelsFormatString != string.Empty) {

                        string labelText = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(data.Rows[_row][x[i]]));
                        SizeF lengthSF = gr.MeasureString(labelText, this.ValueLabelsFont);

                        // create new lable
                        Label newLabel = new Label(
                                    labelText,
                                    xg - lengthSF.Width / 2,
                                    yg - lengthSF.Height / 2, lengthSF);
                        labels.Add(newLabel);
                    }

                    lastX = xg;
                    lastY = yg;
                }
                // Labels are centred on their points by subtracting half of the measured size.
                Label.DrawList(labels, gr, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, 0, 0);
                colBrush.Dispose();
                colPen.Dispose();
            }
            gr.Dispose();
            shadowBrush.Dispose();
            shadowpen.Dispose();
            spokesPen.Dispose();
            gp.Dispose();
            return img;
        }

        /// <summary>
        /// Draws only the first series x[0] as an area chart: each pair of neighbouring rows forms
        /// a quadrilateral down to the bottom of the plot area. Extra series in x are ignored.
        /// </summary>
        private Bitmap drawSurface()
        {

            decimal yMin, yMax;
            yMin = decimal.MaxValue;
            yMax = decimal.MinValue;
           

            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");


            int seriesRecords = data.Rows.Count;
            if (seriesRecords == 0)
                throw new Exception("No Data Found!");

            // Only the first series column is checked and scanned for the value range.
            foreach (DataRow dr in data.Rows) {
                
                    if (dr[x[0]] == DBNull.Value)
                        throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                    if (Convert.ToDecimal(dr[x[0]]) < yMin)
                        yMin = Convert.ToDecimal(dr[x[0]]);
                    if (Convert.ToDecimal(dr[x[0]]) > yMax)
                        yMax = Convert.ToDecimal(dr[x[0]]);

                
            }
            if (yMin > 0)
                yMin = 0;



            Bitmap img = new Bitmap(graphWidth, graphHeight);
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;
            // get number of pixels needed for drawing the XAxis labels
            int offsetYAxis = ComputeYAxisSpace(gr, yMax);

            // Reduces the graphWidth member by the space the Y axis labels need; the remaining
            // width becomes the plot width for all later steps.
            graphWidth -= offsetYAxis;

            // Divides the width into seriesRecords + 1 slots: 500 pixels with 4 rows gives xSpace
            // 100 and halfSpace 50.
            double xSpace = graphWidth / (seriesRecords + 1f);
            int halfSpace = Convert.ToInt32(xSpace / 2);

            int offsetYTop = 10;

            // Assigns the offsetYBottom member, which drawYAxis then receives; X label space
            // depends on the slot width just computed.
            offsetYBottom = ComputeXAxisSpace(gr, Convert.ToInt32(xSpace));

            graphHeight -= offsetYBottom + offsetYTop;

            // DRAW Y AXIS
            drawYAxis(gr, yMin, yMax, offsetYTop, offsetYBottom, offsetYAxis, 0);

            // DRAW X AXIS
            drawXAxis(gr, offsetYAxis, (float)xSpace, 0, graphHeight, offsetYTop, halfSpace, true);


            Brush colBrush = new SolidBrush(Color.FromArgb(alpha, col[0]));
            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));

            int lastX = Int32.MinValue;
            int lastY = Int32.MinValue;

            // Baseline is captured before negativeOffset is subtracted, so data points shift by
            // negativeOffset while the area bottom stays at the plot edge.
            int zeroY = offsetYTop + graphHeight;

            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new RectangleF(offsetYAxis, offsetYTop, graphWidth, graphHeight));
            gr.SetClip(gp);

            // Axes and the clip are already set, so this shift affects only the data points and
            // labels that follow.
            offsetYTop -= negativeOffset;

            for (int i = 0; i < seriesRecords; i++) {

                int valY = 0;

                try {
                    valY = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][this.x[0]]) / (yMax - yMin) * graphHeight));
                } catch {

                }
                // With xSpace 100 and halfSpace 50, rows 0..3 land at 100, 200, 300 and 400 pixels
                // right of the Y axis space.
                int seriesX = Convert.ToInt32((i + 0.5) * xSpace + halfSpace) + offsetYAxis;
                int seriesY = graphHeight - valY + offsetYTop;

                if (lastX != Int32.MinValue) {
                    // make shadows
                    if (ShadowIsDrawn) {

                        // The shadow adds ShadowOffset.X but subtracts ShadowOffset.Y from the top
                        // edge, while its bottom edge stays on zeroY.
                        int lastShY = lastY - ShadowOffset.Y;
                        int shY = seriesY - ShadowOffset.Y;
                        gr.FillPolygon(shadowBrush, new Point[] { 
                                                new Point(lastX + ShadowOffset.X, lastShY),
                                                new Point(seriesX + ShadowOffset.X, shY),
                                                new Point(seriesX+ ShadowOffset.X, zeroY),
                                                new Point(lastX+ ShadowOffset.X, zeroY)});
                    }
                    gr.FillPolygon(colBrush, new Point[] { 
                                                new Point(lastX, lastY),
                                                new Point(seriesX, seriesY),
                                                new Point(seriesX, zeroY),
                                                new Point(lastX, zeroY)});
                    // Records the same four corners sent to FillPolygon, in the same order.
                    xmlChart.addQuadrilater(lastX, lastY, seriesX, seriesY, seriesX, zeroY, lastX, zeroY, 0, col[0].ToString(), alpha);
                }

                lastX = seriesX;
                lastY = seriesY;
            }

           

            // Labels are drawn in a second pass after all areas so no later area covers an earlier
            // label; each is centred horizontally and sits just above its point.
            if (ValueLabelsFormatString != string.Empty)
                for (int i = 0; i < seriesRecords; i++) {
                    int valY = 0;

                    try {
                        valY = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][this.x[0]]) / (yMax - yMin) * graphHeight));
                    } catch {

                    }
                    int seriesX = Convert.ToInt32((i + 0.5) * xSpace + halfSpace) + offsetYAxis;
                    int seriesY = graphHeight - valY + offsetYTop;

                    string labelText = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][this.x[0]]));
                    SizeF lengthSF = gr.MeasureString(labelText, this.ValueLabelsFont);
                    gr.DrawString(labelText, ValueLabelsFont, Brushes.Black,
                        seriesX - lengthSF.Width / 2, seriesY - lengthSF.Height + 1);

                }

            // Resets the clip so later drawing on gr is not clipped.
            gr.ResetClip();
            gr.Dispose();
            colBrush.Dispose();
            shadowBrush.Dispose();
            gp.Dispose();
            return img;

        }


        /// <summary>
        /// Draws the first series as an extruded area: each segment gets a back face shifted right
        /// and up by halfSpace, a floor, a top face, a right side face and a front face, filled in
        /// that order so nearer faces cover farther ones.
        /// </summary>
        private Bitmap drawSurface3D() {
            decimal yMin, yMax;
            yMin = decimal.MaxValue;
            yMax = decimal.MinValue;


            if (data == null)
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");


            int seriesRecords = data.Rows.Count;
            if (seriesRecords == 0)
                throw new Exception("No Data Found!");

            foreach (DataRow dr in data.Rows) {

                if (dr[x[0]] == DBNull.Value)
                    throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");

                if (Convert.ToDecimal(dr[x[0]]) < yMin)
                    yMin = Convert.ToDecimal(dr[x[0]]);
                if (Convert.ToDecimal(dr[x[0]]) > yMax)
                    yMax = Convert.ToDecimal(dr[x[0]]);


            }
            if (yMin > 0)
                yMin = 0;



            Bitmap img = new Bitmap(graphWidth, graphHeight);
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;

  

            // First slot estimate uses the full width only to size the 3D depth for the axis
            // space; Percent3D adds that fraction of one slot. With width 600, 4 rows and
            // Percent3D 0.5, xSpace is about 109.09, xSpacei 109 and halfSpace rounds 54.5 to 54.
            double xSpace = graphWidth / (seriesRecords + 1 + Percent3D);

            int xSpacei = Convert.ToInt32(xSpace);
            int halfSpace = Convert.ToInt32(xSpacei * Percent3D);

            // The depth is added to the Y axis space so the shifted back faces have room to the
            // left.
            int offsetYAxis = ComputeYAxisSpace(gr, yMax) + halfSpace;
       
            int offsetYTop = halfSpace + 10;

            offsetYBottom = ComputeXAxisSpace(gr, Convert.ToInt32(xSpace));
            // The clip is set before width and height are reduced, so its rectangle reaches past
            // the bitmap and in effect bounds only the left and top edges.
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new RectangleF(offsetYAxis, offsetYTop, graphWidth, graphHeight));
            gr.SetClip(gp);

            graphHeight -= offsetYBottom + offsetYTop;
            graphWidth -= offsetYAxis;

            // Slot width and depth are recomputed from the reduced plot width, replacing the first
            // estimate.
            xSpace = graphWidth / (seriesRecords + 1 + Percent3D);
            xSpacei = Convert.ToInt32(xSpace);
            int halfWidth = xSpacei / 2;
            halfSpace = Convert.ToInt32(xSpace * Percent3D);

            // DRAW Y AXIS
            drawYAxis(gr, yMin, yMax, offsetYTop, offsetYBottom, offsetYAxis, halfSpace);

            // DRAW X AXIS
            drawXAxis(gr,
                offsetYAxis, //gr, startX
                (float)xSpace, //xWidth
                halfSpace,//xDepth
                graphHeight, //totalAxisHeight
                 offsetYTop,//offsetYTop
                 halfWidth,//axisXOffset
                  false
                );

            offsetYTop -= negativeOffset;

            Brush colBrush = new SolidBrush(Color.FromArgb(alpha, col[0]));

            Color c = col[0].color;
            // Halves each channel using integer steps of ten: a channel of 200 gives 100, and 255
            // gives 125 because 255/10 truncates to 25.
            Color c2 = Color.FromArgb(c.R / 10 * 5, c.G / 10 * 5, c.B / 10 * 5);
            Brush backBrush = new SolidBrush(Color.FromArgb(alpha, Color.FromArgb(alpha, c2)));
            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            Pen black = new Pen(ForeColor);

            int lastX = Int32.MinValue;
            int lastY = Int32.MinValue;

            // Baseline is taken before negativeOffset is subtracted, matching the flat surface.
            int zeroY = offsetYTop + graphHeight;

            for (int i = 0; i < seriesRecords; i++) {

                int valY = 0;

                try {
                    valY = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][this.x[0]]) / (yMax - yMin) * graphHeight));
                } catch {

                }
                // Points sit at whole slot positions: with xSpace 100 row 0 is at 100 and row 3 at
                // 400 pixels right of the axis space.
                int seriesX = Convert.ToInt32((i + 1) * xSpace)  + offsetYAxis;
                int seriesY = graphHeight - valY + offsetYTop;

                if (lastX != Int32.MinValue) {

                    if (ShadowIsDrawn) {
                        int lastShY = lastY - ShadowOffset.Y;
                        int shY = seriesY - ShadowOffset.Y;

                        gr.FillPolygon(shadowBrush, new Point[] { 
                                                new Point(lastX + ShadowOffset.X +halfSpace, lastShY - halfSpace),
                                                new Point(seriesX + ShadowOffset.X + halfSpace, shY - halfSpace),
                                                new Point(seriesX+ ShadowOffset.X + halfSpace, zeroY- halfSpace),
                                                new Point(lastX+ ShadowOffset.X + halfSpace, zeroY- halfSpace)});
                    }

                    gr.FillPolygon(colBrush, new Point[] { 
                                                new Point(lastX + halfSpace, lastY - halfSpace),
                                                new Point(seriesX+ halfSpace , seriesY - halfSpace),
                                                new Point(seriesX + halfSpace, zeroY - halfSpace),
                                                new Point(lastX + halfSpace, zeroY - halfSpace)});

                    // Floor between the back and front bottom edges, filled in the darker colour.
                    gr.FillPolygon(backBrush, new Point[] { 
                                                new Point(lastX + halfSpace, zeroY- halfSpace),
                                                new Point(seriesX + halfSpace, zeroY- halfSpace),
                                                new Point(seriesX , zeroY),
                                                new Point(lastX  , zeroY)});





                    // The left end cap is drawn only for the first segment, the one that starts at
                    // row 0.
                    if (i == 1) {
                        gr.FillPolygon(backBrush, new Point[] { 
                                                new Point(lastX + halfSpace, lastY - halfSpace),
                                                new Point(lastX, lastY),
                                                new Point(lastX , zeroY),
                                                new Point(lastX + halfSpace , zeroY - halfSpace)});
                    }


                    // Top face joining the back and front upper edges, drawn before the front face
                    // covers its lower part.
                    gr.FillPolygon(backBrush, new Point[] { 
                                                new Point(lastX + halfSpace, lastY - halfSpace),
                                                new Point(seriesX + halfSpace , seriesY - halfSpace),
                                                new Point(seriesX , seriesY),
                                                new Point(lastX  , lastY)});

                    gr.FillPolygon(backBrush, new Point[] { 
                                                new Point(seriesX + halfSpace , seriesY - halfSpace),
                                                new Point(seriesX , seriesY),
                                                new Point(seriesX , zeroY),
                                                new Point(seriesX + halfSpace, zeroY - halfSpace)});

                    // Front face is filled last so it sits over the side, floor and top faces.
                    gr.FillPolygon(colBrush, new Point[] { 
                                                new Point(lastX  , lastY),
                                                new Point(seriesX , seriesY),
                                                new Point(seriesX, zeroY),
                                                new Point(lastX , zeroY)});


                }
                
                lastX = seriesX;
                lastY = seriesY;
            }
            if (ValueLabelsFormatString != string.Empty)
                for (int i = 0; i < seriesRecords; i++) {
                    int valY = 0;

                    try {
                        valY = Convert.ToInt32((Convert.ToDecimal(data.Rows[i][this.x[0]]) / (yMax - yMin) * graphHeight));
                    } catch {

                    }
                    // With xSpace 100 and halfWidth 50, (i + 0.5) * 100 + 50 equals (i + 1) * 100,
                    // so labels line up with the front face points at their unshifted height.
                    int seriesX = Convert.ToInt32((i + 0.5) * xSpace + halfWidth) + offsetYAxis;
                    int seriesY = graphHeight - valY + offsetYTop;

                    string labelText = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][this.x[0]]));
                    SizeF lengthSF = gr.MeasureString(labelText, this.ValueLabelsFont);
                    gr.DrawString(labelText, ValueLabelsFont, Brushes.Black,
                        seriesX - lengthSF.Width / 2, seriesY - (lengthSF.Height) + 1);
                }
            gr.ResetClip();
            gr.Dispose();
            colBrush.Dispose();
            backBrush.Dispose();
            shadowBrush.Dispose();
            black.Dispose();
            gp.Dispose();
            return img;
        }
    }
}
