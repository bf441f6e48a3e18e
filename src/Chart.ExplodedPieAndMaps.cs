/*
 * Renders three chart bitmaps from the bound DataTable: an exploded pie, a map whose regions are
 * recoloured by value, and a map with point markers. Each method checks the data, draws with the
 * control's smoothing mode onto a new or supplied bitmap, and returns that bitmap. The pie also
 * sends each slice, with its link and tooltip, to xmlChart, so a vector copy is built alongside
 * the raster one. The region map reads key colours and anchor points from XML, taken from
 * mapXMlPath on the web or from the mapXml string in a Windows control. The point map places rows
 * by latitude and longitude and stores clickable hotspots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient; 
using System.Windows.Forms;
using System.Drawing.Design;
using Image = System.Drawing.Image;


namespace ChartControl
{
	public partial class Chart
	{
        /// <summary>
        /// Draws and Exploded Donut Chart
        /// </summary>
        /// <returns></returns>
		Bitmap drawExplodedPie()
		{
			// Only positive values of the first series are summed, so each positive slice's sweep
			// is its share of this total, and the sweeps add up to a full 360 degrees.
			double TotalData = 0;
			
			if (data == null)
			{
				throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
			}
			if (x.Count == 0)
			{
				throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
			}
			int noData = data.Rows.Count;
			if (noData == 0)
			{
				//nu exista date
				throw new Exception("No Data Found!");
			}

			foreach (DataRow r in data.Rows)
			{
				// A DBNull cell anywhere in the first series stops the whole chart with an error
				// instead of being treated as zero.
				if (r[x[0]] == DBNull.Value)
				{
					throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
				}
				if (Convert.ToDouble(r[x[0]]) > 0)
				{
					TotalData += Convert.ToDouble(r[x[0]]);
				}
			}

            //create the bitmap
			Bitmap graphImg = new Bitmap(graphWidth, graphHeight);
			Graphics g = Graphics.FromImage(graphImg);
			g.SmoothingMode = smoothingMode;
			
			g.FillRectangle(new SolidBrush(BackColor), 0, 0, graphWidth, graphHeight);
			
            //Draw SVG Background
            /////////////////////
			xmlChart.CurrentPhase = Phase.Background;
			// The background bar is added while the phase is Background, before it switches to
			// Ellements, so in the vector copy it lies beneath the slices.
			xmlChart.addBar(graphHeight, graphWidth, 0, 0, new ColorItem(BackColor).ToString(), 255, 0, 0, string.Empty, string.Empty);
			
            //Draw the Donut
            ////////////////
			xmlChart.CurrentPhase = Phase.Ellements;
			Pen pen = new Pen(Color.Black);
			// Both the explosion offset and the diameter come from the smaller side. At 400x300
			// with explosion 0.1, this gives regionExploded 30, diameter 300-10-60=230, px 85 and py
			// 35. So a slice pushed outward still fits with a 5 px margin.
			int regionExploded = Convert.ToInt32(Math.Min(graphWidth, graphHeight) * explosion);
			int diameter = Math.Min(graphWidth, graphHeight) - 10 - 2 * regionExploded;
			int px = (graphWidth - diameter) / 2;
			int py = (graphHeight - diameter) / 2;
			float stAngle = 0;

			// The light overlay is picked by the effect name and later stretched over each slice,
			// clipped to that slice's shape.
			Image pieLight = LoadImage("pieLight" + effect.ToString() + ".png");

			#region DrawShadow
			// All shadows are drawn before any slice, so each slice covers the shadows of its
			// neighbours. Each shadow is moved out like its slice and then shifted by
			// ShadowOffset.
			if (ShadowIsDrawn)
			{
				Brush backgroundBrush = new SolidBrush(Color.FromArgb(70, Color.Black));
                for (int i = 0; i < noData; i++)
                {
                    // A value of 0 or less, left out of the total, sweeps nothing.
                    double value = Convert.ToDouble(data.Rows[i][x[0]]);
                    float sweep = value > 0 ? Convert.ToSingle(value / TotalData * 360) : 0;
                    // alfa is the slice's middle angle in radians, and moving the slice by
                    // regionExploded along it pushes the slice straight out from the centre. For a
                    // slice from 0 to 90 degrees with regionExploded 30, alfa is 45 degrees, so dx
                    // and dy are both 21.
                    double alfa = ((stAngle + sweep / 2) * Math.PI) / 180;
                    int dx = Convert.ToInt32(regionExploded * Math.Cos(alfa));
                    int dy = Convert.ToInt32(regionExploded * Math.Sin(alfa));
                    g.FillPie(backgroundBrush, px + dx + ShadowOffset.X, py + dy + ShadowOffset.Y, diameter, diameter, stAngle, sweep);
                    stAngle += sweep;
                }
                backgroundBrush.Dispose();
			}
			#endregion
			#region DrawPies
			List<Label> labels = new List<Label>();
			// After the shadow pass, stAngle has made a full turn to about 360, which points the
			// same way as 0. Without shadows it is still 0, so the slices line up with their
			// shadows either way.
			for (int i = 0; i < noData; i++)
			{
				//deseneaza partea sectorului
				// A value of 0 or less, left out of the total, sweeps nothing.
				double value = Convert.ToDouble(data.Rows[i][x[0]]);
				float sweep = value > 0 ? Convert.ToSingle(value / TotalData * 360) : 0;
				double alfa = ((stAngle + sweep / 2) * Math.PI) / 180;
                int dx = Convert.ToInt32(regionExploded * Math.Cos(alfa));
                int dy = Convert.ToInt32(regionExploded * Math.Sin(alfa));
                // Colours cycle by row index, so with three colours row 4 takes col[1].
                g.FillPie(new SolidBrush(col[i % col.Count]), px + dx, py + dy, diameter, diameter, stAngle, sweep);
                g.DrawPie(pen, px + dx, py + dy, diameter, diameter, stAngle, sweep);

				GraphicsPath path = new GraphicsPath();
				path.AddPie(px + dx,py + dy, diameter, diameter, stAngle, sweep);

				// The angles are negated and shifted by 90 before being passed on. A slice from 0
				// to 90 degrees goes as 0 to 90, and one from 90 to 180 goes as -90 to 0. The
				// centre passed is the exploded centre, and the link value joins the row's id and
				// its index with "||".
				xmlChart.AddDonut(-stAngle - sweep + 90, -stAngle + 90, diameter / 2, 0, px + diameter / 2 + dx, py + diameter / 2 + dy, col[i % col.Count], this.alpha, getNavigateUrl(getID(i) + "||" + i), 1, false, getToolTip(i));
                
                //adaugam imagini
                g.SetClip(path);
                g.DrawImage(pieLight, new Rectangle(px + dx, py + dy, diameter, diameter), new Rectangle(0, 0, pieLight.Width, pieLight.Height), GraphicsUnit.Pixel);
				// The clip is removed before the next slice is drawn.
				g.ResetClip();

				#region drawLabels
				//pot adauga un fel de valoare in dreptul fiecarui sector
				if (ValueLabelsFormatString != null && ValueLabelsFormatString != string.Empty)
				{
					// The slice's share of the circle is formatted, as on the other pies. A slice
					// holding a quarter of the total formats as 0.25.
					string text = string.Format(ValueLabelsFormatString, sweep / 360);
					SizeF sizef = g.MeasureString(text, ValueLabelsFont);
					// The label sits diameter/3 from the slice centre, which is two thirds of the
					// radius. With diameter 230, that is 76 px out from a centre 115 px in. Both
					// divisions are integer divisions.
					int labelX = Convert.ToInt32(px + dx + diameter / 2 + diameter / 3 * Math.Cos(((stAngle + sweep / 2) * Math.PI) / 180));
					int labelY = Convert.ToInt32(py + dy + diameter / 2 + diameter / 3 * Math.Sin(((stAngle + sweep / 2) * Math.PI) / 180));
					// The label's box is centred on the computed point and placed one pixel lower.
					labels.Add(new Label(text, labelX - sizef.Width / 2, labelY - sizef.Height / 2 + 1, sizef));
				}
				stAngle += sweep;
				path.Dispose();
			}
			// Labels are drawn only after every slice, so no later slice can cover an earlier
			// slice's label.
			Label.DrawList(labels, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight, 0, 0);
			#endregion
			#endregion
			g.Dispose();
			pen.Dispose();
			pieLight.Dispose();

			return graphImg;
		}
        /// <summary>
        /// Draws a Chart on top of a map
        /// </summary>
        /// <returns></returns>
		Bitmap DrawMap()
		{
            #region Parse datafile
            /////////////////////////
			DataTable dt = new DataTable("Element");
			// Each map element pairs an ID with the exact RGB colour its region has in the map
			// picture, and with an X,Y anchor in that picture's pixels, which is used for labels.
			dt.Columns.Add("ID", typeof(string));
			dt.Columns.Add("R", typeof(byte));
			dt.Columns.Add("G", typeof(byte));
			dt.Columns.Add("B", typeof(byte));
			dt.Columns.Add("X", typeof(int));
			dt.Columns.Add("Y", typeof(int));
			// The primary key on ID is what lets Rows.Find look up a region by the data row's
			// IDField value.
			dt.PrimaryKey = new[] { dt.Columns["ID"] }; 
			if (!windowsControl)
			{
				dt.ReadXml(mapXMlPath);
			}
			else
			{
				// The XML string is written into a memory stream, which is rewound to position 0
				// before ReadXml. Without the rewind, the reader would start at the end of the
				// stream.
				MemoryStream ms = new MemoryStream();
				StreamWriter writer = new StreamWriter(ms);
				writer.Write(mapXml);
				writer.Flush();
				StreamReader sr = new StreamReader(ms);
				ms.Position = 0;
				dt.ReadXml(sr);
				writer.Close();
				writer.Dispose();
				ms.Close();
				ms.Dispose();
				sr.Close();
				sr.Dispose();
			}
			#endregion
            #region Validate data
            //////////////////////
			if (data == null)
			{
				throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
			}
			if (x.Count == 0)
			{
				throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
			}
			int noData = data.Rows.Count;
			if (noData == 0)
			{
				//nu exista date
				throw new Exception("No Data Found!");
			}
			#endregion
			#region Color and categories
			//////////////////////
			List<string> IDCategories = new List<string>();
			// Distinct categories are kept in first-seen order, and a row's index in this list
			// picks its colour.
			if (IDCategory != string.Empty)
			{
				for (int i = 0; i < noData; i++)
				{
					if (!IDCategories.Contains(data.Rows[i][IDCategory].ToString()))
					{
						IDCategories.Add(data.Rows[i][IDCategory].ToString());
					}
				}
			}

			// maxim is the largest first-series value and sets the opacity scale below.
			double maxim = double.MinValue;
			foreach (DataRow r in data.Rows)
			{
				if (Convert.ToDouble(r[x[0]]) > maxim)
				{
					maxim = Convert.ToDouble(r[x[0]]);
				}
			}
			#endregion

			//creates the image
			Bitmap graphImg = new Bitmap(graphWidth, graphHeight);
			Graphics g = Graphics.FromImage(graphImg);
			g.SmoothingMode = smoothingMode;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;

			g.FillRectangle(new SolidBrush(BackColor), 0, 0, graphWidth, graphHeight);

            #region Color Remapping
            /////////////////////////
			List<ColorMap> colorMaps = new List<ColorMap>();
			for (int i = 0; i < noData; i++)
			{
				string key = data.Rows[i][IDField].ToString();
				DataRow dr = dt.Rows.Find(key);
				if (dr != null)
				{
					int valoare = 0;
					try
					{
						// Opacity grows with the row's share of the maximum: a value of 50 against
						// a maximum of 200 gives 63.75, which rounds to 64. If the conversion
						// fails, valoare stays 0 and the region is fully transparent.
						valoare = Convert.ToInt32(Convert.ToDouble(data.Rows[i][x[0]]) / maxim * 255);
					}
					catch
					{ 
						//not a number
					}
					ColorMap cm = new ColorMap();
					cm.OldColor = Color.FromArgb((byte)dr["R"], (byte)dr["G"], (byte)dr["B"]);
					if (IDCategory != string.Empty)
					{
						int indexCategory = IDCategories.IndexOf(data.Rows[i][IDCategory].ToString());
						cm.NewColor = Color.FromArgb(valoare, col[indexCategory % col.Count]);
					}
					else
					{
						cm.NewColor = Color.FromArgb(valoare, col[0]);
					}
					colorMaps.Add(cm);
					// The matched region is removed, so a later row with the same ID finds nothing
					// and the first row wins. After the loop, dt holds only regions that have no
					// data.
					dt.Rows.Remove(dr);
				}
			}
			// Regions without data are remapped to alpha 0, which hides them.
			foreach (DataRow dr in dt.Rows)
			{
				ColorMap cm = new ColorMap();
				cm.OldColor = Color.FromArgb((byte)dr["R"], (byte)dr["G"], (byte)dr["B"]);
				cm.NewColor = Color.FromArgb(0, col[0]);
				colorMaps.Add(cm);
			}
			#endregion
			Image mapPicture;
			if (WinUserImage != null)
			{
				mapPicture = WinUserImage as Image;
			}
			else
			{
				mapPicture = Image.FromFile(userImagePath);
			}
            ColorMap[] remapTable = new ColorMap[colorMaps.Count];
			for (int i = 0; i < colorMaps.Count; i++)
			{
                remapTable[i] = colorMaps[i];
			}
			ImageAttributes attr = new ImageAttributes();
            attr.SetRemapTable(remapTable);
  
			// The map picture is stretched to the graph's size. The remap table swaps each pixel
			// whose colour exactly equals a region's key colour for that region's new colour, and
			// leaves every other pixel as it is.
			g.DrawImage(mapPicture, new Rectangle(0, 0, graphWidth, graphHeight), 0, 0, mapPicture.Width, mapPicture.Height, GraphicsUnit.Pixel, attr);

            #region AddLabels
            /////////////////////
			if ((XAxisLabels != null && XAxisLabels != string.Empty) || (ValueLabelsFormatString != null && ValueLabelsFormatString != string.Empty))
			{
				Brush blackBrush = new SolidBrush(Color.Black);
				// The table is cleared and read again because the remapping pass removed every
				// matched row.
				dt.Rows.Clear();
				if (!windowsControl)
				{
					dt.ReadXml(mapXMlPath);
				}
				else
				{
					MemoryStream ms = new MemoryStream();
					StreamWriter writer = new StreamWriter(ms);
					writer.Write(mapXml);
					writer.Flush();
					StreamReader sr = new StreamReader(ms);
					ms.Position = 0;
					dt.ReadXml(sr);
					writer.Close();
					writer.Dispose();
					ms.Close();
					ms.Dispose();
					sr.Close();
					sr.Dispose();
				}
				for (int i = 0; i < noData; i++)
				{
					string key = data.Rows[i][IDField].ToString();
					DataRow dr = dt.Rows.Find(key);
					if (dr != null)
					{
						try
						{
							if (XAxisLabels != null && XAxisLabels != string.Empty) // if labels set
							{
								string label = data.Rows[i][XAxisLabels].ToString(); // get the label
								SizeF sizef = g.MeasureString(label, LabelsFont); // determine the size
								// Anchors are scaled from picture pixels to graph pixels using
								// integer arithmetic. X 300 in a 600-wide picture on a 400-wide
								// graph becomes 200, and the label is then centred on it.
								int X = Convert.ToInt32((int)dr["X"] * graphWidth / mapPicture.Width - sizef.Width / 2); //find the position
								// The name label ends at the anchor and the value label starts
								// there, so the name sits above the value.
								int Y = Convert.ToInt32((int)dr["Y"] * graphHeight / mapPicture.Height - sizef.Height);
								g.DrawString(label, LabelsFont, blackBrush, new PointF(X, Y)); //place it
							}
							if (ValueLabelsFormatString != null && ValueLabelsFormatString != string.Empty) // if value labels are set
							{
								string text = string.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[0]]));
								SizeF sizef = g.MeasureString(text, LabelsFont);
								int X = Convert.ToInt32((int)dr["X"] * graphWidth / mapPicture.Width - sizef.Width / 2);
								int Y = Convert.ToInt32((int)dr["Y"] * graphHeight / mapPicture.Height);
								g.DrawString(text, LabelsFont, blackBrush, new PointF(X, Y));
							}
							// Removing the row means a later data row with the same ID gets no
							// second label. Any exception in this block is swallowed, which skips
							// the rest of this row's labels.
							dt.Rows.Remove(dr);
						}
						catch
						{
							//Could not parse number
						}
					}
				}
			}
			#endregion
			// A picture read from its file here is released, so the file is not kept locked.
			if (WinUserImage == null)
			{
				mapPicture.Dispose();
			}

			return graphImg;
		}

        /// <summary>
        /// Draws a chart wich is made out of points
        /// </summary>
        /// <returns></returns>
        Bitmap DrawMapPoints()
        {
            #region Validate Data
            //////////////////////
            if (data == null)
            {
                throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
            }
            // Only the data is checked here. The loop below reads two series, x[0] and x[1].
            int noData = data.Rows.Count;
            if (noData == 0)
            {
                throw new Exception("No Data Found!");
            }
            #endregion
            #region Categories and Legend
            ///////////////////////////////
            List<string> IDCategories = new List<string>();
            if (IDCategory != string.Empty)
            {
                for (int i = 0; i < noData; i++)
                {
                    if (!IDCategories.Contains(data.Rows[i][IDCategory].ToString()))
                    {
                        IDCategories.Add(data.Rows[i][IDCategory].ToString());
                    }
                }
            }
            #endregion
            #region Image settings
            ///////////////////////
            Bitmap graphImg;
            Graphics g;
            if (WinUserImage == null)
            {
                // With no Windows bitmap and no user image, the background comes from a WMS
                // request for the lat1 to lat2, lon1 to lon2 box at the graph's size. Otherwise
                // the picture at userImagePath is stretched onto a new bitmap.
                if (userImage == string.Empty || userImage == null)
                {
                    try
                    {
                        if (!windowsControl)
                        {
                            graphImg = WMS.download(mapXMlPath, graphWidth, graphHeight, lat1, lat2, lon1, lon2);
                        }
                        else
                        {
                            graphImg = WMS.downloadWin(mapXml, graphWidth, graphHeight, lat1, lat2, lon1, lon2);
                        }
                    }
                    catch
                    {
                        throw new Exception("ERROR: Could not download MAP from WMS Server.");
                    }
                    g = Graphics.FromImage(graphImg);
                    g.SmoothingMode = smoothingMode;
                }
                else
                {
                    graphImg = new Bitmap(graphWidth, graphHeight);
                    g = Graphics.FromImage(graphImg);
                    g.SmoothingMode = smoothingMode;
                    Image userPicture = Image.FromFile(userImagePath); //image may be very very large
                    g.DrawImage(userPicture, new Rectangle(0, 0, graphWidth, graphHeight), 0, 0, userPicture.Width, userPicture.Height, GraphicsUnit.Pixel);
                    userPicture.Dispose();
                }
            }
            else //Windows Control
            {
                // In a Windows control, markers are drawn straight onto the caller's bitmap, and
                // that same bitmap is returned.
                graphImg = WinUserImage as Bitmap;
                g = Graphics.FromImage(graphImg);
                g.SmoothingMode = smoothingMode;
            }
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            #endregion
            #region Color and Category Setup
            //////////////////////////////////
            Brush[] markerBrushes = new SolidBrush[col.Count];
            for (int i = 0; i < col.Count; i++)
            {
                markerBrushes[i] = new SolidBrush(col[i]);
            }
            Image[] imgList;
            if (windowsControl)
            {
                // Windows controls take their marker pictures from the ImageList, and web controls
                // load them from the file paths in pointImagesReal. An empty list means square
                // markers are drawn.
                imgList = new Image[(pointImageList as System.Windows.Forms.ImageList).Images.Count];
            }
            else
            {
                imgList = new Image[pointImagesReal.Count];
            }
            if (windowsControl)
            {
                for (int i = 0; i < imgList.Length; i++)
                {
                    imgList[i] = (pointImageList as System.Windows.Forms.ImageList).Images[i];
                }
            }
            else
            {
                for (int i = 0; i < pointImagesReal.Count; i++)
                {
                    imgList[i] = Image.FromFile(pointImagesReal[i].Image);
                }
            }
            Brush shadowBrush = new SolidBrush(Color.FromArgb(100, Color.Black));
            Brush blackBrush = new SolidBrush(Color.Black);
            Pen blackPen = new Pen(Color.Black, 1);
            #endregion
            HotSpotCollection hsc = new HotSpotCollection();
            for (int i = 0; i < noData; i++) // go through each element
            {
                decimal val1 = Convert.ToDecimal(data.Rows[i][x[0]]); // get latitude
                decimal val2 = Convert.ToDecimal(data.Rows[i][x[1]]); // get longitude
                // Longitudes given from 0 to 360 are folded into the -180 to 180 range, so 350
                // becomes -10.
                if (val2 > 180)
                {
                    val2 -= 360; //get it right with -180 to 180 longitude
                }
                //compute x and y
                int posX = Convert.ToInt32(graphImg.Width * (val2 - lon1) / (lon2 - lon1));
                int posY = Convert.ToInt32(graphImg.Height * (lat2 - val1) / (lat2 - lat1));
                // Shadows are drawn only under square markers. Their Y offset is subtracted, so a
                // positive ShadowOffset.Y moves the shadow up.
                if (ShadowIsDrawn && imgList.Length == 0)
                {
                    g.FillRectangle(shadowBrush, new Rectangle(posX - 3 + ShadowOffset.X, posY - 3 - ShadowOffset.Y, 7, 7));
                }
                //Draw Images
                if (imgList.Length == 0)
                {
                    if (IDCategory != string.Empty)
                    {
                        int indexCat = IDCategories.IndexOf(data.Rows[i][IDCategory].ToString());
                        // Each square marker is 7 by 7 pixels, centred on the point, and coloured
                        // by its category.
                        g.FillRectangle(markerBrushes[indexCat % col.Count], new Rectangle(posX - 3, posY - 3, 7, 7));
                    }
                    else
                    {
                        g.FillRectangle(markerBrushes[0], new Rectangle(posX - 3, posY - 3, 7, 7));
                    }
                    g.DrawRectangle(blackPen, new Rectangle(posX - 3, posY - 3, 7, 7));
                    if (XAxisLabels != null && XAxisLabels != string.Empty)
                    {
                        SizeF sizef = g.MeasureString(data.Rows[i][XAxisLabels].ToString(), LabelsFont);
                        g.DrawString(data.Rows[i][XAxisLabels].ToString(), LabelsFont, blackBrush, posX - sizef.Width / 2, posY + 5);
                    }
                }
                else
                {
                    Image img;
                    if (IDCategory != string.Empty)
                    {
                        int indexCat = IDCategories.IndexOf(data.Rows[i][IDCategory].ToString());
                        // Marker pictures cycle by category index, so with two pictures the third
                        // category uses the first one.
                        img = imgList[indexCat % imgList.Length];
                    }
                    else
                    {
                        img = imgList[0];
                    }
                    // The picture is centred on the point, and its label is placed 5 pixels below
                    // the picture's lower edge.
                    g.DrawImage(img, posX - img.Width / 2, posY - img.Height / 2);
                    if (XAxisLabels != null && XAxisLabels != string.Empty)
                    {
                        SizeF sizef = g.MeasureString(data.Rows[i][XAxisLabels].ToString(), LabelsFont);
                        g.DrawString(data.Rows[i][XAxisLabels].ToString(), LabelsFont, blackBrush, posX - sizef.Width / 2, posY + 5 + img.Height / 2);
                    }
                }
                // A hotspot is added only when IDField is set, and it posts back the row's ID.
                if (IDField != null && IDField != string.Empty)
                {
                    string key = data.Rows[i][IDField].ToString();
                    RectangleHotSpot rhs = new RectangleHotSpot();
                    if (XAxisLabels != string.Empty && XAxisLabels != null)
                    {
                        rhs.AlternateText = data.Rows[i][XAxisLabels].ToString(); //set the hotspot label
                    }
                    rhs.PostBackValue = key;
                    // The hotspot is 6 pixels wide around the point, whatever the marker's size.
                    // Its top and bottom are moved down by graphstartsY.
                    rhs.Left = posX - 3;
                    rhs.Right = posX + 3;
                    rhs.Top = posY - 3 + graphstartsY;
                    rhs.Bottom = posY + 3 + graphstartsY;
                    hsc.Add(rhs); //add to hotspot collection
                }
            }
            //set the hotspots
            if (HttpContext.Current != null)
            {
                // During a web request, the hotspots are stored in the session under rez. Outside
                // one, they replace colectieHotspoturi only when that field already holds a
                // collection.
                HttpContext.Current.Session[rez] = hsc;
            }
            else if (colectieHotspoturi != null)
            {
                colectieHotspoturi = hsc;
            }
            // The marker pictures read from their files are released; the image list's stay.
            if (!windowsControl)
            {
                // Only the marker pictures loaded from files are disposed here. Pictures from the
                // ImageList belong to that list and are left as they are.
                foreach (Image marker in imgList)
                {
                    marker.Dispose();
                }
            }
            return graphImg;
        }
	}
}
