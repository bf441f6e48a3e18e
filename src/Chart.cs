using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections.Generic;

namespace ChartControl
{
    [Serializable]
    public partial class Chart
    {
        public DataTable data; //datasource
        public int width; 	//width of the generated chart. Default=600
        public int height;	//height of the generated chart. Default=500
        public bool ShowRegressionEquations; // display the equation of the regression line next to that line
        public int effect; //the current effect used. Valid values: 0 (shiny), 1 (some reflection), 2 (noflection) Any other value , for instance -1 will draw without effect
        public int type; //type of chart. 0: bar chart, 1: pie chart, 2: 3D Bar chart, 3: donught chart
        internal object pointImageList;

        public decimal ScaleBreakMaxV = 0; /* The value at which aife the table to be cut */
        public decimal ScaleBreakMinV = 0; /* The value at which to begin the new part of the table */
        private decimal ScaleBreakMax = 0; /* The value at which aife the table to be cut */
        private decimal ScaleBreakMin = 0; /* The value at which to begin the new part of the table */
        private int ScaleBreakHeight = 0; /* The size in pixels of the interval between the two parts of the cut table */

        public string radacina; 	//a string variable used for the name of the generated 
        private const int whiteTransparency = 200; //the transparency of the license text
        private int graphWidth; 	//part of width used for graph; the rest will be used to generate pictogram
        private int graphHeight; 	//part of height used for graph; the rest will be used for captions
        private int offsetYBottom;//space kept at bottom of chart for X axis
        private int graphstartsY;
        private string rez;
        internal static string licenta; // licence number
        internal object colectieHotspoturi;
       	internal object WinUserImage; // user drawn image used for XGraph and XPie
       	internal bool windowsControl;
       	internal object chartDataControl;
        private int negativeOffset;
       	private XmlChart xmlChart;
 
        /// <summary>
        /// A method that saves the generated bitmap and returns the path that points to the bitmap. It adds the proper suffix(file timestamp) to the name of the generated jpeg image
        /// </summary>
        /// <returns>The sourse of the generated picture. Typically is on the view state of the ImageButton or as an attribute for the Image Control</returns>
        public string saveImage(out string fullPath)
        {
            // fullPath stays empty when the chart is saved as XML, since only the JPEG branch sets
            // it.
            fullPath = string.Empty;
            deleteImages(false);

            long ticks = DateTime.Now.Ticks;
            // rez must be set before draw() runs, because the chart methods store their hotspot
            // collection in the Session under this.rez.
            rez = ImageFolder + "/" + ticks + ".jpeg";
            string path = getFullPath(ticks + ".jpeg");
            // draw() builds a fresh xmlChart, so the XML branch below must come after it.
            Bitmap bitmap = draw();

            // XML output happens only for web pages with a current HttpContext; Windows forms
            // always get a JPEG.
            if (!windowsControl && flash.UseFlash && System.Web.HttpContext.Current != null)
            {
                rez = ImageFolder + "/" + ticks + ".xml";
                path = getFullPath(ticks + ".xml");
                xmlChart.SaveChart(path);
                xmlChart = null;
                bitmap.Dispose();
                return rez;
            }

            ImageCodecInfo codecInfo = GetEncoderInfo("image/jpeg");
            Encoder encoder = Encoder.Quality;
		
            EncoderParameters encoderParameters = new EncoderParameters(1);
            // The Quality parameter takes a long; 100 asks for the least compression.
            EncoderParameter encoderParameter = new EncoderParameter(encoder, 100L);
            encoderParameters.Param[0] = encoderParameter;
			
            // save the image
            try
            {
                string folder = Path.GetDirectoryName(path);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                } 
            }
            catch (Exception ex)
            {
                // Only directory creation is wrapped here. The original message is kept, but the
                // original exception is not.
                throw new Exception("Cannot save chart image in temporary folder. " + ex.Message + " Make sure that the folder exists and that it has write permissions.");
            }

