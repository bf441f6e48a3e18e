/*
 * Renders a single-series 3D bar chart into a new bitmap and records each bar for later
 * hit-testing and chart export. It scans the first series column for its range, then measures axis
 * space to shrink the plot area. Each bar is built from a front face, a side face and a top face,
 * each overlaid with a translucent lighting image, and is added to xmlChart, an optional
 * value-label list and a hotspot collection. The method changes the shared fields graphHeight,
 * graphWidth, offsetYBottom and ShadowOffset as it lays out the chart. It stores the hotspots in
 * the web session when one exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms.Design;
using System.Web;
using System.Web.UI.WebControls;

namespace ChartControl
{
	public partial class Chart
	{
		private Bitmap drawWideBars3D()
		{
			// Seeded inverted so the first row sets both bounds.
			decimal maxValY = Decimal.MinValue;
			decimal minValY = Decimal.MaxValue;

			if (data == null)
			{
				throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
			}
			if (x.Count==0)
			{
				throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
			}

			int i;

			int noColumns = data.Rows.Count;
			if (noColumns == 0)
			{
				throw new Exception("No Data Found!");
			}

			foreach (DataRow ds in data.Rows)
			{
				if (ds[x[0]] == DBNull.Value)
				{
					throw new Exception("ERROR: DataItem '"+x[0]+"' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
				}
				if (Convert.ToDecimal(ds[x[0]]) < minValY)
					minValY = Convert.ToDecimal(ds[x[0]]);
				if (Convert.ToDecimal(ds[x[0]]) > maxValY)
					maxValY = Convert.ToDecimal(ds[x[0]]);
			}
			// Forces the range to include zero, so bars grow from a zero baseline; values 10..50
			// give a range of 0..50.
			if (minValY > 0)
				minValY = 0;
			if (maxValY < 0)
				maxValY = 0;

			Bitmap bm = new Bitmap(graphWidth, graphHeight);

			Graphics g = Graphics.FromImage(bm);
			g.SmoothingMode = smoothingMode;


			// Identity matrix except the alpha scale, so the light image keeps its colours but its
			// opacity is multiplied by effectopacity; 0.5 halves every pixel's alpha.
			float[][] matrixItems ={ 
					new float[] {1, 0, 0, 0, 0},
					new float[] {0, 1, 0, 0, 0},
					new float[] {0, 0, 1, 0, 0},
					new float[] {0, 0, 0, (float) effectopacity, 0},
					new float[] {0, 0, 0, 0, 1}};
			ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
			ImageAttributes imgAtt = new ImageAttributes();
			imgAtt.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default,ColorAdjustType.Bitmap);

			HotSpotCollection colHotSpots = new HotSpotCollection(); 

			System.Drawing.Image lightImage = LoadImage(String.Format("light{0}.png",this.effect));
			System.Drawing.Image shadowImage = LoadImage("barShadow.png");
			
			// First-pass widths only size the axes; e.g. width 600, 5 rows, Percent3D 0.2 gives
			// 600/6.2 ≈ 96.8 per slot, and PercentWidth 0.6 gives 58 px bars with 12 px depth.
			double barWidth = graphWidth/(noColumns+1.0f+Percent3D);
			int barWidthI = Convert.ToInt32(barWidth * PercentWidth);
			int offset3D = Convert.ToInt32(barWidthI * Percent3D); 
			int yAxisSpace = ComputeYAxisSpace(g, maxValY) + offset3D;
			int offsetTop = offset3D + 10;

			offsetYBottom = ComputeXAxisSpace(g, Convert.ToInt32(barWidth));
			// Shrinks the plot area by the axis margins, so the bar widths below are recomputed
			// against the remaining area.
			graphHeight -= offsetYBottom + offsetTop;
			graphWidth -= yAxisSpace;
			barWidth = graphWidth / (noColumns + 1 + Percent3D);
			barWidthI = Convert.ToInt32(barWidth * PercentWidth);
			ShadowOffset.X = Convert.ToInt32(0.5 * barWidthI);
			offset3D = Convert.ToInt32(barWidthI * Percent3D); 
			// Integer division centres the bar in its slot.
			Int32 startx = Convert.ToInt32(barWidth - barWidthI) / 2;

			drawYAxis(g, minValY, maxValY, offsetTop, offsetYBottom, yAxisSpace, offset3D);
			drawXAxis(g, yAxisSpace, (float)barWidth, offset3D, graphHeight, offsetTop,startx,false);

			// Applied after the axes are drawn, so only bar positions use the reduced offsetTop.
			offsetTop -=negativeOffset;

			Color c = col[0];
			Brush frontBrush = new SolidBrush(Color.FromArgb(alpha,c)) ;
			// Side faces use three quarters and tops use half of the front alpha; alpha 200 gives
			// 150 and 100.
			Brush sideBrush = new SolidBrush(Color.FromArgb(alpha * 3 / 4, c));
			Brush topBrush = new SolidBrush(Color.FromArgb(alpha / 2, c));
			Pen p=new Pen(ForeColor,1);

			List<Label> labels = new List<Label>();

			for (i = 0; i < noColumns; i++)
			{
				int val=0;
				try
				{
					// Scales the value by the visible range, which omits the broken-out span, and
					// by the height left after the break strip; without a break, 50 of 0..100 over
					// 400 px gives 200 px.
					val = Convert.ToInt32((ScaleBreaks.ValRec(data.Rows[i][x[0]], ScaleBreakMin, ScaleBreakMax) / (maxValY - minValY + ScaleBreakMin - ScaleBreakMax)) * (graphHeight - ScaleBreakHeight));
				}
				catch { }

				// A zero height, including a failed conversion caught above, draws nothing and
				// adds no hotspot or label.
				if (val == 0)
				{
					continue;
				}

				int left = Convert.ToInt32((i + 0.5) * barWidth) + yAxisSpace;
				int top = graphHeight - val+offsetTop;

				// A bar reaching above the break position also spans the break strip, so it grows
				// by that strip's height.
				if (top < ScaleBreakPos)
				{
					val = val + ScaleBreakHeight;
					top = top - ScaleBreakHeight;
				}


				if (ShadowIsDrawn)
				{
					//add bitmap shadow
					if (val < shadowImage.Height)
						g.DrawImage(shadowImage, new Rectangle(left + ShadowOffset.X, top + ShadowOffset.Y, Convert.ToInt32(barWidth), val - ShadowOffset.Y - offset3D), new Rectangle(0, 0, shadowImage.Width, val - ShadowOffset.Y - offset3D), GraphicsUnit.Pixel);
					else
						g.DrawImage(shadowImage, new Rectangle(left + ShadowOffset.X, top + ShadowOffset.Y, Convert.ToInt32(barWidth), val - ShadowOffset.Y - offset3D));
				}
				//end add

				if (val > 0)
				{
					g.FillRectangle(frontBrush, left, top, barWidthI, val); //front

					// The colour matrix from imgAtt dims the lighting overlay drawn over the
					// filled face.
					g.DrawImage(lightImage, new Rectangle(left, top , barWidthI, val), 0, 0, lightImage.Width, lightImage.Height, GraphicsUnit.Pixel, imgAtt);

					g.DrawRectangle(p, left, top, barWidthI, val); //front

					// This face is shifted offset3D right and up to give the depth.
					Point[] Side = new Point[]{
						new Point(left + barWidthI, top),
						new Point(left + barWidthI, top + val),
						new Point(left + barWidthI+offset3D, top + val - offset3D),
						new Point(left + barWidthI+offset3D, top- offset3D)
					};	

					// Three points map the image's upper-left, upper-right and lower-left corners,
					// so the light image is skewed onto the side parallelogram.
					Point[] Side1 = new Point[]{
						Side[0],
						Side[3],
						Side[1],
					};

					g.FillPolygon(sideBrush, Side); //side

					g.DrawImage(lightImage, Side1, new Rectangle(0, 0, lightImage.Width, lightImage.Height), GraphicsUnit.Pixel, imgAtt);

					g.DrawPolygon(p, Side); //side

					Point[] Top = new Point[]{
						new Point(left + barWidthI, top),
						new Point(left + barWidthI + offset3D, top - offset3D),
						new Point(left+ offset3D, top - offset3D),
						new Point(left, top)
					};

					Point[] Top1 = new Point[]{
						Top[0],
						Top[3],
						Top[1],
					};
					g.FillPolygon(topBrush, Top); //top

					g.DrawImage(lightImage, Top1, new Rectangle(0, 0, lightImage.Width, lightImage.Height), GraphicsUnit.Pixel, imgAtt);

					g.DrawPolygon(p, Top); //top
				}
				else
				{
					// Negative heights put the front face's top at top + val with height -val,
					// because rectangles need a positive height.
					g.FillRectangle(frontBrush, left, top + val, barWidthI, -val); //front

					g.DrawImage(lightImage, new Rectangle(left, top + val, barWidthI, -val), 0, 0, lightImage.Width, lightImage.Height, GraphicsUnit.Pixel, imgAtt);

					g.DrawRectangle(p, left, top + val, barWidthI, -val); //front

					Point[] Side = new Point[]{
						new Point(left + barWidthI, top),
						new Point(left + barWidthI, top + val),
						new Point(left + barWidthI+offset3D, top + val - offset3D),
						new Point(left + barWidthI+offset3D, top- offset3D)
					};

					Point[] Side1 = new Point[]{
						Side[0],
						Side[3],
						Side[1],
					};
					g.FillPolygon(sideBrush, Side); //side

					g.DrawImage(lightImage, Side1, new Rectangle(0, 0, lightImage.Width, lightImage.Height), GraphicsUnit.Pixel, imgAtt);

					g.DrawPolygon(p, Side); //side

					// For negative bars the depth face is placed on the edge at top + val.
					Point[] Top = new Point[]{
						new Point(left+barWidthI, top+val),
						new Point(left+barWidthI+offset3D, top+val-offset3D),
						new Point(left+offset3D, top+val-offset3D),
						new Point(left,top+val)
					};

					 Point[] Top1 = new Point[]{
						Top[0],
						Top[3],
						Top[1],
					};
					g.FillPolygon(topBrush, Top); //top

					g.DrawImage(lightImage, Top1, new Rectangle(0, 0, lightImage.Width, lightImage.Height), GraphicsUnit.Pixel, imgAtt);

					g.DrawPolygon(p, Top); //top

				}
				// Records the bar's geometry, colour, alpha and link for the chart's exported
				// description.
				xmlChart.addBar(val, barWidthI, left, top, new ColorItem(((SolidBrush)frontBrush).Color).ToString(), ((SolidBrush)frontBrush).Color.A, offset3D, 0, getNavigateUrl(getID(i) + "||" + i), getToolTip(i));

				if (ValueLabelsFormatString != String.Empty)
				{
					string label = String.Format(ValueLabelsFormatString, Convert.ToDecimal(data.Rows[i][x[0]]));
					SizeF labelSize = g.MeasureString(label, ValueLabelsFont);

					// Centres the label over the front face plus depth and lifts it above the top
					// face by half the depth.
					labels.Add(new Label(label, left + (barWidthI - labelSize.Width + offset3D) / 2, top - labelSize.Height + 1.0f-offset3D/2, labelSize));
				}

				RectangleHotSpot hotSpot = new RectangleHotSpot();
				if (XAxisLabels != string.Empty && XAxisLabels!=null)
				{
					hotSpot.AlternateText = data.Rows[i][XAxisLabels].ToString();
				}
				hotSpot.PostBackValue = getID(i) + "||" + i;
				hotSpot.Left = left;
				// The right edge includes the depth, so clicks on the side face also hit this bar.
				hotSpot.Right = left + barWidthI + offset3D;
				hotSpot.Top = top + graphstartsY;
				hotSpot.Bottom = top + val + graphstartsY;
				colHotSpots.Add(hotSpot);
			}

			// A break strip is drawn only when a non-empty break range is set.
			if (ScaleBreakMax > ScaleBreakMin)
			{
				ScaleBreaks.drawScaleBreak(xmlChart, g, BackColor2, ScaleBreakPos, ScaleBreakHeight, yAxisSpace-1, graphWidth, offset3D);
			}
			// Labels are drawn after all bars so no bar covers them.
			Label.DrawList(labels, g, ValueLabelsFont, Brushes.Black,graphWidth,graphHeight,yAxisSpace,offsetTop);
			if (HttpContext.Current != null)
			{
				HttpContext.Current.Session[rez] = colHotSpots;
			}
			else if(colectieHotspoturi!=null)
			{
				this.colectieHotspoturi = colHotSpots;
			}
			g.Dispose();
			imgAtt.Dispose();
			lightImage.Dispose();
			shadowImage.Dispose();
			frontBrush.Dispose();
			sideBrush.Dispose();
			topBrush.Dispose();
			p.Dispose();
			return bm;
		}
	}
}
