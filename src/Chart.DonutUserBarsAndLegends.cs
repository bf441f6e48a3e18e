/*
 * Renders a donut chart and a bar chart built from a user-supplied picture into bitmaps, plus
 * three kinds of legend bitmaps, with helpers for finding an image encoder and choosing a y-axis
 * step. Both chart methods check the data source, the series list and the row count, draw with
 * GDI+, and record each shape in xmlChart as they go. Value labels are gathered into a list and
 * drawn at the end through Label.DrawList, so they sit above everything else. Each legend method
 * first measures its longest text on a throwaway 10x10 bitmap, then sizes the real bitmap from
 * that measurement. The bar method shrinks the graphWidth and graphHeight fields and sets
 * offsetYBottom and ShadowOffset.X, so later code that reads these fields sees the reduced values.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Image = System.Drawing.Image;
namespace ChartControl
{
    public partial class Chart
    {
        #region Metode Pie, Donught, Line, Bar

        /// <summary>
        /// Draws a donut for the first series: the slices are filled, then a light overlay goes on
        /// top, then the centre circle is filled with the back colour to leave a ring of thickness
        /// d/4.
        /// </summary>
        private Bitmap drawDonought()
        {
            Double sum = 0;
            //verify if all validations required for building graph hold
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int nrElementsDS = data.Rows.Count;
            if (nrElementsDS == 0)
            {
                throw new Exception("No Data Found!");
            }
            // A null in the first series column stops drawing with an error. Only positive values
            // are added to the sum, which the slice arcs are later measured against.
            foreach (DataRow r in data.Rows)
            {
                if (r[x[0]] == DBNull.Value)
                {
                    throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                }
                if (Convert.ToDouble(r[x[0]]) > 0)
                    sum += Convert.ToDouble(r[x[0]]);
            }
            Bitmap img = new Bitmap(graphWidth, graphHeight);
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;
            gr.FillRectangle(new SolidBrush(this.BackColor), 0, 0, graphWidth, graphHeight);
            // The background rectangle is recorded under the Background phase before the phase is
            // switched, so the XML copy keeps the same layering as the bitmap.
            xmlChart.CurrentPhase = Phase.Background;
            xmlChart.addBar(graphHeight, graphWidth, 0, 0, new ColorItem(this.BackColor).ToString(), 255, 0, 0, "", "");
            xmlChart.CurrentPhase = Phase.Ellements;
            Pen p = new Pen(Color.Black);
            // The donut fills the shorter side less 10 pixels and is centred. For a 400x300 image,
            // d is 290, left is 55 and y is 5.
            int d = Math.Min(graphWidth, graphHeight) - 10;
            int left = (graphWidth - d) / 2;
            int y = (graphHeight - d) / 2;
            float offset = 0;
            Image imgPieLight = LoadImage("pieLight" + effect + ".png");
            Image imgDonoughtShadow = LoadImage("donoughtShadow.png");
            // The shadow is drawn before the slices so they cover all of it except the part
            // shifted past their edge. It is drawn d+10 wide to match the slightly larger shadow
            // picture.
            if (ShadowIsDrawn)
                gr.DrawImage(imgDonoughtShadow, new Rectangle(left + ShadowOffset.X, y - ShadowOffset.Y, d + 10, d + 10),
                    new Rectangle(0, 0, imgDonoughtShadow.Width, imgDonoughtShadow.Height),
                    GraphicsUnit.Pixel);

            List<Label> labelList = new List<Label>();
            for (int i = 0; i < nrElementsDS; i++)
            {
                // Each slice gets its share of 360 degrees. Values 1 and 3 give a sum of 4 and
                // arcs of 90 and 270. A value of 0 or less, left out of the sum, gets no arc, so
                // none sweeps backwards and a zero sum divides nothing.
                double value = Convert.ToDouble(data.Rows[i][x[0]]);
                float arc = value > 0 ? (float)(value / sum * 360) : 0;

                // Colours repeat with i % col.Count, so five rows with three colours reuse the
                // first two colours.
                gr.FillPie(new SolidBrush(col[i % col.Count]), left, y, d, d, offset, arc);
                gr.DrawPie(p, left, y, d, d, offset, arc);
                // The XML angles are the GDI+ angles negated and shifted by 90 degrees. A first
                // slice with offset 0 and arc 90 gives 0 to 90. The outer radius is d/2 and the
                // inner one d/4, matching the hole cut below.
                xmlChart.AddDonut(-offset - arc + 90, -offset + 90, d / 2, d / 4, left + d / 2, y + d / 2, col[i % col.Count], alpha, getNavigateUrl(getID(i) + "||" + i), 1, false, this.getToolTip(i));

                // The label value is the slice's fraction arc/360, so a format such as {0:P0} on
                // an arc of 90 shows 25%.
                if (ValueLabelsFormatString != null && ValueLabelsFormatString != string.Empty)
                {
                    string valueLabel = string.Format(ValueLabelsFormatString, arc / 360);
                    SizeF labelSize = gr.MeasureString(valueLabel, ValueLabelsFont);
                    // Labels are placed at radius 3d/8, halfway between the hole edge d/4 and the
                    // rim d/2, on the angle through the middle of the slice.
                    int labelX = Convert.ToInt32(left + d / 2 + (3 * d / 8) * Math.Cos((offset + arc / 2) * Math.PI / 180));
                    int labelY = Convert.ToInt32(y + d / 2 + (3 * d / 8) * Math.Sin((offset + arc / 2) * Math.PI / 180));
                    labelList.Add(new Label(valueLabel, labelX - labelSize.Width / 2, labelY - labelSize.Height / 2 + 1, labelSize));//pos+w/2-wt/2
                }
                // Each slice starts where the previous one ended, so the arcs add up to 360 when
                // the sum is positive.
                offset += arc;
            }
            // The light overlay is stretched over the whole disc after all slices exist, so it
            // shades them evenly.
            gr.DrawImage(imgPieLight, new Rectangle(left, y, d, d),
                new Rectangle(0, 0, imgPieLight.Width, imgPieLight.Height),
                GraphicsUnit.Pixel);

            //draw donought center
            GraphicsPath path = new GraphicsPath();
            // Clipping to the centre circle lets the back-colour fill and the second shadow pass
            // touch only the hole, leaving the ring untouched.
            path.AddEllipse(left + d / 4, y + d / 4, d / 2, d / 2);
            gr.SetClip(path);
            gr.FillEllipse(new SolidBrush(this.BackColor), left + d / 4, y + d / 4, d / 2, d / 2);

            if (ShadowIsDrawn)
                gr.DrawImage(imgDonoughtShadow, new Rectangle(left + ShadowOffset.X, y - ShadowOffset.Y, d + 10, d + 10),
                    new Rectangle(0, 0, imgDonoughtShadow.Width, imgDonoughtShadow.Height),
                    GraphicsUnit.Pixel);

            // restore clipping region            
            gr.ResetClip();
            // The hole outline is drawn after the clip is reset, because its stroke lies partly
            // outside the clipped circle.
            gr.DrawEllipse(p, left + d / 4, y + d / 4, d / 2, d / 2);

            //drawValueLabels
            Label.DrawList(labelList, gr, ValueLabelsFont, Brushes.Black, this.graphWidth, this.graphHeight, 0, 0);
            // Only the graphics, pen, path and loaded pictures are released here. The bitmap is
            // returned to the caller, which owns it.
            gr.Dispose();
            p.Dispose();
            path.Dispose();
            imgPieLight.Dispose();
            imgDonoughtShadow.Dispose();
            return img;
        }

        /// <summary>
        /// Draws one bar per row of the first series, each filled with a cropped part of a user
        /// picture, and records clickable rectangles for the bars.
        /// </summary>
        private Bitmap drawUserDrawnBars()
        {
            Decimal minim = Decimal.MaxValue, maxim = Decimal.MinValue;
            //verify if all validations required for building graph hold
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            if (x.Count == 0)
            {
                throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
            }
            int nrElementsDS = data.Rows.Count;
            if (nrElementsDS == 0)
            {
                throw new Exception("No Data Found!");
            }
            
            foreach (DataRow r in data.Rows)
            {
                if (r[x[0]] == DBNull.Value)
                {
                    throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                }
                // Minimum and maximum are found over every row so the axis can span the full range
                // of values.
                if (Convert.ToDecimal(r[x[0]]) < minim)
                    minim = Convert.ToDecimal(r[x[0]]);
                if (Convert.ToDecimal(r[x[0]]) > maxim)
                    maxim = Convert.ToDecimal(r[x[0]]);
            }
            // If every value is positive, the axis still starts at zero, and if every value is
            // negative, it still ends at zero.
            if (minim > 0)
                minim = 0;
            if (maxim < 0)
                maxim = 0;

            Bitmap img = new Bitmap(graphWidth, graphHeight);
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;
            //determine the yaxis space
            int yAxisSpace = this.ComputeYAxisSpace(gr, maxim);
            // The field itself is reduced by the y-axis width, so it stays smaller after this
            // call.
            this.graphWidth = this.graphWidth - yAxisSpace;

            // The width is split into one more slot than there are rows, which leaves half a slot
            // of margin at each end. A width of 500 with 4 rows gives slots of 100.
            double period = graphWidth / (nrElementsDS + 1f);
            //determine the xaxis space
            offsetYBottom = this.ComputeXAxisSpace(gr, Convert.ToInt32(period));

            //update the size of the graph
            graphHeight = graphHeight - offsetYBottom - 10;

            //determine the size of the bar
            int barWidth = Convert.ToInt32(period * PercentWidth);
            // Vspace is half the gap left in a slot after the bar takes its PercentWidth share.
            int Vspace = Convert.ToInt32(period - barWidth) / 2;
            
            //draw Axises
            this.drawYAxis(gr, minim, maxim, 10, offsetYBottom, yAxisSpace, 0);
            this.drawXAxis(gr, yAxisSpace, (float)period, 0, graphHeight, 10, Vspace, false);
            // The shadow is shifted right by half the bar width, through the shared ShadowOffset
            // field.
            ShadowOffset.X = Convert.ToInt32(0.5 * barWidth);
            SolidBrush br = new SolidBrush(Color.FromArgb(alpha, col[0]));//tranparenta
            HotSpotCollection HC = new HotSpotCollection();

            // A picture set in code is used first, then a file path. With neither, the bitmap is
            // returned with axes only, with no bars, no labels and no hotspots.
            Image userimg;
            if (this.WinUserImage != null)
                userimg = WinUserImage as Image;
            else if (userImagePath != string.Empty)
            {
                try
                {
                    userimg = System.Drawing.Image.FromFile(userImagePath);
                }
                catch
                {
                    // Any failure while reading the file is reported as this single error, and the
                    // original cause is lost.
                    throw new Exception("ERROR: No Image file specified for this type of chart!");
                }
            }
            else
            {
                return img;
            }

            Image imgBarShadow = LoadImage("barShadow.png");
            List<Label> labelList = new List<Label>();
            for (int i = 0; i < nrElementsDS; i++)
            {
                int hgt = 0;
                try{
                    // A bar's height is its value's share of the axis range times the plot height.
                    // With values -5 to 15 and height 200, a value of 10 gives 100. If every value
                    // is 0 the range is 0, the division throws, and the bar height stays 0.
                    hgt = Convert.ToInt32(Convert.ToDecimal(data.Rows[i][x[0]]) / (maxim - minim) * graphHeight);
                }catch{}
                //compute graph dimensions
                int xx = Convert.ToInt32((i + .5) * period) + yAxisSpace;
                // The top edge sits 10 pixels below the image top, the margin passed to the axis
                // drawing. For a bar shorter than the shadow picture, the shadow is cut from the
                // picture's top rows instead of being squashed; taller bars stretch the whole
                // shadow.
                int yy = graphHeight-hgt+10;
                

                //draw bar shadow image
                if (ShadowIsDrawn)
                    if (hgt < imgBarShadow.Height)
                        gr.DrawImage(imgBarShadow, new Rectangle(xx + ShadowOffset.X, yy + ShadowOffset.Y,
                            barWidth, hgt - ShadowOffset.Y),
                            new Rectangle(0, 0, imgBarShadow.Width, hgt - ShadowOffset.Y),
                            GraphicsUnit.Pixel);
                    else
                        gr.DrawImage(imgBarShadow, new Rectangle(xx + ShadowOffset.X, yy + ShadowOffset.Y,
                            barWidth, hgt - ShadowOffset.Y));

                //determine the height of the chart in the case of a custom visualization image
                int heightCustom = Convert.ToInt32(userimg.Width / (float)barWidth * hgt);
                
                // The source height keeps the picture's proportions at the bar width. A picture
                // 100 wide on a 50-wide bar of height 80 needs 160 source rows. The value is
                // capped at the picture height, beyond which the picture is stretched instead.
                if (heightCustom > userimg.Height)
                    heightCustom = userimg.Height;
                gr.DrawImage(userimg,
                    new Rectangle(xx, yy, barWidth, hgt),
                    new Rectangle(0, 0, userimg.Width, heightCustom),
                    GraphicsUnit.Pixel);
                // The XML bar is only written when a chart data control is set, and that control
                // is read as a ChartCustomControl for its picture.
                if (chartDataControl != null)
                {
                    
                        xmlChart.addUserBar(hgt, barWidth, xx, yy, col[0].ToString(), 255, (chartDataControl as ChartCustomControl).UserImage, 0, getNavigateUrl(getID(i) + "||" + i));
                }
                if (ValueLabelsFormatString != string.Empty)
                {
                    string valueLabel = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[0]]));
                    SizeF labelSize = gr.MeasureString(valueLabel, ValueLabelsFont);
                    // The label is centred over the bar and placed just above its top.
                    labelList.Add(new Label(valueLabel, xx + (barWidth - labelSize.Width) / 2, yy - labelSize.Height + 1, labelSize));
                }

                RectangleHotSpot hotSpot = new RectangleHotSpot();
                // The hover text comes from the row's XAxisLabels column when that column name is
                // set.
                if (XAxisLabels != string.Empty && XAxisLabels != null)//hostpot
                {
                    hotSpot.AlternateText = data.Rows[i][XAxisLabels].ToString();//hoverText
                }
                // The postback value uses the same "id||index" form as the navigate URL passed to
                // the XML, so a click can be matched to a row.
                hotSpot.PostBackValue = getID(i) + "||" + i;//postBackvalue

                hotSpot.Left = xx;
                hotSpot.Right = xx + barWidth;
                // The hotspot's vertical position is shifted by graphstartsY, so it lines up with
                // where the bitmap is finally placed.
                hotSpot.Top = yy + graphstartsY;
                hotSpot.Bottom = yy + hgt + graphstartsY;
                HC.Add(hotSpot);
            }
            //draw value labels
            Label.DrawList(labelList, gr, ValueLabelsFont, Brushes.Black, this.graphWidth, this.graphHeight, yAxisSpace, 10);
            // A picture read from its file here is released, so the file is not kept locked.
            if (this.WinUserImage == null)
                userimg.Dispose();
            //saving a collection of  clickable areas
            if (HttpContext.Current != null)
                HttpContext.Current.Session[rez] = HC;
            else
                if (colectieHotspoturi != null)
                    colectieHotspoturi = HC;
            return img;
        }
        #endregion
        #region  Metode pentru Legende
        /// <summary>
        /// Builds a one-column legend from LegendLabels: a coloured square and a text line for each
        /// item, each also recorded in xmlChart.
        /// </summary>
        private Bitmap drawMultiLegend()
        {
            //inaltimea si orgonizarea textului se va face dupa cel mai lung text, pe mai multe linii dupa nevoie
            List<LegendItem> elem = LegendLabels;
            int length = elem.Count;
            int maxim = 0;
            int ind = 0;
            // The longest label by character count is the one measured, and its size sets both the
            // square side and the column width.
            for (int i = 0; i < length; i++)
            {
                if (elem[i].str.Length > maxim)
                {
                    maxim = elem[i].str.Length;
                    ind = i;
                }
            }
            Bitmap img = new Bitmap(10, 10);
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;
            Font fnt = LegendFont;
            Pen p = new Pen(Color.Black, 2);
            SizeF proportion = gr.MeasureString(elem[ind], fnt);
            int sqwidth = Convert.ToInt32(proportion.Height);
            gr.Dispose();
            img.Dispose();
            // The final size is 5 margin + square + 10 + text width, and for each item one text
            // height plus 5, plus 5 at the bottom.
            img = new Bitmap(15 + sqwidth + Convert.ToInt32(proportion.Width), Convert.ToInt32(length * (proportion.Height + 5) + 5));
            gr = Graphics.FromImage(img);
            Brush br = new SolidBrush(Color.Black);
            // The XML legend is placed against the right edge of the chart with a 5-pixel margin.
            xmlChart.OffsetX = graphWidth - img.Width - 5;
            for (int i = 0; i < length; i++)
            {
                // Items are one text height plus 5 apart. With a height of 14, the rows start at
                // 5, 24 and 43.
                gr.FillRectangle(new SolidBrush(col[i % col.Count]), 5, 5 + i * (proportion.Height + 5), sqwidth, sqwidth);
                gr.DrawRectangle(p, 5, 5 + i * (proportion.Height + 5), sqwidth, sqwidth);
               
                gr.DrawString(elem[i], fnt, br, 10 + sqwidth, 5 + i * (proportion.Height + 5));
                // Each square in the XML copy carries the item's hint, so a hover on it can show
                // the hint text.
                xmlChart.addBar(sqwidth, sqwidth, 5, (int)(5 + i * (proportion.Height + 5)), new ColorItem(col[i % col.Count]).ToString(), 255, 0, 2, string.Empty, elem[i].hint);
                xmlChart.AddLabel(elem[i], 10 + sqwidth, 5 + i * (proportion.Height + 5), 0, fnt, false);
            }
            gr.Dispose();
            p.Dispose();
            br.Dispose();
            return img;
        }

        /// <summary>
        /// Builds a legend with one entry per data row, labelled by formatting the XAxisLabels
        /// column, and wraps entries into several columns when they do not fit the chart height.
        /// </summary>
        private Bitmap drawPieLegend()
        {
            int nrElementsDS = data.Rows.Count;
            //inaltimea si orgonizarea textului se va face dupa cel mai lung text, pe mai multe linii dupa nevoie
            int maxim = 0;
            int ind = 0;
            for (int i = 0; i < nrElementsDS; i++)
            {
                // Labels are compared by formatted character count, not by measured width.
                if (string.Format(LabelsFormatString, data.Rows[i][XAxisLabels]).Length > maxim)
                {
                    maxim = string.Format(LabelsFormatString, data.Rows[i][XAxisLabels]).Length;
                    ind = i;
                }
            }
            Bitmap img = new Bitmap(10, 10);//default
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;
            Font fnt = LegendFont;
            Pen p = new Pen(Color.Black, 2);
            SizeF proportion = gr.MeasureString(string.Format(LabelsFormatString, data.Rows[ind][XAxisLabels]), fnt);
            int sqwidth = Convert.ToInt32(proportion.Height);
            // Rows are how many entries fit in the chart height less 20. With height 300 and
            // squares of 15, that is 280 / 20 = 14 rows, so 30 entries need 3 columns.
            int rows = Convert.ToInt32((this.graphHeight - 20) / (sqwidth + 5));
            int columns = Convert.ToInt32(Math.Ceiling(nrElementsDS / (float)(rows)));
            int colWidth = Convert.ToInt32(15 + sqwidth + proportion.Width);

            gr.Dispose();
            img.Dispose();
            // The bitmap is as tall as a full column even when there are fewer entries than rows.
            img = new Bitmap(colWidth * columns, Convert.ToInt32(rows * (proportion.Height + 5) + 5));
            gr = Graphics.FromImage(img);

            xmlChart.OffsetX = graphWidth - img.Width - 5;

            Brush br = new SolidBrush(Color.Black);
            int crtCol = 0;
            for (int i = 0; i < nrElementsDS; i++)
            {
                // A new column starts every rows entries, and i % rows gives the position within
                // the column.
                if (i % rows == 0 && i > 0) crtCol++;

                gr.FillRectangle(new SolidBrush(col[i % col.Count]), 5 + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5), sqwidth, sqwidth);
                // The XML square keeps the palette colour's own alpha, unlike the multi legend,
                // which records 255.
                xmlChart.addBar(sqwidth, sqwidth, 5 + crtCol * colWidth, (int)(5 + (i % rows) * (proportion.Height + 5)), col[i % col.Count].ToString(), col[i % col.Count].color.A, 0, 1, string.Empty, "");
                gr.DrawRectangle(p, 5 + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5), sqwidth, sqwidth);
                string yAxlabel = string.Format(LabelsFormatString, data.Rows[i][XAxisLabels]);

                gr.DrawString(yAxlabel, fnt, br, 10 + sqwidth + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5));
                xmlChart.AddLabel(yAxlabel, 10 + sqwidth + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5), 0, fnt, false);
            }

            gr.Dispose();
            p.Dispose();
            br.Dispose();
            return img;
        }

        /// <summary>
        /// Builds a legend from the distinct values of the IDCategory column, in order of first
        /// appearance, laid out in columns like the pie legend.
        /// </summary>
        private Bitmap drawCategoryLegend()
        {
            List<string> values = new List<string>();
            int nrElementsDS = data.Rows.Count;
            //inaltimea si orgonizarea textului se va face dupa cel mai lung text, pe mai multe linii dupa nevoie
            int maxim = 0;
            int ind = 0;
            for (int i = 0; i < nrElementsDS; i++)
            {
                // Duplicates are skipped, and only the first row of each category is checked for
                // the longest text.
                if (!values.Contains(data.Rows[i][IDCategory].ToString()))
                {
                    values.Add(data.Rows[i][IDCategory].ToString());
                    if (data.Rows[i][IDCategory].ToString().Length > maxim)
                    {
                        maxim = data.Rows[i][IDCategory].ToString().Length;
                        ind = i;
                    }
                }
            }

            int length = values.Count;
            Bitmap img = new Bitmap(10, 10);//default
            Graphics gr = Graphics.FromImage(img);
            gr.SmoothingMode = smoothingMode;
            Font fnt = LegendFont;
            Pen p = new Pen(Color.Black, 2);//pen culoare; 
            SizeF proportion = gr.MeasureString(data.Rows[ind][IDCategory].ToString(), fnt);//masurez lungimea unui text

            int sqwidth = Convert.ToInt32(proportion.Height);
            // The number of rows and columns comes from the chart height, computed the same way as
            // in the pie legend.
            int rows = Convert.ToInt32((this.graphHeight - 20) / (sqwidth + 5));
            int columns = Convert.ToInt32(Math.Ceiling(length / (float)(rows)));
            int colWidth = Convert.ToInt32(15 + sqwidth + proportion.Width);
            gr.Dispose();
            img.Dispose();
            img = new Bitmap(colWidth * columns, Convert.ToInt32(rows * (proportion.Height + 5) + 5));
            gr = Graphics.FromImage(img);
            Brush br = new SolidBrush(Color.Black);
            int crtCol = 0;

            for (int i = 0; i < length; i++)
            {
                if (i % rows == 0 && i > 0) crtCol++;
                // Coloured squares are used unless point pictures exist and the chart type is 31
                // or higher. In that case, the pictures are used in turn and each file is opened
                // and released for its own entry.
                if (pointImagesReal.Count == 0 || this.type < 31)
                {
                    gr.FillRectangle(new SolidBrush(col[i % col.Count]), 5 + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5), sqwidth, sqwidth);
                    gr.DrawRectangle(p, 5 + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5), sqwidth, sqwidth);
                }
                else
                {
                    using (Image pointImage = Image.FromFile(pointImagesReal[i % pointImagesReal.Count]))
                        gr.DrawImage(pointImage,
                            new Rectangle(5 + crtCol * colWidth, 5 + (i % rows) * (Convert.ToInt32(proportion.Height) + 5), sqwidth, sqwidth));
                }

                // Category labels are drawn only on the bitmap, and no XML entries are added.
                gr.DrawString(values[i], fnt, br, 10 + sqwidth + crtCol * colWidth, 5 + (i % rows) * (proportion.Height + 5));
            }
            gr.Dispose();
            p.Dispose();
            br.Dispose();
            return img;

        }
        #endregion

        #region metode diverse
        // WE'LL NEED THIS METHOD TO RETRIEVE THE ENCODER
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            // Searches the installed encoders in order and returns the first whose MIME type
            // matches exactly, or null when none matches.
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        //determine the number of units from Yaxis by a random Interval and Distance.
        //Tries to respect the max distance between two units by dividing by 1 or increasing to next pow of 10/2/5
        private int determineYInterval(decimal Interval, decimal heightAxa, int maxSpace)
        {
            // A zero interval returns 0 at once, since the loop could not grow the spacing.
            if (Interval == 0)
                return 0;
            // Multiplying in turn by 2, 2.5 and 2 steps the unit through 1, 2, 5, 10, 20, 50, 100
            // and so on.
            decimal[] vals = { 2, 2.5M, 2 };//ratio
            int start = 0;
            decimal val = 1;
            decimal verVal = -1;
            bool ok = false;
            
            while (!ok)
            {
                // verVal is the pixel distance between marks when each mark is val units. For an
                // interval of 1000, a height of 200 and a minimum of 30, val climbs to 200, where
                // the spacing is 40, and 200 is returned.
                verVal = heightAxa / (Interval / val);
                if (verVal < maxSpace)
                {
                    val = val * vals[start % 3];
                    start++;
                }
                else
                    ok = true;
            }
            return Convert.ToInt32(val);
        }
        #endregion
    }
}