            bitmap.Save(path, codecInfo, encoderParameters);
            bitmap.Dispose();
            fullPath = path;
            return rez;
		}//saveImage function
        /// <summary>
        /// a method that generates the bitmap
        /// </summary>
        /// <returns>generated bitmap</returns>
        public Bitmap draw()
        {
            // Only zero is replaced by the default; other values go straight to the Bitmap
            // constructor.
            if (width == 0) width = 600;
            if (height == 0) height = 500;

            // drawBars and drawCylinders overwrite ShadowOffset.X with half the bar width, so the
            // offset is restored here from the real values on every draw.
            ShadowOffset.Y = realShadowOffsetY;
            ShadowOffset.X = realShadowOffsetX;
			
            // The break applies only to chart types that support it and only when max > min.
            // Otherwise all three break values are zeroed, so later checks of ScaleBreakMax >
            // ScaleBreakMin fail and the height formula drops the break terms.
            if(ScaleBreaks.UsesScaleBreaks(type) && ScaleBreakMaxV > ScaleBreakMinV) {
                ScaleBreakMax = ScaleBreakMaxV;
                ScaleBreakMin = ScaleBreakMinV;
                ScaleBreakHeight = ScaleBreakHeightV;
            } else {
                ScaleBreakMax = ScaleBreakMin = ScaleBreakHeight = 0;
            }

            Bitmap bitmap = new Bitmap(width, height);

            xmlChart = new XmlChart(this.flash);

            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = this.smoothingMode;

            Brush blackBrush = new SolidBrush(Color.Black);
	        //draw background
            graphics.FillRectangle(new SolidBrush(this.BackColor2), -5, -5, width+10, height+10); 
            // The background extends 5 px past each edge and is also recorded in the XML as the
            // first bar.
            xmlChart.addBar(height + 10, width + 10, -5, -5, new ColorItem(this.BackColor2).ToString(), this.BackColor2.A, 0, 0 ,string.Empty,null);
            //draw title
            SizeF sizeTitle = graphics.MeasureString(Title, TitleFont);
            graphics.DrawString(Title, TitleFont, blackBrush, (width-sizeTitle.Width)/2, 10);
            xmlChart.AddLabel(Title, (width - sizeTitle.Width) / 2 , 10, 0, TitleFont, false);
            // The 20 px is the 10 px title offset plus 10 px below it. For example, 500 - 20 - 18
            // gives 462.
            graphHeight = Convert.ToInt32(height-20-sizeTitle.Height);
            graphWidth = width;
			
            //check for various types of charts
            Bitmap legend = new Bitmap(1, 1);
            try
            {
                 xmlChart.CurrentPhase = Phase.Legend;
                 xmlChart.OffsetY = Convert.ToInt32(20 + sizeTitle.Height);
                 if (type == 4 || type == 6 || type == 7 || type == 8 || type == 9 || type == 10 || type == 11
                    || type == 15 || type == 21 || type == 22 || type == 23 || type == 24 || type == 25 || type == 26
                    || type == 27 || type == 28 || type == 33 || type == 34 || type == 35 || type == 37 || type == 38) legend = drawMultiLegend();
                    //draw2 captions for multi-type charts
                if (type == 1 || type == 3 || type == 13 || type == 17 || type == 29 || type == 30)
                    if (XAxisLabels != string.Empty) legend = drawPieLegend();
                // draw captions for pie chart or donught chart
                if (type == 31 || type == 16)
                    if (IDCategory != string.Empty) legend = drawCategoryLegend();
                // draw captions for category chart or maps
            }
            catch
            {
            }

            //prepare the part of width and height to use for drawing chart
            graphWidth = width - 10 - legend.Width;
            // The plot size is captured now because the chart methods below shrink graphHeight and
            // graphWidth for axes and margins. The final DrawImage needs the original size.
            int plotHeight = graphHeight;
            int plotWidth = graphWidth;

            graphstartsY = Convert.ToInt32(20 + sizeTitle.Height);
            // XML coordinates of chart items are made relative to where b is drawn, at (3,
            // graphstartsY).
            xmlChart.OffsetY = graphstartsY;
            xmlChart.OffsetX = 3;

            Bitmap b;
            
            // Types that get a legend above must match the cases here. Unknown types fall back to
            // a bar chart.
            switch (type)
            {
                //check type of charts - actually type of output to image
                case 0: b = drawBars(); break; //bar chart                   
                case 1: b = drawPie(); break; //pie-chart
                case 2: b = drawBars3D(); break; //3D Bars chart
                case 3: b = drawDonought(); break; //Donought chart
                case 4: b = drawMultiBars(); break; //2D multi bar charts
                case 5: b = drawLine(); break; //line chart
                case 6: b = drawMultiLine(); break; //multi line chart                   
                case 7: b = drawStackedBars(); break; //stacked bar charts
                case 8: b = drawStackedBarsFull(); break; //full stacked bar chart                   
                case 9: b = drawStackedBars3D(); break; //3D Stacked bar charts
                case 10: b = drawStackedBars3DFull(); break; //3D full stacked bar charts
                case 11: b = drawMultiBars3D(); break; //3D multi bar charts
                case 12: b = drawCylinders(); break ; //cyliners chart
                case 13: b = draw3DExplodedPieOrDonauht(0, 0); break; //3D piechart
                case 14: b = drawSurface(); break ; //surface chart
                case 15: b = drawMultiSurface(); break; //multi surface charts
                case 16: b = DrawMap(); break; //map 
                case 17: b = drawExplodedPie(); break; // exploded pie chart
                case 18: b = drawRadar(false); break; //radar chart, no cuts
                case 19: b = drawRadar(true); break ; //radar chart, with cuts
                case 20: b = drawUserDrawnBars(); break; // bars drawn with user color
                case 21: b = drawMultiRadar(false); break; // mutli radar chart, no cuts
                case 22: b = drawMultiRadar(true); break; // mutli radar chart, with cuts
                case 23: b = drawStackedRadar(false); break; // stacked radar chart, no cuts
                case 24: b = drawStackedRadar(true); break; // stacked radar chart, with cuts
                case 25: b = drawStackedSurface(); break; // stacked surface chart
                case 26: b = drawFullStackedSurface(); break; // full stacked surface chart
                case 27: b = drawMulti3DLine(); break; // multiline chart in 3d
                case 28: b = drawMultiCurve(); break; // multicurve chart
                case 29: b = draw3DExplodedPieOrDonauht(this.explosion, 0); break; // 3d exploded pie chart
                case 30: b = draw3DExplodedPieOrDonauht(this.explosion, this.donaughtHole); break; // 3d exploded donaught chart
                case 31: b = DrawMapPoints(); break; // map with points
                case 32: b = drawWideBars3D(); break; // bars with depth in 3d
                case 33: b = drawStackedCylinders(); break;// stacked cylinders
                case 34: b = drawFullStackedCylinders(); break;// full stacked cylinders
                case 35: b = drawMultiCylinders(); break; // multi cylinders
                case 36: b = drawSurface3D(); break; // 3D surface chart
                case 37: b = drawMultiSurface3D(); break; // multi surface 3d chart
                case 38: b = drawStackedSurface3D(); break; // stacked surface 3d chart
                default: b = drawBars(); break; //by default draw a bar chart
            }
			
            //draw the produced 'b' bitmap onto 'bitmap'
            graphics.DrawImage(b, new RectangleF(3, graphstartsY, plotWidth, plotHeight));
            
            // The offsets are reset because the legend and license text use full-image
            // coordinates.
            xmlChart.OffsetY = 0;
            xmlChart.OffsetX = 0;
            graphics.DrawImage(legend, new RectangleF(10+b.Width, graphstartsY, legend.Width, legend.Height), new RectangleF(0, 0, legend.Width, legend.Height), GraphicsUnit.Pixel);

            // check licence
            if (!checkLicense())
            {
                Font licFont = new Font("Verdana", 15);
                Brush brush = new SolidBrush(Color.FromArgb(whiteTransparency, Color.Red));
                SizeF sizeLicence = graphics.MeasureString(LicenseText, licFont);
                graphics.DrawString(LicenseText, licFont, brush, (width - sizeLicence.Width) / 2, (height - sizeLicence.Height) / 2);
                xmlChart.addCode((width - sizeLicence.Width) / 2, (height - sizeLicence.Height) / 2, licFont, false);
            }
            else
                xmlChart.addCode(0, 0, ValueLabelsFont, true);
            graphics.Dispose();
            blackBrush.Dispose();
            legend.Dispose();
            // The map with points hands back the Windows control's own picture, which stays.
            if (b != WinUserImage)
                b.Dispose();
            return bitmap;
        }// draw function
        /// <summary>
            /// function that draws a bar chart
            /// </summary>
            /// <returns>bitmap image</returns>
            private Bitmap drawBars()
            {
                Decimal maxValue = -9999999;
                Decimal minValue = 9999999;

                // Preconditions: a data table, at least one series in x, and at least one row.
                if (data == null) throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
                if (x.Count == 0) throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

                // get the number of bars to be drawn
                int count = data.Rows.Count;
                if (count == 0) throw new Exception("No Data Found!");

                foreach (DataRow row in data.Rows)
                {
                    // A single null in the first series aborts the whole chart. Non-numeric values
                    // throw from Convert.ToDecimal.
                    if (row[x[0]] == DBNull.Value) throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    if (Convert.ToDecimal(row[x[0]]) < minValue)
                    {
                        minValue = Convert.ToDecimal(row[x[0]]);
                    }
                    if (Convert.ToDecimal(row[x[0]]) > maxValue)
                    {
                        maxValue = Convert.ToDecimal(row[x[0]]);
                    }
                }

                // The scale always includes zero. Values 5 to 40 give a 0 to 40 axis, and -40 to -5
                // a -40 to 0 axis.
                if (minValue > 0)
                {
                    minValue = 0;
                }
                if (maxValue < 0)
                {
                    maxValue = 0;
                }

                //create a bitmap with proper dimensions
                Bitmap bitmap = new Bitmap(graphWidth, graphHeight);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.SmoothingMode = this.smoothingMode;

                // compute the needed space on Y axis for labels
                int offsetXLeft = ComputeYAxisSpace(graphics, maxValue);
                //compute the grapw width taking into account the space needded for Y axis api
                graphWidth -= offsetXLeft;
                //compute the space to leave to extra space between bars
                double distance = graphWidth / (count + 1.0f);
       
                //compute space to keep at the bottom of the chart for X axis
                offsetYBottom = ComputeXAxisSpace(graphics, Convert.ToInt32(distance));

                //compiute the height of the chart part and the Y offset for drawing bars so that the chart will
                // appear to have 10 pixels space on upper side
                int offsetTop = 10;

                graphHeight -= offsetYBottom+offsetTop;

                //compute the actual width of a bar region
                int width = Convert.ToInt32(distance * PercentWidth);

                // compute the value to be left 
                int distanceToLeave = Convert.ToInt32(distance - width) / 2;

                //draw the Y axis
                drawYAxis(graphics, minValue, maxValue, offsetTop, offsetYBottom, offsetXLeft, 0);
                //draw the X Axis labels
                drawXAxis(graphics, offsetXLeft, (float)distance, 0, graphHeight, offsetTop, distanceToLeave, false);
                // This is subtracted only after both axes are drawn, so it moves the bars and
                // labels but not the axes.
                offsetTop -= negativeOffset;
                //set the shadow offset
                ShadowOffset.X = Convert.ToInt32(0.5*width);

                Brush brush = new SolidBrush(Color.FromArgb(alpha, col[0]));


                // compute a transparent light effect that will be colorful
			    ColorMatrix cm = new ColorMatrix(new float[][]{new float[] {1,0,0,0,0},
			                                              new float[] {0,1,0,0,0},
			                                              new float[] {0,0,1,0,0},
			                                              new float[] {0,0,0, (float)effectopacity,0},
			                                              new float[] {0,0,0,0,1}});
	                                              
			    ImageAttributes iA = new ImageAttributes();
			    iA.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                HotSpotCollection collectionHot = new HotSpotCollection();

                // The light image name follows effect, so effect -1 asks for "light-1.png".
                System.Drawing.Image image = LoadImage("light"+effect+".png");
                System.Drawing.Image shadow = LoadImage("barShadow.png");

                List<Label> labels = new List<Label>();
                for (int i = 0; i < count; i++)
                {
            	
                    int height = 0;
                    try
                    {
                        // compute the height of the bar using double formula to match the actual datasource value with the scale of Y axis
                        height = Convert.ToInt32(ScaleBreaks.ValRec(data.Rows[i][x[0]], ScaleBreakMin, ScaleBreakMax) / (maxValue - minValue + ScaleBreakMin - ScaleBreakMax) * (this.graphHeight - this.ScaleBreakHeight));
                    }
                    catch
                    {
                        // no data - just draw nothing , no exception
                    }

                    if (height != 0)
                    {
                        // if on bar must be drawn then compute its coordinates
                        int x = Convert.ToInt32((i + 0.5) * distance) + offsetXLeft; // the coordinate take into account the distance between bars
                        // y is counted from the top of the bitmap, with the bar base at
                        // graphHeight + offsetTop.
                        int y = graphHeight - height + offsetTop;
                        // A bar whose top reaches above the break position is stretched by the gap
                        // height, so it spans both parts of the scale.
                        if (y < ScaleBreakPos)
                        {
                            height += ScaleBreakHeight;
                            y -= ScaleBreakHeight;
                        }

                        if (this.ShadowIsDrawn)
                        {	//draw the shadow if required
                            // A bar shorter than the shadow image crops the source to the bar
                            // height instead of squashing the whole texture.
                            if (height < shadow.Height)
                            {
                                graphics.DrawImage(shadow, new Rectangle(x + this.ShadowOffset.X, y + this.ShadowOffset.Y, width, height - this.ShadowOffset.Y), new Rectangle(0, 0, shadow.Width, height - this.ShadowOffset.Y), GraphicsUnit.Pixel);
                            }
                            else
                            {
                                graphics.DrawImage(shadow, new Rectangle(x + this.ShadowOffset.X, y + this.ShadowOffset.Y, width, height - this.ShadowOffset.Y));
                            }
                        }

                        // A negative height flips the rectangle so its size stays positive, with
                        // the top at y + height.
                        if (height > 0)
                        {
                            //if it's a positive value
                            //draw the bar
                            graphics.FillRectangle(brush, x, y, width, height);
                            xmlChart.addBar(height, width, x, y, col[0].ToString(), this.alpha, 0, 0,getNavigateUrl(getID(i)+"||"+i),getToolTip(i));
                            //draw the light effect over the rectangle that represents the bar   
                            graphics.DrawImage(image, new Rectangle(x, y, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, iA);

                        }
                        else
                        {
                            // it's a negative value 
                            //same as above
                            graphics.FillRectangle(brush, x, y + height, width, -height);
                            xmlChart.addBar(-height, width, x, y + height, col[0].ToString(), this.alpha, 0, 0,getNavigateUrl(getID(i)+"||"+i),getToolTip(i));
                            graphics.DrawImage(image, new Rectangle(x, y + height, width, -height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, iA);
                        }
                        // Labels are collected here and drawn after all bars and the scale break,
                        // so they stay on top. Each is centered over the bar and 1 px into its
                        // top.
                        if (this.ValueLabelsFormatString != string.Empty)
                        {
                            string all = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][this.x[0]]));
                            SizeF size = graphics.MeasureString(all, ValueLabelsFont);
                            labels.Add(new Label(all, x + (width - size.Width) / 2, y - size.Height + 1, size));
                        }
                        // create a hotspot so that the image will be fully clickable                           
                        RectangleHotSpot rhs = new RectangleHotSpot();
                        if (XAxisLabels != string.Empty && XAxisLabels != null)
                            rhs.AlternateText = data.Rows[i][XAxisLabels].ToString();
                        rhs.PostBackValue = getID(i) + "||" + i;
                        rhs.Left = x;
                        rhs.Right = x + width;
                        // The hotspot is shifted by graphstartsY to convert from chart bitmap to
                        // full image coordinates.
                        rhs.Top = y + graphstartsY;
                        rhs.Bottom = y + height + graphstartsY;
                        collectionHot.Add(rhs);
                    }
                }//for

