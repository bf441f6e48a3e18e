/*
 * Renders the bound DataTable as a Bitmap of 3D cylinders in one of three layouts: per-row stacks
 * on an absolute scale, per-row stacks normalised so each column fills the plot height, and
 * side-by-side cylinders for each series within a row slot. Each method follows the same sequence.
 * It checks data, x and the row count, then fixes the value range. It sizes the layout, shrinking
 * the class-level graphWidth and graphHeight to the plot area. It then draws the axes, shifts
 * startY by negativeOffset, and draws each cylinder. Each cylinder is also registered with
 * xmlChart and a hotspot. Queued value labels are painted last, and the hotspots are stored in the
 * session or in colectieHotspoturi.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Drawing.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

namespace ChartControl
{
    public partial class Chart
    {
        /// <summary>
        /// Stacks every series of a row into one column, so the vertical scale runs from the
        /// smallest to the largest row total rather than over single values.
        /// </summary>
        private Bitmap drawStackedCylinders()
        {
            // max starts at Decimal.MinValue so the first row total always replaces it; min starts
            // at 0 and only moves when some total is negative.
            decimal max = Decimal.MinValue;
            decimal min = 0;
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int rows = data.Rows.Count;
            if (rows == 0)
            {
                throw new Exception("No Data Found!");
            }

            int nSeries = x.Count;
            // pentru a scala corect
            foreach (DataRow row in data.Rows)
            {
                decimal temp = 0;
                for (int i = 0; i < nSeries; i++)
                {
                    // A null cell stops rendering with a message naming the series item, instead
                    // of being counted as zero.
                    if (row[x[i]] == DBNull.Value)
                    {
                        throw new Exception("ERROR: DataItem '" + x[i] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    }

                    temp += Convert.ToDecimal(row[x[i]]);
                }
                // Totals of 30, -5 and 80 across three rows give min = -5 and max = 80.
                if (temp < min)
                    min = temp;
                if (temp > max)
                    max = temp;
            }

            // min sa fie max 0
            if (min > 0)
                min = 0;
            // Together with the clamp above, this keeps zero inside the range: totals all between
            // 20 and 50 give min 0 and max 50, so the range used for heights is 50.
            if (max < 0)
                max = 0;

            // The bitmap takes the full requested size; only after this are graphWidth and
            // graphHeight reduced to the plot area.
            Bitmap graphImage = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(graphImage);
            g.SmoothingMode = smoothingMode;
            //spatiju* y
            int YAxisSpace = ComputeYAxisSpace(g, max);
            // graphWidth is a class member and is reduced in place, so from here on it means the
            // width to the right of the Y axis labels.
            graphWidth -= YAxisSpace;
            //latimi
            double width = ((float)graphWidth) / ((float)rows + 1);
            // width is the slot per row, with one spare slot shared by the edges. For example,
            // graphWidth 500 and 4 rows give width 100; PercentWidth 0.6 gives cylinderWidth 60;
            // Percent3D 0.3 gives an ellipse height of 18; the shadow shifts right by 30.
            int cylinderWidth = Convert.ToInt32(width * PercentWidth);
            int cylinderHeight = Convert.ToInt32(cylinderWidth * Percent3D);
            ShadowOffset.X = Convert.ToInt32(0.5 * (cylinderWidth));
            // Integer division halves the leftover slot space: with width 100 and cylinderWidth 60
            // the offset is 20. It is passed to drawXAxis for placing the axis labels.
            int StartingOffset = Convert.ToInt32(width - cylinderWidth) / 2;
            // The top margin is 10 pixels plus a full cylinder width, leaving room above the
            // tallest stack for its top ellipse and labels.
            int startY = 10 + cylinderWidth;
            
            // offsetYBottom is a class member holding the space under the plot needed for the X
            // axis labels at this slot width.
            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(width));

            // graphHeight becomes the pixel height that corresponds to the full value range (max -
            // min).
            graphHeight -= (offsetYBottom + startY);


            // drawYAxis 
            drawYAxis(g, min, max, startY, offsetYBottom, YAxisSpace, cylinderHeight);
            // drawXAxis 
            drawXAxis(g, YAxisSpace, (float)width, cylinderHeight, graphHeight, startY, StartingOffset, false);
            // The axes are drawn with the unshifted startY; the stacks stand on the zero line.
            startY -= negativeOffset;
            // Outline pen for cylinder edges, disposed at the end together with the brushes.
            Pen pen = new Pen(Color.Black);
            // One translucent brush per series. Colours repeat through col by modulo, so with 5
            // series and 3 colours, series 3 and 4 reuse colours 0 and 1.
            Brush[] br = new Brush[nSeries];
            for (int i = 0; i < nSeries; i++)
            {
                Color c = col[i % col.Count];
                br[i] = new SolidBrush(Color.FromArgb(alpha, c));
            }
            // colectie de hotspoturi
            HotSpotCollection hots = new HotSpotCollection();
            #region shadow
            // The shadow image is loaded once per render and disposed before returning.
            System.Drawing.Image shadowImage = LoadImage("barShadow.png");
            List<Label> labelList = new List<Label>();
            #endregion

            // Each row is handled in two passes: the first only measures the stack to place its
            // shadow, and the second draws the segments over that shadow.
            for (int k = 0; k < rows; k++)
            {
                // Left edge of the column: the middle of slot k plus half an ellipse height, plus
                // the Y axis space. With width 100, ellipse height 18 and YAxisSpace 40, row 0
                // starts at 50 + 9 + 40 = 99.
                int cylinderPosX = Convert.ToInt32((k + 0.5) * width + 0.5 * cylinderHeight) + YAxisSpace;
                int cylinderY = 0;
                // suma accumulates the pixel heights of the segments already placed, so each
                // segment sits on the one before it.
                int suma = 0;
                for (int i = 0; i < nSeries; i++)
                {
                    int cylinderH = 0;
                    try
                    {
                        // Height is value / (max - min) × graphHeight, rounded to an int: 25 on a
                        // range of 50 with graphHeight 300 gives 150. Any conversion or division
                        // failure, such as max equal to min, leaves the height at 0.
                        cylinderH = Convert.ToInt32(Convert.ToDecimal(data.Rows[k][x[i]]) / (max - min) * graphHeight);
                    }
                    catch { }

                    // After the loop, cylinderY holds the top of the last segment, which is the
                    // top of the whole stack used for the shadow.
                    cylinderY = graphHeight - cylinderH - suma + startY;
                    suma += cylinderH;
                }
                // A stack shorter than the shadow image gets an unscaled top crop of it, since
                // source and destination heights match; a taller stack gets the whole image
                // stretched to fit. In both cases the shadow is a full slot wide and shifted by
                // ShadowOffset.
                if (ShadowIsDrawn)
                    if (suma < shadowImage.Height)
                        g.DrawImage(shadowImage,
                                //destinatie
                                new Rectangle(cylinderPosX + ShadowOffset.X, cylinderY + ShadowOffset.Y, Convert.ToInt32(width), suma - ShadowOffset.Y - cylinderHeight / 2),
                                //sursa
                                new Rectangle(0, 0, shadowImage.Width, suma - ShadowOffset.Y - cylinderHeight / 2),
                                GraphicsUnit.Pixel);
                    else
                        g.DrawImage(shadowImage, new Rectangle(cylinderPosX + ShadowOffset.X, cylinderY + ShadowOffset.Y, Convert.ToInt32(width), suma - ShadowOffset.Y - cylinderHeight / 2));
                // Reset so the drawing pass rebuilds the same positions from the bottom up.
                suma = 0;
                cylinderY = 0;
                for (int i = 0; i < nSeries; i++)
                {
                    int cylinderH = 0;
                    try
                    {
                        cylinderH = Convert.ToInt32(Convert.ToDecimal(data.Rows[k][x[i]]) / (max - min) * graphHeight);
                    }
                    catch { }
                    // Lifting by half the ellipse height centres the base ellipse of each segment
                    // on its stacked base line instead of hanging below it.
                    cylinderY = graphHeight - cylinderH - suma + startY - cylinderHeight / 2;


                    // Fills the top face, an ellipse centred on cylinderY. The following arc's
                    // 3600-degree sweep covers the whole base ellipse outline.
                    g.FillEllipse(br[i], cylinderPosX, cylinderY - cylinderHeight / 2, cylinderWidth, cylinderHeight);
                    g.DrawArc(pen, cylinderPosX, cylinderY - cylinderHeight / 2 + cylinderH, cylinderWidth, cylinderHeight, 180, 3600);

                    // The clip path combines the body rectangle with the lower halves of the base
                    // and top ellipses (0 to 180 degrees runs through the bottom in GDI+). The
                    // fill below is limited to this path.
                    GraphicsPath path = new GraphicsPath();
                    path.AddRectangle(new Rectangle(cylinderPosX, cylinderY, cylinderWidth, cylinderH));
                    path.AddPie(cylinderPosX, cylinderY + cylinderH - cylinderHeight / 2, cylinderWidth, cylinderHeight, 0, 180);
                    path.AddPie(cylinderPosX, cylinderY - cylinderHeight / 2, cylinderWidth, cylinderHeight, 0, 180);

                    g.SetClip(path);
                    // The fill reaches half an ellipse below the segment base so the clip can
                    // shape a rounded bottom edge.
                    g.FillRectangle(br[i], cylinderPosX, cylinderY, cylinderWidth, cylinderH + cylinderHeight / 2);
                    // The clip is removed before the outlines are drawn.
                    g.ResetClip();
                    path.Dispose();
                    // Front half of the base outline, then the full top-ellipse outline. These are
                    // drawn last so the fills cannot cover them.
                    g.DrawArc(pen, cylinderPosX, cylinderY - cylinderHeight / 2 + cylinderH, cylinderWidth, cylinderHeight, 0, 180);
                    g.DrawEllipse(pen, cylinderPosX, cylinderY - cylinderHeight / 2, cylinderWidth, cylinderHeight);

                    // The same geometry and colour are recorded in xmlChart. The link and tooltip
                    // depend only on the row, so every segment of a stack shares them.
                    xmlChart.addCylinder(cylinderH, cylinderWidth, cylinderPosX, cylinderY, col[i % col.Count].ToString(), alpha, cylinderHeight, 1, getNavigateUrl(getID(k) + "||" + k), getToolTip(k));

                    // Value labels are only produced when a format string is set. They are queued
                    // rather than drawn, so later segments cannot paint over them.
                    if (ValueLabelsFormatString != string.Empty)
                    {
                        string lab = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[k][x[i]]));
                        SizeF size = g.MeasureString(lab, ValueLabelsFont);
                        // The label is centred horizontally on the cylinder and placed one text
                        // height plus one ellipse height above the segment's reference y.
                        labelList.Add(new Label(lab, cylinderPosX + (cylinderWidth - size.Width) / 2, cylinderY - size.Height - cylinderHeight + 1, size));
                    }

                    // Advances the stack base so the next series is drawn above this one.
                    suma += cylinderH;


                    // One clickable rectangle per segment, moved down by graphstartsY. Its
                    // PostBackValue joins the row id, the series name and the row index with '|',
                    // so row 2 of a series named "Sales" ends in "|Sales|2".
                    RectangleHotSpot rhot = new RectangleHotSpot();

                    if (this.XAxisLabels != string.Empty && this.XAxisLabels != null) rhot.AlternateText = data.Rows[k][XAxisLabels].ToString();

                    rhot.PostBackValue = getID(k) + "|" + x[i].str + "|" + k;
                    rhot.Left = cylinderPosX;
                    rhot.Right = cylinderPosX + cylinderWidth;
                    rhot.Top = cylinderY + graphstartsY;
                    rhot.Bottom = cylinderY + cylinderH + graphstartsY;
                    hots.Add(rhot);

                }
            }
            // All queued labels are painted after every cylinder so they stay on top.
            Label.DrawList(labelList, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, YAxisSpace, startY);

            // In a web request the hotspots go into the session under the key rez. Outside one,
            // colectieHotspoturi is replaced only if it already holds a collection.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[rez] = hots;
            }
            else if (colectieHotspoturi != null)
            {
                colectieHotspoturi = hots;
            }

            // The Graphics, pen, shadow image and brushes are released here; the returned bitmap
            // belongs to the caller.
            g.Dispose();
            pen.Dispose();
            shadowImage.Dispose();
            foreach (Brush cylinderBrush in br)
                cylinderBrush.Dispose();
            return graphImage;
        }
        /// <summary>
        /// Draws each row as a stack whose segments are shares of that row's own total, so every
        /// column reaches the full plot height and the Y axis reads 0 to 100.
        /// </summary>
        private Bitmap drawFullStackedCylinders()
        {
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int rows = data.Rows.Count;
            if (rows == 0)
            {
                throw new Exception("No Data Found!");
            }

            // pentru a scala corect
            decimal max = 100;

            // max stays fixed at 100 because it only labels and sizes the Y axis; segment heights
            // are computed from row sums, not from max.
            int nSeries = x.Count;

            Bitmap graphImage = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(graphImage);
            g.SmoothingMode = smoothingMode;
            //spatiul pt * y
            int YAxisSpace = ComputeYAxisSpace(g, max);
            graphWidth -= YAxisSpace;
            //latimi
            double width = ((float)graphWidth) / ((float)rows + 1);
            int cylinderWidth = Convert.ToInt32(width * PercentWidth);
            int cylinderHeight = Convert.ToInt32(cylinderWidth * Percent3D);
            ShadowOffset.X = Convert.ToInt32(0.5 * (cylinderWidth));
            int StartingOffset = Convert.ToInt32(width - cylinderWidth) / 2;
            int startY = 10 + cylinderWidth;

            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(width));

            graphHeight -= (offsetYBottom + startY);


            // drawYAxis 
            drawYAxis(g, 0, max, startY, offsetYBottom, YAxisSpace, cylinderHeight);
            // drawXAxis 
            drawXAxis(g, YAxisSpace, (float)width, cylinderHeight, graphHeight, startY, StartingOffset, false);
            // The axes were drawn with the unshifted startY, so only the cylinders use the shifted
            // value.
            startY -= negativeOffset;


            Pen pen = new Pen(ForeColor);
            Brush[] br = new Brush[nSeries];
            for (int i = 0; i < nSeries; i++)
            {
                Color c = col[i % col.Count];
                br[i] = new SolidBrush(Color.FromArgb(alpha, c));
            }
            // colectie de hotspoturi
            HotSpotCollection hots = new HotSpotCollection();

            #region shadow
            System.Drawing.Image shadowImage = LoadImage("barShadow.png");
            List<Label> labelList = new List<Label>();
            #endregion


            for (int k = 0; k < rows; k++)
            {
                // suma de pe ziua respectiva
                decimal sum = 0;
                for (int i = 0; i < nSeries; i++)
                {
                    // Row total that each series value is divided by. Values 1 and 3 give a sum of
                    // 4, so on a plot height of 200 they become 50 and 150 pixels.
                    sum += Convert.ToDecimal(data.Rows[k][x[i]]);
                }
                // start pe X
                int cylinderPosX = Convert.ToInt32((k + 0.5) * width + 0.5 * cylinderHeight) + YAxisSpace;
                // y pentru fiecare element de pe coloaia respectiva
                int cylinderY = 0;
                // suma ca sa stiu cum sa  fac y-ul pentru urm element
                int suma = 0;
                for (int i = 0; i < nSeries; i++)
                {
                    // inaltimea  fiecarui element 
                    int cylinderH = 0;
                    try
                    {
                        // A row summing to zero makes the decimal division throw; the catch leaves
                        // the height at 0. Each segment is rounded on its own: three equal values
                        // on height 200 give 67 each, so the stack totals 201 pixels.
                        cylinderH = Convert.ToInt32(Convert.ToDecimal(data.Rows[k][x[i]]) / sum * (graphHeight));
                    }
                    catch { }
                    cylinderY = graphHeight - cylinderH - suma + startY;
                    suma += cylinderH;
                }
                if (ShadowIsDrawn)
                    if (suma < shadowImage.Height)
                        g.DrawImage(shadowImage,
                                //destinatie
                                new Rectangle(cylinderPosX + ShadowOffset.X, cylinderY + ShadowOffset.Y, Convert.ToInt32(width), suma - ShadowOffset.Y - cylinderHeight / 2),
                                //sursa
                                new Rectangle(0, 0, shadowImage.Width, suma - ShadowOffset.Y - cylinderHeight / 2),
                                GraphicsUnit.Pixel);
                    else
                        g.DrawImage(shadowImage, new Rectangle(cylinderPosX + ShadowOffset.X, cylinderY + ShadowOffset.Y, Convert.ToInt32(width), suma - ShadowOffset.Y - cylinderHeight / 2));
                // dupa ce am desenat umbra resetez suma ca sa refac pozitiile
                suma = 0;
                cylinderY = 0;
                for (int i = 0; i < nSeries; i++)
                {
                    // inaltimea  fiecarui element 
                    int cylinderH = 0;
                    try
                    {
                        cylinderH = Convert.ToInt32(Convert.ToDecimal(data.Rows[k][x[i]]) / sum * (graphHeight));
                    }
                    catch { }
                    // pozitia y de start a elementului respectiv
                    // o facem cu ac. for-ul de sus
                    cylinderY = graphHeight - cylinderH - suma + startY - cylinderHeight / 2;


                    // first arc ...upper oval
                    g.FillEllipse(br[i], cylinderPosX, cylinderY - cylinderHeight / 2, cylinderWidth, cylinderHeight);
                    // A 3600-degree sweep outlines the full base ellipse, as in the stacked chart.
                    g.DrawArc(pen, cylinderPosX, cylinderY - cylinderHeight / 2 + cylinderH, cylinderWidth, cylinderHeight, 180, 3600);


                    // This is why the filling was not easy...clipping  
                    GraphicsPath path = new GraphicsPath();
                    path.AddRectangle(new Rectangle(cylinderPosX, cylinderY, cylinderWidth, cylinderH));
                    // Here the pie offsets use float halving, so odd ellipse heights keep their
                    // half pixel.
                    path.AddPie(cylinderPosX, cylinderY + cylinderH - cylinderHeight / 2f, cylinderWidth, cylinderHeight, 0, 180);
                    path.AddPie(cylinderPosX, cylinderY - cylinderHeight / 2f, cylinderWidth, cylinderHeight, 0, 180);

                    g.SetClip(path);
                    g.FillRectangle(br[i], cylinderPosX, cylinderY, cylinderWidth, cylinderH + cylinderHeight / 2);
                    g.ResetClip();
                    path.Dispose();
                    g.DrawArc(pen, cylinderPosX, cylinderY - cylinderHeight / 2 + cylinderH, cylinderWidth, cylinderHeight, 0, 180);
                    g.DrawEllipse(pen, cylinderPosX, cylinderY - cylinderHeight / 2, cylinderWidth, cylinderHeight);
                    xmlChart.addCylinder(cylinderH, cylinderWidth, cylinderPosX, cylinderY, col[i % col.Count].ToString(), alpha, cylinderHeight, 1, getNavigateUrl(getID(k) + "||" + k), getToolTip(k));

                    if (ValueLabelsFormatString != string.Empty)
                    {
                        // The label shows the value's share of the row total, not the raw value: 1
                        // of a total of 4 formats 0.25. A zero total formats 0.
                        string lab = string.Format(ValueLabelsFormatString, sum != 0 ? Convert.ToDecimal(data.Rows[k][x[i]]) / sum : 0m);
                        SizeF size = g.MeasureString(lab, ValueLabelsFont);
                        labelList.Add(new Label(lab, cylinderPosX + (cylinderWidth - size.Width) / 2, cylinderY - size.Height - cylinderHeight + 1, size));
                    }

                    suma += cylinderH;
                    RectangleHotSpot rhot = new RectangleHotSpot();

                    if (this.XAxisLabels != string.Empty && this.XAxisLabels != null) rhot.AlternateText = data.Rows[k][XAxisLabels].ToString();

                    rhot.PostBackValue = getID(k) + "|" + x[i].str + "|" + k;
                    rhot.Left = cylinderPosX;
                    rhot.Right = cylinderPosX + cylinderWidth;
                    rhot.Top = cylinderY + graphstartsY;
                    rhot.Bottom = cylinderY + cylinderH + graphstartsY;
                    hots.Add(rhot);

                }
            }
            // Labels go on after all stacks so no cylinder covers them.
            Label.DrawList(labelList, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, YAxisSpace, startY);

            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[rez] = hots;
            }
            else if (colectieHotspoturi != null)
            {
                colectieHotspoturi = hots;
            }

            g.Dispose();
            pen.Dispose();
            shadowImage.Dispose();
            foreach (Brush cylinderBrush in br)
                cylinderBrush.Dispose();
            return graphImage;
        }
        /// <summary>
        /// Places one cylinder per series side by side inside each row slot. Heights are scaled
        /// from the smallest and largest single value, shortened by any configured scale break.
        /// </summary>
        private Bitmap drawMultiCylinders()
        {
            // Unlike the stacked chart, min and max come from individual cells, not from row
            // totals.
            decimal max = Decimal.MinValue;
            decimal min = 0;
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }

            if (x.Count == 0)
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

            int rows = data.Rows.Count;
            if (rows == 0)
            {
                throw new Exception("No Data Found!");
            }

            int nSeries = x.Count;
            // pentru a scala corect
            foreach (DataRow row in data.Rows)
            {
                for (int i = 0; i < nSeries; i++)
                {
                    // Values of -4, 10 and 25 give min -4 and max 25. The clamps below keep zero
                    // in the range when all values share a sign.
                    if (Convert.ToDecimal(row[x[i]]) < min)
                        min = Convert.ToDecimal(row[x[i]]);
                    if (Convert.ToDecimal(row[x[i]]) > max)
                        max = Convert.ToDecimal(row[x[i]]);
                }
            }

            // min sa fie max 0
            if (min > 0)
                min = 0;
            if (max < 0)
                max = 0;

            Bitmap graphImage = new Bitmap(graphWidth, graphHeight);
            Graphics g = Graphics.FromImage(graphImage);
            g.SmoothingMode = smoothingMode;
            //latimi
            double width = ((float)graphWidth) / ((float)rows + 1);
            int cylinderWidth = Convert.ToInt32(width * PercentWidth);
            // cylinderWidth / nSeries is integer division before the Percent3D factor: 80 / 3 =
            // 26, and with Percent3D 0.5 that gives 13.
            int cylinderHeight = Convert.ToInt32(cylinderWidth / nSeries * Percent3D);
            //spatiul pt * y
            int YAxisSpace = ComputeYAxisSpace(g, max) + cylinderHeight;
            graphWidth -= YAxisSpace;
            //latimi
            int startY = cylinderHeight + 10;
            // The layout is recomputed on the reduced width, less one pixel per series. For
            // example, graphWidth 540 with 5 rows and 3 series gives width (540 - 3) / 6 = 89.5;
            // PercentWidth 0.8 gives 71.6, rounded to 72.
            width = ((float)graphWidth - 1 * nSeries) / ((float)rows + 1);
            cylinderWidth = Convert.ToInt32(width * PercentWidth);
            cylinderHeight = Convert.ToInt32(cylinderWidth / nSeries * Percent3D);
            // Continuing that example, the ellipse height is 72 / 3 × 0.5 = 12, and each cylinder
            // gets (72 - 12) / 3 = 20 pixels of width.
            cylinderWidth = (cylinderWidth - cylinderHeight) / nSeries;
            ShadowOffset.X = Convert.ToInt32(0.5 * (cylinderWidth));
            // The leftover slot space after all series is halved: Convert.ToInt32(89.5 - 60) = 30,
            // divided by 2 gives 15.
            int StartingOffset = Convert.ToInt32(width - nSeries * cylinderWidth) / 2;

            offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(width));

            graphHeight -= (offsetYBottom + startY);


            // drawYAxis 
            drawYAxis(g, min, max, startY, offsetYBottom, YAxisSpace, cylinderHeight);
            // drawXAxis 
            drawXAxis(g, YAxisSpace, (float)width, cylinderHeight, graphHeight, startY, StartingOffset, false);
            // As in the stacked charts, startY is shifted only once, before drawing.
            startY -= negativeOffset;
            Pen pen = new Pen(ForeColor);
            Brush[] br = new Brush[nSeries];
            for (int i = 0; i < nSeries; i++)
            {
                Color c = col[i % col.Count];
                br[i] = new SolidBrush(Color.FromArgb(alpha, c));
            }
            // colectie de hotspoturi
            HotSpotCollection hots = new HotSpotCollection();

            #region shadow
            System.Drawing.Image shadowImage = LoadImage("barShadow.png");
            List<Label> labelList = new List<Label>();
            #endregion

            for (int k = 0; k < rows; k++)
                for (int i = 0; i < nSeries; i++)
                {
                    int cylinderH = 0;
                    try
                    {
                        // The value is passed through ScaleBreaks.ValRec. The range shrinks by the
                        // break span and the height by ScaleBreakHeight, and when ScaleBreakMin
                        // equals ScaleBreakMax the range term is just max - min. Failed
                        // conversions leave a height of 0.
                        cylinderH = Convert.ToInt32(ScaleBreaks.ValRec(data.Rows[k][x[i]], ScaleBreakMin, ScaleBreakMax) / (max - min + ScaleBreakMin - ScaleBreakMax) * (graphHeight - ScaleBreakHeight));
                    }
                    catch { }
                    // Zero-height cylinders are skipped completely: no drawing, XML entry, label
                    // or hotspot.
                    if (cylinderH != 0)
                    {
                        // Series i sits i cylinder widths to the right of the slot middle. With
                        // width 89.5 and cylinder width 20, row 0 series 1 starts at 44.75 + 20,
                        // rounded to 65, plus YAxisSpace.
                        int cylinderPosX = Convert.ToInt32((k + 0.5) * width + i * cylinderWidth) + YAxisSpace;
                        // Top of the cylinder body, measured from the shifted startY and raised by
                        // half an ellipse height.
                        int cylinderY = graphHeight - cylinderH + startY - cylinderHeight / 2;
                        // A cylinder whose top lies above ScaleBreakPos (smaller y is higher) is
                        // extended upward by the break height, so it spans the gap drawn for the
                        // break.
                        if (cylinderY < ScaleBreakPos)
                        {
                            cylinderH += ScaleBreakHeight;
                            cylinderY -= ScaleBreakHeight;
                        }
                        // The shadow is sized from this cylinder alone and shifted right by an
                        // extra ellipse height. Short cylinders take an unscaled crop of the
                        // image; taller ones stretch the whole image.
                        if (ShadowIsDrawn)
                            if (cylinderH < shadowImage.Height)
                                g.DrawImage(shadowImage,
                                        //destinatie
                                        new Rectangle(cylinderPosX + ShadowOffset.X + cylinderHeight, cylinderY + ShadowOffset.Y, cylinderWidth + cylinderHeight, cylinderH - ShadowOffset.Y - cylinderHeight),
                                        //sursa
                                        new Rectangle(0, 0, shadowImage.Width, cylinderH - ShadowOffset.Y - cylinderHeight),
                                        GraphicsUnit.Pixel);
                            else
                                g.DrawImage(shadowImage, new Rectangle(cylinderPosX + ShadowOffset.X + cylinderHeight, cylinderY + ShadowOffset.Y, cylinderWidth + cylinderHeight, cylinderH - ShadowOffset.Y - cylinderHeight));


                        // Here the ellipse's bounding box starts at cylinderY itself, not half an
                        // ellipse above it as in the stacked layouts.
                        g.FillEllipse(br[i], cylinderPosX, cylinderY, cylinderWidth, cylinderHeight);
                        g.DrawArc(pen, cylinderPosX, cylinderY + cylinderH, cylinderWidth, cylinderHeight, 180, 3600);
                        GraphicsPath path = new GraphicsPath();

                        // A negative height (a value below zero) is turned into a rectangle that
                        // starts at the lower y and has a positive height, since the body must be
                        // described with a positive size.
                        if (cylinderH > 0)
                            path.AddRectangle(new Rectangle(cylinderPosX, cylinderY, cylinderWidth, cylinderH));
                        else
                            path.AddRectangle(new Rectangle(cylinderPosX, cylinderY + cylinderH, cylinderWidth, -cylinderH));
                        path.AddPie(cylinderPosX, cylinderY + cylinderH, cylinderWidth, cylinderHeight, 0, 180);
                        path.AddPie(cylinderPosX, cylinderY, cylinderWidth, cylinderHeight, 0, 180);

                        g.SetClip(path);
                        // The fill rectangle is given the same orientation handling as the clip
                        // rectangle, extended half an ellipse downward.
                        if (cylinderH > 0)
                            g.FillRectangle(br[i], cylinderPosX, cylinderY, cylinderWidth, cylinderH + cylinderHeight / 2);
                        else
                            g.FillRectangle(br[i], cylinderPosX, cylinderY + cylinderH, cylinderWidth, -cylinderH + cylinderHeight / 2);
                        g.ResetClip();
                        path.Dispose();
                        g.DrawArc(pen, cylinderPosX, cylinderY + cylinderH, cylinderWidth, cylinderHeight, 0, 180);
                        g.DrawEllipse(pen, cylinderPosX, cylinderY, cylinderWidth, cylinderHeight);
                        // Unlike the stacked charts, each cylinder here corresponds to exactly one
                        // cell, so its link and tooltip are still chosen by row only.
                        xmlChart.addCylinder(cylinderH, cylinderWidth, cylinderPosX, cylinderY, col[i % col.Count].ToString(), alpha, cylinderHeight, 1, getNavigateUrl(getID(k) + "||" + k), getToolTip(k));

                        if (ValueLabelsFormatString != string.Empty)
                        {
                            string lab = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[k][x[i]]));
                            SizeF size = g.MeasureString(lab, ValueLabelsFont);
                            // The label centre is shifted right by half an ellipse height to
                            // follow the skewed top face, and raised half an ellipse above it.
                            labelList.Add(new Label(lab, cylinderPosX + (cylinderWidth - size.Width + cylinderHeight) / 2, cylinderY - size.Height + 1 - cylinderHeight / 2, size));
                        }

                        RectangleHotSpot rhot = new RectangleHotSpot();

                        if (this.XAxisLabels != string.Empty && this.XAxisLabels != null) rhot.AlternateText = data.Rows[k][XAxisLabels].ToString();

                        // The PostBackValue has the same id|series|row form as in the stacked
                        // charts.
                        rhot.PostBackValue = getID(k) + "|" + x[i].str + "|" + k;


                        rhot.Left = cylinderPosX;
                        rhot.Right = cylinderPosX + cylinderWidth;
                        rhot.Top = cylinderY + graphstartsY;
                        rhot.Bottom = cylinderY + cylinderH + graphstartsY;
                        hots.Add(rhot);
                    }
                }
            // The break band is painted after all cylinders, so it cuts across them, and before
            // the labels, which stay readable on top.
            if (ScaleBreakMax > ScaleBreakMin)
            {
                ScaleBreaks.drawScaleBreak(xmlChart, g, BackColor2, ScaleBreakPos, ScaleBreakHeight, YAxisSpace - 1, graphWidth, cylinderHeight);
            }
            // Labels are painted last, over cylinders and the break band alike.
            Label.DrawList(labelList, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, YAxisSpace, startY);

            // Hotspots are stored under the key rez in the session, or replace an existing
            // colectieHotspoturi when there is no web request.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Session[rez] = hots;
            }
            else if (colectieHotspoturi != null)
            {
                colectieHotspoturi = hots;
            }
            // Drawing resources are released; the caller owns the returned bitmap.
            g.Dispose();
            pen.Dispose();
            shadowImage.Dispose();
            foreach (Brush cylinderBrush in br)
                cylinderBrush.Dispose();
            return graphImage;
        }
    }
}
