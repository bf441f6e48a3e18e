/*
 * Renders three chart kinds onto a new bitmap: a one-series line chart, a radar drawn as an
 * outline or as a filled fan, and a stacked radar where each series is drawn on top of the running
 * total of the series before it. Each method checks the data, scans the values for a range whose
 * minimum is never above zero, and draws with GDI+. Each drawn shape is also recorded through
 * xmlChart. drawLine changes graphWidth, graphHeight and offsetYBottom in place and reads
 * negativeOffset, then publishes clickable hotspots for its points. The returned Bitmap is not
 * disposed here, so the caller owns it.
 */
namespace ChartControl
{
    using Microsoft.CSharp;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    using System.Xml.XPath;

    public partial class Chart
    {
        /// <summary>
        /// Draws a line through the values read with this.x[0], one point per row in row order. The
        /// fields graphWidth and graphHeight are shrunk by the axis margins while it runs.
        /// </summary>
        private Bitmap drawLine()
        {
            // The extremes start at the opposite limits, so the first row's value replaces both.
            decimal maxValue = decimal.MinValue;
            decimal minValue = decimal.MaxValue;
            // The three checks run in this order, so a missing source is reported before an empty
            // this.x or an empty table. Each throws a plain Exception.
            if (this.data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (this.x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int count = this.data.Rows.Count;
            if (count == 0)
            {
                throw new Exception("No Data Found!");
            }
            // A DBNull in any row stops the whole chart with an exception. A value that cannot be
            // converted to decimal throws from Convert.ToDecimal.
            foreach (DataRow row in this.data.Rows)
            {
                if (row[this.x[0]] == DBNull.Value)
                {
                    throw new Exception("ERROR: DataItem '" + this.x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                }
                if (Convert.ToDecimal(row[this.x[0]]) < minValue)
                {
                    minValue = Convert.ToDecimal(row[this.x[0]]);
                }
                if (Convert.ToDecimal(row[this.x[0]]) > maxValue)
                {
                    maxValue = Convert.ToDecimal(row[this.x[0]]);
                }
            }
            // The scale always includes zero. Values 20..50 give a range of 0..50; values -10..30
            // keep -10 and give a range of 40.
            if (minValue > 0M)
            {
                minValue = 0M;
            }
            // The bitmap takes the full size before any margins are removed from graphWidth and
            // graphHeight.
            Bitmap image = new Bitmap(this.graphWidth, this.graphHeight);
            Graphics graphics = Graphics.FromImage(image);
            graphics.SmoothingMode = this.smoothingMode;
            // The left margin depends on how wide the labels for maxValue are. It is then taken
            // off graphWidth itself, so the code below sees only the plotting width.
            int offsetXLeft = this.ComputeYAxisSpace(graphics, maxValue);
            this.graphWidth -= offsetXLeft;
            // The plot width is split into count + 1 columns. For example, a width of 400 and 3
            // rows give columnWidth 100 and halfColumn 50.
            double columnWidth = this.graphWidth / (count + 1f);
            int halfColumn = Convert.ToInt32(columnWidth / 2.0);
            int topOffset = 10;
            // The bottom margin depends on the column width. graphHeight then loses that margin
            // and the 10-pixel top gap.
            this.offsetYBottom = this.ComputeXAxisSpace(graphics, Convert.ToInt32(columnWidth));
            this.graphHeight -= this.offsetYBottom + topOffset;
            // The axes are drawn before the clip region is set, so axis text in the margins is not
            // cut off.
            this.drawYAxis(graphics, minValue, maxValue, topOffset, this.offsetYBottom, offsetXLeft, 0);
            this.drawXAxis(graphics, offsetXLeft, (float) columnWidth, 0, this.graphHeight, topOffset, halfColumn, true);
            // Point pictures come from the ImageList in a Windows control and from image files
            // otherwise. Only the first picture is ever drawn. With no pictures, square markers
            // are drawn instead.
            System.Drawing.Image[] imageArray = this.windowsControl ? new System.Drawing.Image[(this.pointImageList as ImageList).Images.Count] : new System.Drawing.Image[this.pointImagesReal.Count];
            if (this.windowsControl)
            {
                for (int k = 0; k < imageArray.Length; k++)
                {
                    imageArray[k] = (this.pointImageList as ImageList).Images[k];
                }
            }
            else
            {
                for (int n = 0; n < this.pointImagesReal.Count; n++)
                {
                    imageArray[n] = System.Drawing.Image.FromFile(this.pointImagesReal[n].Image);
                }
            }
            // The line and marker colour is col[0]. The shadow is 50-alpha black, one pixel wider
            // than the line.
            Brush brush = new SolidBrush(this.col[0]);
            Pen pen = new Pen(this.col[0], this.LineGraphsLineSize);
            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            Pen shadowPen = new Pen(shadowBrush, this.LineGraphsLineSize + 1);
            Pen borderPen = new Pen(Color.Black, 1f);
            // int.MinValue for lastX means there is no earlier point yet, so no segment or marker
            // is drawn on the first row.
            int lastX = int.MinValue;
            int lastY = int.MinValue;
            HotSpotCollection spots = new HotSpotCollection();
            GraphicsPath path = new GraphicsPath();
            // The clip covers only the plot area to the right of the left margin. It is built
            // while topOffset is still 10.
            path.AddRectangle(new Rectangle(offsetXLeft, 0, this.graphWidth, this.graphHeight + topOffset));
            graphics.SetClip(path);
            // topOffset is lowered by negativeOffset only after the clip is built. The points and
            // the value labels below share the adjusted value.
            topOffset -= this.negativeOffset;
            for (int i = 0; i < count; i++)
            {
                int valueHeight = 0;
                try
                {
                    // The height is the value divided by the range, scaled to the plot height.
                    // With max 50, min 0 and height 200, a value of 25 gives 100. If max equals
                    // min, the division throws, the empty catch keeps 0, and the point sits on the
                    // base line.
                    valueHeight = Convert.ToInt32(Convert.ToDecimal(this.data.Rows[i][this.x[0]]) / (maxValue - minValue) * this.graphHeight);
                }
                catch
                {
                }
                // This centres each point one column further right than its column. With
                // columnWidth 100 and halfColumn 50, rows 0, 1 and 2 land at 100, 200 and 300 past
                // the margin.
                int pointX = Convert.ToInt32((i + 0.5) * columnWidth + halfColumn) + offsetXLeft;
                int pointY = (this.graphHeight - valueHeight) + topOffset;
                // The shadow square is one pixel larger on each side than the marker. It is moved
                // right by ShadowOffset.X and up by ShadowOffset.Y.
                if (this.ShadowIsDrawn && (imageArray.Length == 0))
                {
                    graphics.FillRectangle(shadowBrush, (pointX - (this.LineGraphsDataPointSize + 1)) + this.ShadowOffset.X, (pointY - (this.LineGraphsDataPointSize + 1)) - this.ShadowOffset.Y, ((this.LineGraphsDataPointSize + 1) * 2) + 1, ((this.LineGraphsDataPointSize + 1) * 2) + 1);
                }
                // Each marker is drawn one step late, after the segment leading from it, so it
                // covers the ends of both segments that meet at it.
                if (lastX != int.MinValue)
                {
                    if (this.ShadowIsDrawn && (imageArray.Length == 0))
                    {
                        graphics.DrawLine(shadowPen, lastX + this.ShadowOffset.X, lastY - this.ShadowOffset.Y, pointX + this.ShadowOffset.X, pointY - this.ShadowOffset.Y);
                    }
                    graphics.DrawLine(pen, lastX, lastY, pointX, pointY);
                    // The segment is recorded with width 4 and col[0]'s alpha.
                    this.xmlChart.addLine(lastX, lastY, pointX, pointY, 4, this.col[0].ToString(), this.col[0].color.A);
                    if (imageArray.Length == 0)
                    {
                        graphics.FillRectangle(brush, lastX - this.LineGraphsDataPointSize, lastY - this.LineGraphsDataPointSize, (this.LineGraphsDataPointSize * 2) + 1, (this.LineGraphsDataPointSize * 2) + 1);
                        if (this.LineGraphsDataPointSize > 0)
                        {
                            graphics.DrawRectangle(borderPen, lastX - this.LineGraphsDataPointSize, lastY - this.LineGraphsDataPointSize, (this.LineGraphsDataPointSize * 2) + 1, (this.LineGraphsDataPointSize * 2) + 1);
                        }
                        // The marker is a (2 × LineGraphsDataPointSize + 1)-pixel square centred
                        // on the previous point; size 3 gives 7 × 7. Its link and tooltip
                        // therefore use row i - 1.
                        this.xmlChart.addBar((this.LineGraphsDataPointSize * 2) + 1, (this.LineGraphsDataPointSize * 2) + 1, lastX - this.LineGraphsDataPointSize, lastY - this.LineGraphsDataPointSize, this.col[0].ToString(), this.col[0].color.A, 0, 1, this.getNavigateUrl(this.getID(i - 1) + "||" + (i - 1)), this.getToolTip(i - 1));
                    }
                    else
                    {
                        // The picture is centred on the point by subtracting half its width and
                        // height.
                        graphics.DrawImage(imageArray[0], lastX - imageArray[0].Width / 2, lastY - imageArray[0].Height / 2);
                    }
                }
                // Each row gets an 11 × 11 hotspot around its point. The hotspot is moved down by
                // graphstartsY, so it lines up in whatever output also shifts by that amount.
                RectangleHotSpot item = new RectangleHotSpot();
                if ((this.XAxisLabels != string.Empty) && (this.XAxisLabels != null))
                {
                    item.AlternateText = this.data.Rows[i][this.XAxisLabels].ToString();
                }
                // The postback value joins the row's ID and its index with "||", the same pattern
                // used for the navigate URLs.
                item.PostBackValue = this.getID(i) + "||" + i;
                item.Left = pointX - 5;
                item.Right = pointX + 6;
                item.Top = (pointY + this.graphstartsY) - 5;
                item.Bottom = (pointY + 6) + this.graphstartsY;
                spots.Add(item);
                lastX = pointX;
                lastY = pointY;
            }
            // The last point has no following segment, so its marker is drawn here, with the link
            // and tooltip of row count - 1.
            if (lastX != int.MinValue)
            {
                if (imageArray.Length == 0)
                {
                    graphics.FillRectangle(brush, lastX - this.LineGraphsDataPointSize, lastY - this.LineGraphsDataPointSize, (this.LineGraphsDataPointSize * 2) + 1, (this.LineGraphsDataPointSize * 2) + 1);
                    if (this.LineGraphsDataPointSize > 0)
                    {
                        graphics.DrawRectangle(borderPen, lastX - this.LineGraphsDataPointSize, lastY - this.LineGraphsDataPointSize, (this.LineGraphsDataPointSize * 2) + 1, (this.LineGraphsDataPointSize * 2) + 1);
                    }
                    this.xmlChart.addBar((this.LineGraphsDataPointSize * 2) + 1, (this.LineGraphsDataPointSize * 2) + 1, lastX - this.LineGraphsDataPointSize, lastY - this.LineGraphsDataPointSize, this.col[0].ToString(), this.col[0].color.A, 0, 1, this.getNavigateUrl(this.getID(count - 1) + "||" + (count - 1)), this.getToolTip(count - 1));
                }
                else
                {
                    graphics.DrawImage(imageArray[0], lastX - imageArray[0].Width / 2, lastY - imageArray[0].Height / 2);
                }
            }
            // Labels sit 5 pixels above a square marker, or half the first picture's height above
            // the point when pictures are used.
            int labelOffset = 5;
            if (imageArray.Length > 0)
            {
                labelOffset = imageArray[0].Height / 2;
            }
            if (!string.IsNullOrEmpty(this.ValueLabelsFormatString))
            {
                for (int j = 0; j < count; j++)
                {
                    int labelHeight = 0;
                    try
                    {
                        // The height is worked out the same way as in the drawing loop, with the
                        // same fallback to 0, so each label sits over its point.
                        labelHeight = Convert.ToInt32(Convert.ToDecimal(this.data.Rows[j][this.x[0]]) / (maxValue - minValue) * this.graphHeight);
                    }
                    catch
                    {
                    }
                    int labelX = Convert.ToInt32((j + 0.5) * columnWidth + halfColumn) + offsetXLeft;
                    int labelY = (this.graphHeight - labelHeight) + topOffset;
                    // The format string gets the row's value as argument 0.
                    string s = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(this.data.Rows[j][this.x[0]]));
                    SizeF textSize = graphics.MeasureString(s, this.ValueLabelsFont);
                    // The text is centred horizontally on the point and placed so its bottom edge
                    // is labelOffset above it.
                    graphics.DrawString(s, this.ValueLabelsFont, Brushes.Black, labelX - textSize.Width / 2f, labelY - textSize.Height - labelOffset);
                }
            }
            // In a web request the hotspots go into session state under rez. Otherwise they
            // replace colectieHotspoturi only when that field is already non-null.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[this.rez] = spots;
            }
            else if (this.colectieHotspoturi != null)
            {
                this.colectieHotspoturi = spots;
            }
            // The point pictures read from their files are released; the image list's stay.
            if (!this.windowsControl)
            {
                foreach (System.Drawing.Image pointImage in imageArray)
                {
                    pointImage.Dispose();
                }
            }
            // The drawing objects are released here. The bitmap is returned still open.
            graphics.Dispose();
            brush.Dispose();
            pen.Dispose();
            shadowBrush.Dispose();
            shadowPen.Dispose();
            borderPen.Dispose();
            path.Dispose();
            return image;
        }

        /// <summary>
        /// Plots the values read with this.x[0] around a circle, one spoke per row. With full false
        /// it draws a closed outline; with full true it draws a fan of filled triangles meeting at
        /// the centre.
        /// </summary>
        private Bitmap drawRadar(bool full)
        {
            decimal maxValue = decimal.MinValue;
            decimal minValue = decimal.MaxValue;
            if (this.data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (this.x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int count = this.data.Rows.Count;
            if (count == 0)
            {
                throw new Exception("No Data Found!");
            }
            foreach (DataRow row in this.data.Rows)
            {
                if (row[this.x[0]] == DBNull.Value)
                {
                    throw new Exception("ERROR: DataItem '" + this.x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                }
                if (Convert.ToDecimal(row[this.x[0]]) < minValue)
                {
                    minValue = Convert.ToDecimal(row[this.x[0]]);
                }
                if (Convert.ToDecimal(row[this.x[0]]) > maxValue)
                {
                    maxValue = Convert.ToDecimal(row[this.x[0]]);
                }
            }
            // As in drawLine, the range always reaches down to zero so distances are measured from
            // the centre.
            if (minValue > 0M)
            {
                minValue = 0M;
            }
            Bitmap image = new Bitmap(this.graphWidth, this.graphHeight);
            Graphics graphics = Graphics.FromImage(image);
            graphics.SmoothingMode = this.smoothingMode;
            // 40 pixels are left on every side for labels. A 400 × 300 bitmap gives radius (300 -
            // 80) / 2 = 110 around (200, 150).
            int radius = (Math.Min(this.graphHeight, this.graphWidth) - 80) / 2;
            int centerX = this.graphWidth / 2;
            int centerY = this.graphHeight / 2;
            // Only the fill brush uses alpha. The outline pen is opaque col[0], 4 pixels wide.
            Brush brush = new SolidBrush(Color.FromArgb(this.alpha, this.col[0]));
            Pen pen = new Pen(this.col[0], 4f);
            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            Pen shadowPen = new Pen(shadowBrush, 5f);
            Pen borderPen = new Pen(Color.Black, 1f);
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(new Rectangle(0, 0, this.graphWidth, this.graphHeight));
            graphics.SetClip(path);
            // The radar grid is drawn first, so the data shapes cover it.
            this.drawRadarAxis(graphics, centerX, centerY, radius, maxValue, count);
            int lastX = int.MinValue;
            int lastY = int.MinValue;
            // The shadow pass runs before the real shape so the shape is drawn over its shadow.
            if (this.ShadowIsDrawn)
            {
                for (int i = 0; i < (count + 1); i++)
                {
                    // The loop runs count + 1 times, and the modulo sends the last step back to
                    // row 0, which closes the shape.
                    int index = i % count;
                    int distance = 0;
                    try
                    {
                        // A value equal to the range reaches the full radius. If max equals min,
                        // the division throws and the point collapses to the centre.
                        distance = Convert.ToInt32(Convert.ToDecimal(this.data.Rows[index][this.x[0]]) / (maxValue - minValue) * radius);
                    }
                    catch
                    {
                    }
                    // Row 0 points straight down, because y = centre + cos(angle) × distance and
                    // screen y grows downward. The rows then go round through the right side: with
                    // 4 rows they point down, right, up and left.
                    double angle = index * 2.0 * Math.PI / count;
                    int pointX = Convert.ToInt32(Math.Sin(angle) * distance) + centerX;
                    int pointY = Convert.ToInt32(Math.Cos(angle) * distance) + centerY;
                    // Here the shadow is moved by ShadowOffset on both axes, down for a positive
                    // Y, unlike drawLine, which moves it up.
                    int shadowX = pointX + this.ShadowOffset.X;
                    int shadowY = pointY + this.ShadowOffset.Y;
                    if (lastX != int.MinValue)
                    {
                        if (!full)
                        {
                            graphics.DrawLine(shadowPen, lastX, lastY, shadowX, shadowY);
                        }
                        else
                        {
                            // In the filled shadow the centre corner of each triangle is not
                            // moved, only the rim points are.
                            graphics.FillPolygon(shadowBrush, new Point[] { new Point(lastX, lastY), new Point(shadowX, shadowY), new Point(centerX, centerY) });
                        }
                    }
                    lastX = shadowX;
                    lastY = shadowY;
                }
            }
            // Labels are collected first and drawn together after all shapes, so no fill covers
            // them.
            List<Label> list = new List<Label>();
            lastX = int.MinValue;
            lastY = int.MinValue;
            for (int j = 0; j < (count + 1); j++)
            {
                int rowIndex = j % count;
                int distance = 0;
                try
                {
                    distance = Convert.ToInt32(Convert.ToDecimal(this.data.Rows[rowIndex][this.x[0]]) / (maxValue - minValue) * radius);
                }
                catch
                {
                }
                double angle = rowIndex * 2.0 * Math.PI / count;
                int pointX = Convert.ToInt32(Math.Sin(angle) * distance) + centerX;
                int pointY = Convert.ToInt32(Math.Cos(angle) * distance) + centerY;
                if (lastX != int.MinValue)
                {
                    if (!full)
                    {
                        graphics.DrawLine(pen, lastX, lastY, pointX, pointY);
                        this.xmlChart.addLine(lastX, lastY, pointX, pointY, 4, this.col[0].ToString(), this.col[0].color.A);
                    }
                    else
                    {
                        // Each step fills the triangle between the previous point, the current
                        // point and the centre. Together these triangles make the filled polygon.
                        graphics.FillPolygon(brush, new Point[] { new Point(lastX, lastY), new Point(pointX, pointY), new Point(centerX, centerY) });
                        this.xmlChart.addTriangle(lastX, lastY, pointX, pointY, centerX, centerY, 0, this.col[0].ToString(), this.alpha);
                    }
                    // A thin black spoke is drawn from the centre to every point reached after the
                    // first step.
                    graphics.DrawLine(borderPen, centerX, centerY, pointX, pointY);
                }
                if ((this.ValueLabelsFormatString != null) && (this.ValueLabelsFormatString != string.Empty))
                {
                    string str = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(this.data.Rows[rowIndex][this.x[0]]));
                    SizeF textSize = graphics.MeasureString(str, this.ValueLabelsFont);
                    Label item = new Label(str, pointX - (textSize.Width / 2f), pointY - (textSize.Height / 2f), textSize);
                    list.Add(item);
                }
                lastX = pointX;
                lastY = pointY;
            }
            // Label.DrawList gets the whole set of labels at once together with the bitmap's
            // bounds.
            Label.DrawList(list, graphics, this.ValueLabelsFont, Brushes.Black, this.graphWidth, this.graphHeight, 0, 0);
            graphics.Dispose();
            brush.Dispose();
            pen.Dispose();
            shadowBrush.Dispose();
            shadowPen.Dispose();
            borderPen.Dispose();
            path.Dispose();
            return image;
        }

        /// <summary>
        /// Stacks all this.x entries around a radar. Each series' rim is drawn at the running total
        /// of that series and the ones before it, so the outermost rim shows the row's total.
        /// </summary>
        private Bitmap drawStackedRadar(bool full)
        {
            decimal sum;
            decimal maxValue = decimal.MinValue;
            decimal minValue = decimal.MaxValue;
            if (this.data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (this.x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int seriesCount = this.x.Count;
            int rowCount = this.data.Rows.Count;
            if (rowCount == 0)
            {
                throw new Exception("No Data Found!");
            }
            foreach (DataRow row in this.data.Rows)
            {
                // The range is found over per-row totals, not single values, so the outer rim fits
                // inside the radius. Any DBNull in any series throws before drawing starts.
                sum = 0M;
                for (int k = 0; k < seriesCount; k++)
                {
                    if (row[this.x[k]] == DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + this.x[k] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }
                    sum += Convert.ToDecimal(row[this.x[k]]);
                }
                if (sum < minValue)
                {
                    minValue = sum;
                }
                if (sum > maxValue)
                {
                    maxValue = sum;
                }
            }
            // As in the other charts, the scale includes zero so the rims are measured from the
            // centre.
            if (minValue > 0M)
            {
                minValue = 0M;
            }
            Bitmap image = new Bitmap(this.graphWidth, this.graphHeight);
            Graphics graphics = Graphics.FromImage(image);
            graphics.SmoothingMode = this.smoothingMode;
            int radius = (Math.Min(this.graphHeight, this.graphWidth) - 80) / 2;
            int centerX = this.graphWidth / 2;
            int centerY = this.graphHeight / 2;
            Brush shadowBrush = new SolidBrush(Color.FromArgb(50, Color.Black));
            Pen shadowPen = new Pen(shadowBrush, 5f);
            Pen borderPen = new Pen(Color.Black, 1f);
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(new Rectangle(0, 0, this.graphWidth, this.graphHeight));
            graphics.SetClip(path);
            this.drawRadarAxis(graphics, centerX, centerY, radius, maxValue, rowCount);
            int lastX = int.MinValue;
            int lastY = int.MinValue;
            // The shadow follows only the outermost rim, the total of all series for each row.
            if (this.ShadowIsDrawn)
            {
                for (int i = 0; i < (rowCount + 1); i++)
                {
                    int rowIndex = i % rowCount;
                    sum = 0M;
                    for (int m = 0; m < seriesCount; m++)
                    {
                        sum += Convert.ToDecimal(this.data.Rows[rowIndex][this.x[m]]);
                    }
                    int distance = 0;
                    try
                    {
                        distance = Convert.ToInt32(sum / (maxValue - minValue) * radius);
                    }
                    catch
                    {
                    }
                    double angle = rowIndex * 2.0 * Math.PI / rowCount;
                    int pointX = Convert.ToInt32(Math.Sin(angle) * distance) + centerX;
                    int pointY = Convert.ToInt32(Math.Cos(angle) * distance) + centerY;
                    int shadowX = pointX + this.ShadowOffset.X;
                    int shadowY = pointY + this.ShadowOffset.Y;
                    if (lastX != int.MinValue)
                    {
                        if (!full)
                        {
                            graphics.DrawLine(shadowPen, lastX, lastY, shadowX, shadowY);
                        }
                        else
                        {
                            graphics.FillPolygon(shadowBrush, new Point[] { new Point(lastX, lastY), new Point(shadowX, shadowY), new Point(centerX, centerY) });
                        }
                    }
                    lastX = shadowX;
                    lastY = shadowY;
                }
            }
            List<Label> list = new List<Label>();
            // For each series these hold the stacked rim point of the previous row and of the
            // current row.
            int[] prevX = new int[seriesCount];
            int[] prevY = new int[seriesCount];
            int[] curX = new int[seriesCount];
            int[] curY = new int[seriesCount];
            // Only prevX gets the sentinel. The first row fills curX and curY without drawing,
            // because nothing is drawn while prevX is int.MinValue.
            for (int j = 0; j < seriesCount; j++)
            {
                prevX[j] = int.MinValue;
            }
            for (int n = 0; n < (rowCount + 1); n++)
            {
                int rowIndex = n % rowCount;
                sum = 0M;
                // The angle is the same as in drawRadar, so row 0 again points straight down.
                double angle = rowIndex * 2.0 * Math.PI / rowCount;
                for (int series = 0; series < seriesCount; series++)
                {
                    // sum grows series by series. With values 2 and 3 in a row, a range of 0..10
                    // and radius 100, series 0 sits at 20 pixels and series 1 at 50.
                    sum += Convert.ToDecimal(this.data.Rows[rowIndex][this.x[series]]);
                    int distance = 0;
                    try
                    {
                        distance = Convert.ToInt32(sum / (maxValue - minValue) * radius);
                    }
                    catch
                    {
                    }
                    curX[series] = Convert.ToInt32(Math.Sin(angle) * distance) + centerX;
                    curY[series] = Convert.ToInt32(Math.Cos(angle) * distance) + centerY;
                    if (prevX[series] != int.MinValue)
                    {
                        // Colours repeat through col when there are more series than colours. The
                        // fill and the 5-pixel line both use alpha.
                        Brush seriesBrush = new SolidBrush(Color.FromArgb(this.alpha, this.col[series % this.col.Count]));
                        Pen seriesPen = new Pen(Color.FromArgb(this.alpha, this.col[series % this.col.Count]), 5f);
                        if (!full)
                        {
                            graphics.DrawLine(seriesPen, prevX[series], prevY[series], curX[series], curY[series]);
                            this.xmlChart.addLine(prevX[series], prevY[series], curX[series], curY[series], 5, this.col[series % this.col.Count].ToString(), this.alpha);
                        }
                        else if (series > 0)
                        {
                            // Series above the first fill the band between their own rim and the
                            // rim of the series below, using a four-cornered shape from the
                            // previous row to the current row.
                            graphics.FillPolygon(seriesBrush, new Point[] { new Point(prevX[series], prevY[series]), new Point(curX[series], curY[series]), new Point(curX[series - 1], curY[series - 1]), new Point(prevX[series - 1], prevY[series - 1]) });
                            this.xmlChart.addQuadrilater(prevX[series], prevY[series], curX[series], curY[series], curX[series - 1], curY[series - 1], prevX[series - 1], prevY[series - 1], 0, this.col[series % this.col.Count].ToString(), this.alpha);
                        }
                        else
                        {
                            // The first series has no series below it, so its band is a triangle
                            // down to the centre.
                            graphics.FillPolygon(seriesBrush, new Point[] { new Point(prevX[0], prevY[0]), new Point(curX[0], curY[0]), new Point(centerX, centerY) });
                            this.xmlChart.addTriangle(prevX[0], prevY[0], curX[0], curY[0], centerX, centerY, 0, this.col[series % this.col.Count].ToString(), this.alpha);
                        }
                        graphics.DrawLine(borderPen, centerX, centerY, curX[series], curY[series]);
                        if ((this.ValueLabelsFormatString != null) && (this.ValueLabelsFormatString != string.Empty))
                        {
                            // The label shows the series' own value, not the running total, but is
                            // placed at the stacked rim point.
                            string str = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(this.data.Rows[rowIndex][this.x[series]]));
                            SizeF textSize = graphics.MeasureString(str, this.ValueLabelsFont);
                            Label item = new Label(str, curX[series] - (textSize.Width / 2f), curY[series] - (textSize.Height / 2f), textSize);
                            list.Add(item);
                        }
                        // A brush and pen are made and disposed for every drawn segment, because
                        // the colour changes with the series.
                        seriesBrush.Dispose();
                        seriesPen.Dispose();
                    }
                }
                // Every series moves to the current row only after all series of that row are
                // drawn. The band fill needs the lower series' previous and current points at the
                // same time.
                for (int idx = 0; idx < seriesCount; idx++)
                {
                    prevX[idx] = curX[idx];
                    prevY[idx] = curY[idx];
                }
            }
            // The labels for all series are drawn last, over every band and line.
            Label.DrawList(list, graphics, this.ValueLabelsFont, Brushes.Black, this.graphWidth, this.graphHeight, 0, 0);
            graphics.Dispose();
            shadowBrush.Dispose();
            shadowPen.Dispose();
            borderPen.Dispose();
            path.Dispose();
            return image;
        }
    }
}