                // The break is drawn after the bars so it covers them across the gap.
                if (ScaleBreakMax > ScaleBreakMin)
                {
                    ScaleBreaks.drawScaleBreak(xmlChart, graphics, BackColor2, ScaleBreakPos, ScaleBreakHeight, offsetXLeft - 1, graphWidth, 0);
                }
                Label.DrawList(labels, graphics, this.ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, offsetTop);
                // On the web, hotspots go into the Session keyed by the image path. In a Windows
                // control they replace colectieHotspoturi only when that field is already
                // non-null.
                if (System.Web.HttpContext.Current != null)
                {
                    System.Web.HttpContext.Current.Session[this.rez] = collectionHot;
                }
                else
                    if (this.colectieHotspoturi != null) this.colectieHotspoturi = collectionHot;
                graphics.Dispose();
                brush.Dispose();
                iA.Dispose();
                image.Dispose();
                shadow.Dispose();
                return bitmap;
            }
            /// <summary>
            /// function that draws the bars as cylinders
            /// </summary>
            /// <returns>bitmap image</returns>
            private Bitmap drawCylinders()
            {
                Decimal maxValue = -9999999;
                Decimal minValue = 9999999;

                if (data == null) throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
                if (x.Count == 0) throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");

                // get the number of bars to be drawn
                int count = data.Rows.Count;
                if (count == 0) throw new Exception("No Data Found!");

                foreach (DataRow row in data.Rows)
                {
                    if (row[x[0]] == DBNull.Value) throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
                    if (Convert.ToDecimal(row[x[0]]) < minValue)
                    {
                        minValue = Convert.ToDecimal(row[x[0]]);
                    }
                    if (Convert.ToDecimal(row[x[0]]) > maxValue)
                    {
                        maxValue = Convert.ToDecimal(row[x[0]]);
                    }
                }

                if (minValue > 0)
                {
                    minValue = 0;
                }
                if (maxValue < 0)
                {
                    maxValue = 0;
                }

                Bitmap bitmap = new Bitmap(graphWidth, graphHeight);				
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.SmoothingMode = this.smoothingMode;

                int offsetXLeft = ComputeYAxisSpace(graphics, maxValue);
                graphWidth -= offsetXLeft;
                double distance = graphWidth / (count + 1.0f);

                int width = Convert.ToInt32(distance * PercentWidth);
                // cylinderHeight is the ellipse height. For example, 48 px * 0.25 gives 12 px.
                int cylinderHeight = Convert.ToInt32(width * Percent3D);
                ShadowOffset.X = Convert.ToInt32(0.5 * width);
                int distanceToLeave = Convert.ToInt32(distance - width) / 2;

                // The extra width at the top leaves room for the top ellipse and the value label
                // above it.
                int offsetTop = 10 +width;
                offsetYBottom = ComputeXAxisSpace(graphics, Convert.ToInt32(distance)); 

                graphHeight -= offsetYBottom + offsetTop;//add the base height of cylinder - 10 on height
                drawYAxis(graphics, minValue, maxValue, offsetTop, offsetYBottom, offsetXLeft, cylinderHeight);
                drawXAxis(graphics, offsetXLeft, (float)distance, cylinderHeight, graphHeight, offsetTop, distanceToLeave, false);
                offsetTop -= negativeOffset;

                Brush brush = new SolidBrush(Color.FromArgb(alpha, col[0]));

                //compute a transparent light effect that will be colorful
			    ColorMatrix cm = new ColorMatrix(new float[][]{new float[] {1,0,0,0,0},
			                                              new float[] {0,1,0,0,0},
			                                              new float[] {0,0,1,0,0},
			                                              new float[] {0,0,0, (float)effectopacity, 0},
			                                              new float[] {0,0,0,0,1}});
			                                              
			    ImageAttributes iA = new ImageAttributes();
			    iA.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                HotSpotCollection collectionHot = new HotSpotCollection();

                Pen pen = new Pen(Color.Black);
                System.Drawing.Image image = LoadImage("light"+effect+".png");
                System.Drawing.Image shadow = LoadImage("barShadow.png");

                List<Label> labels = new List<Label>();

                for (int i = 0; i < count; i++)
                {
                    int height = 0;
                    try
                    {
                        // Same height formula as the flat bar chart; a failure leaves height 0 and
                        // the cylinder is skipped.
                        height = Convert.ToInt32(ScaleBreaks.ValRec(data.Rows[i][x[0]], ScaleBreakMin, ScaleBreakMax) / (maxValue - minValue + ScaleBreakMin - ScaleBreakMax) * (this.graphHeight - this.ScaleBreakHeight));
                    }
                    catch
                    {
                        // no data - just draw nothing , no exception
                    }

                    if (height != 0)
                    {
                        // Cylinders are shifted right by half an ellipse height, and y is raised
                        // by half of it.
                        int x = Convert.ToInt32((i + 0.5) * distance + 0.5 * cylinderHeight) + offsetXLeft;
                        int y = graphHeight - height + offsetTop - cylinderHeight / 2;
                        // The break test is shifted by half an ellipse to match the raised y.
                        if (y < ScaleBreakPos - 0.5 * cylinderHeight)
                        {
                            height += ScaleBreakHeight;
                            y -= ScaleBreakHeight;
                        }
                        if (this.ShadowIsDrawn)
                        {	//draw the shadow if required
                            if (height < shadow.Height)
                            {
                                graphics.DrawImage(shadow, new Rectangle(x + this.ShadowOffset.X, y + this.ShadowOffset.Y, width, height - this.ShadowOffset.Y + cylinderHeight / 2), new Rectangle(0, 0, shadow.Width, height - this.ShadowOffset.Y), GraphicsUnit.Pixel);
                            }
                            else
                            {
                                graphics.DrawImage(shadow, new Rectangle(x + this.ShadowOffset.X, y + this.ShadowOffset.Y, width, height - this.ShadowOffset.Y + cylinderHeight / 2));
                            }
                        }
                        // cylinder will be made out of 3 shapes: 1 rectangle surfer with an ellipse on top and bottom
                        // the top will be drawn 2 times: first - to appear that it's above the rectangle, second
                        // to look like it will cut the rectangle behind
                       	graphics.FillEllipse(brush,x,y-cylinderHeight/2, width, cylinderHeight);
			    		// A sweep of 3600 degrees outlines the whole bottom ellipse; the body
			    		// filled next covers its upper half.
			    		graphics.DrawArc(pen,x, y-cylinderHeight/2+height, width, cylinderHeight,180,3600);

                        // write the path of the rectangle
                        GraphicsPath p = new GraphicsPath();
                        if (height > 0)
                            p.AddRectangle(new Rectangle(x, y, width, height));
                        else
                            p.AddRectangle(new Rectangle(x, y + height, width, -height));

                        p.AddPie(x, y + height - cylinderHeight / 2, width, cylinderHeight, 0, 180);
                        p.AddPie(x, y  - cylinderHeight / 2, width, cylinderHeight, 0, 180);
                        // set a clip region to the graphix to the created path in order to cut the image that will be drawn inside the rectangle
                        // actually we will cut the first half of the ellipse
                        graphics.SetClip(p);

                        // draw the rectangle behind a portion of the ellipse
                       	if (height > 0)
							graphics.FillRectangle(brush, x, y, width, height + cylinderHeight / 2);
						else
							graphics.FillRectangle(brush, x, y + height, width, -height + cylinderHeight / 2);
						

                        // draw the light effect
                        graphics.DrawImage(image, new Rectangle(x, y, width, height + cylinderHeight / 2), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, iA);

                        // draw the rest of ellipses
                        graphics.ResetClip();
                        p.Dispose();
                        // The outlines are drawn after the clip is cleared: the front half of the
                        // bottom rim, then the full top ellipse over the body.
                        graphics.DrawArc(pen, x, y - cylinderHeight / 2 + height, width, cylinderHeight, 0, 180);
                        graphics.DrawEllipse(pen, x, y  - cylinderHeight / 2, width, cylinderHeight);

                        xmlChart.addCylinder(height, width, x, y, col[0].ToString(), this.alpha, cylinderHeight, 1, getNavigateUrl(getID(i)+"||"+i),getToolTip(i));

                        // show the label for value label, if set so
                        if (this.ValueLabelsFormatString != string.Empty)
                        {
                            string all = string.Format(this.ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][this.x[0]]));
                            SizeF size = graphics.MeasureString(all, ValueLabelsFont);
                            // The label sits a full ellipse height above y, clear of the top
                            // ellipse.
                            labels.Add(new Label(all, x + (width - size.Width) / 2, y - size.Height - cylinderHeight + 1, size));
                        }

                        // create a hotspot so that the image will be fully clickable
                        RectangleHotSpot rhs = new RectangleHotSpot();
                        if (XAxisLabels != string.Empty && XAxisLabels != null)
                            rhs.AlternateText = data.Rows[i][XAxisLabels].ToString();
                        rhs.PostBackValue = getID(i) + "||" + i;
                        rhs.Left = x;
                        rhs.Right = x + width;
                        rhs.Top = y + graphstartsY;
                        // The hotspot includes the lower half of the bottom ellipse.
                        rhs.Bottom = y + height + cylinderHeight / 2 + graphstartsY;
                        collectionHot.Add(rhs);
                    }
                }
                if (ScaleBreakMax > ScaleBreakMin)
                {
                    ScaleBreaks.drawScaleBreak(xmlChart, graphics, BackColor2, ScaleBreakPos, ScaleBreakHeight, offsetXLeft - 1, graphWidth, cylinderHeight);
                }
                Label.DrawList(labels, graphics, this.ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, offsetXLeft, offsetTop);
                if (System.Web.HttpContext.Current != null)
                {
                    System.Web.HttpContext.Current.Session[this.rez] = collectionHot;
                }
                else
                    if (this.colectieHotspoturi != null) this.colectieHotspoturi = collectionHot;
                graphics.Dispose();
                brush.Dispose();
                iA.Dispose();
                image.Dispose();
                shadow.Dispose();
                pen.Dispose();
                return bitmap;
            }

    }
}
