/*
 * Renders the first data series as a 3D pie or donut whose slices are pushed out from the center,
 * returning a bitmap while also recording each slice to xmlChart. The positive values are summed
 * first. Each slice's angles are then computed and reordered so slices paint back to front, and
 * drawing runs in three passes: optional shadows, slice bodies with outlines, then value labels.
 * Drawing uses a y axis scaled by half, so every y coordinate here lives in a space twice the
 * bitmap's height, which turns the circular geometry into a tilted ellipse.
 */
using System;
using System.Data;

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using System.Collections.Generic;

using System.Xml.Serialization;
using System.ComponentModel.Design;


namespace ChartControl
{
  public partial class Chart
  {
    /// <summary>
    /// explosion is the fraction of the smaller bitmap side by which each slice moves out along its
    /// bisector, and donoughtHole is the hole diameter as a fraction of the pie diameter. Rendering
    /// throws when there is no table, no series, no rows, or a DBNull cell in the first series.
    /// </summary>
    private Bitmap draw3DExplodedPieOrDonauht(double explosion, double donoughtHole)
    {
      double suma = 0;
      if (data == null)
      {
        throw new Exception("ERROR: No Data Source Found! Use either DataSource or DataSourceID properties to set the datasource.");
      }
      if (x.Count == 0)
      {
        throw new Exception("ERROR: No Data Series set! Use either DataSeries property or setDataSeries method to set the series that will appear on the Y axis.");
      }

      int NoOfItemsPerSerie = data.Rows.Count;

      if (NoOfItemsPerSerie == 0)
      {
        throw new Exception("No Data Found!");
      }

      foreach (DataRow row in data.Rows)
      {
        if (row[x[0]] == System.DBNull.Value)
        {
          throw new Exception("ERROR: DataItem '" + x[0] + "' not found! Check the DataSeries property elements or setDataSeries method to set the corect series that will appear on the Y axis.");
        }
        if (Convert.ToDouble(row[x[0]]) > 0)
        {
          suma += Convert.ToDouble(row[x[0]]);
        }
      }

      int d, d0, x1, y1, H3D;


      Bitmap bm = new Bitmap(graphWidth, graphHeight);
      Graphics g = Graphics.FromImage(bm);

      g.SmoothingMode = smoothingMode;

      xmlChart.CurrentPhase = Phase.Background;
      g.FillRectangle(new SolidBrush(BackColor), 0, 0, graphWidth, graphHeight);

      // pt culori complicate s-ar putea sa nu mearga, deci il fac eu aici

      xmlChart.addBar(graphHeight, graphWidth, 0, 0, (new ColorItem(BackColor)).ToString(), BackColor.A, 0, 0, string.Empty, string.Empty);

      xmlChart.CurrentPhase = Phase.Ellements;

      Pen pen = new Pen(Color.FromArgb(alpha, ForeColor));
      Pen dimBorderPen = new Pen(Color.FromArgb(alpha / 2, ForeColor));
      Brush shadowBrush = new SolidBrush(Color.FromArgb(100, Color.Black));

      // Example: a 300×250 bitmap with explosion 0.1 gives mindim 240, exp 24 and d 192, so the
      // pie plus its outward push on both sides spans mindim, leaving 5 pixels each side.
      double mindim = Math.Min(graphWidth, graphHeight) - 10;
      double exp = mindim * explosion;
      d = Convert.ToInt32(mindim - 2 * exp);
      d0 = Convert.ToInt32(d * donoughtHole);
      // A plain pie (hole 0) is raised to 1 pixel, so the inner arcs below always get a positive
      // size.
      if (d0 == 0)
      {
        d0 = 1;
      }
      x1 = (graphWidth - d) / 2;
      // y1 is set in the doubled space: cy = y1 + d/2 lands at graphHeight, which the half-height
      // transform maps to the bitmap's middle; height 250 with d 192 gives y1 154, cy 250, drawn
      // at 125.
      y1 = graphHeight - d / 2;

      // Half of the slice thickness: the top face sits at -H3D and the bottom at +H3D. With
      // Percent3D 1 and d 232 it is 116 / 8 = 14.
      H3D = Convert.ToInt32(Percent3D * d / 2) / 8;

      LoadImage("pieLight" + effect + ".png");
      LoadImage("pieShadow.png");

      // Only drawing after this line is squashed; the background above covers the full bitmap
      // unscaled.
      g.ScaleTransform(1f, 0.5f);

      // Angles use the GDI+ convention, degrees clockwise from the positive x axis, so -90 is the
      // top of the pie.
      float StartAngle = -90;
      List<float> arcStart = new List<float>();
      List<float> arcSweep = new List<float>();
      List<int> dataItemNo = new List<int>();
      for (int i = 0; i < NoOfItemsPerSerie; i++)
      {
        // A value of 0 or less has no share, as it has none of the total, so its slice sweeps
        // nothing, and a series without a positive value divides nothing by zero.
        double value = Convert.ToDouble(data.Rows[i][x[0]]);
        float SweepAngle = value > 0 ? (float)(value / suma * 360) : 0;
        // Slices starting on the right half are appended in order, and the rest are pushed to the
        // front in reverse, giving the paint order. Four equal values with starts -90, 0, 90 and
        // 180 end up drawn as 180, 90, -90, 0.
        if (StartAngle < 90)
        {
          arcStart.Add(StartAngle);
          arcSweep.Add(SweepAngle);
          dataItemNo.Add(i);
        }
        else
        {
          arcStart.Insert(0, StartAngle);
          arcSweep.Insert(0, SweepAngle);
          dataItemNo.Insert(0, i);
        }

        StartAngle += SweepAngle;
      }

      int cx = x1 + d / 2;
      int cy = y1 + d / 2;

      // Each shadow is the slice's bottom face, shifted by the explosion offset and ShadowOffset,
      // filled with translucent black before any slice, so slices cover it.
      if (ShadowIsDrawn)
      {
        for (int i = 0; i < NoOfItemsPerSerie; i++)
        {
          float sa = arcSweep[i];
          StartAngle = arcStart[i];

          double ar = (StartAngle + sa / 2) / 180 * Math.PI;

          int px = Convert.ToInt32(exp * Math.Cos(ar));
          int py = Convert.ToInt32(exp * Math.Sin(ar));

          int x2 = Convert.ToInt32(d / 2 * Math.Cos((StartAngle + sa) / 180 * Math.PI)) + px;
          int y2 = Convert.ToInt32(d / 2 * Math.Sin((StartAngle + sa) / 180 * Math.PI)) + py;

          int xx2 = Convert.ToInt32(d0 / 2 * Math.Cos((StartAngle + sa) / 180 * Math.PI)) + px;
          int yy2 = Convert.ToInt32(d0 / 2 * Math.Sin((StartAngle + sa) / 180 * Math.PI)) + py;

          GraphicsPath gp = new GraphicsPath();

          gp.AddArc(x1 + px + ShadowOffset.X, y1 + H3D + py + ShadowOffset.Y, d, d, StartAngle, sa);
          gp.AddLine(cx + x2 + ShadowOffset.X, cy + H3D + y2 + ShadowOffset.Y, cx + xx2 + ShadowOffset.X, cy + H3D + yy2 + ShadowOffset.Y);
          gp.AddArc(x1 + px + (d - d0) / 2 + ShadowOffset.X, y1 + H3D + py + (d - d0) / 2 + ShadowOffset.Y, d0, d0, StartAngle + sa, -sa);
          gp.CloseFigure();

          g.FillPath(shadowBrush, gp);
          gp.Dispose();
        }
      }

      List<Label> labels = new List<Label>();

      for (int i = 0; i < NoOfItemsPerSerie; i++)
      {
        float sa = arcSweep[i];
        StartAngle = arcStart[i];
        int itemNo = dataItemNo[i];

        double ar = (StartAngle + sa / 2) / 180 * Math.PI;

        // Explosion offset along the slice bisector: a slice centered on 0 degrees with exp 24
        // gets px 24, py 0.
        int px = Convert.ToInt32(exp * Math.Cos(ar));
        int py = Convert.ToInt32(exp * Math.Sin(ar));

        // Offsets from the center to the end (x2, y2) and start (x3, y3) points on the outer rim,
        // and to the matching xx points on the hole's rim, all including the explosion offset.
        int x2 = Convert.ToInt32(d / 2 * Math.Cos((StartAngle + sa) / 180 * Math.PI)) + px;
        int y2 = Convert.ToInt32(d / 2 * Math.Sin((StartAngle + sa) / 180 * Math.PI)) + py;

        int x3 = Convert.ToInt32(d / 2 * Math.Cos((StartAngle) / 180 * Math.PI)) + px;
        int y3 = Convert.ToInt32(d / 2 * Math.Sin((StartAngle) / 180 * Math.PI)) + py;

        int xx2 = Convert.ToInt32(d0 / 2 * Math.Cos((StartAngle + sa) / 180 * Math.PI)) + px;
        int yy2 = Convert.ToInt32(d0 / 2 * Math.Sin((StartAngle + sa) / 180 * Math.PI)) + py;

        int xx3 = Convert.ToInt32(d0 / 2 * Math.Cos((StartAngle) / 180 * Math.PI)) + px;
        int yy3 = Convert.ToInt32(d0 / 2 * Math.Sin((StartAngle) / 180 * Math.PI)) + py;

        GraphicsPath gp = new GraphicsPath();
        // The region gathers the slice's faces so one fill paints them: the radial walls at the
        // end and start angles, each a quad from hole to rim spanning -H3D to +H3D.
        gp.AddPolygon(new PointF[] { new PointF(cx + xx2, cy + yy2 - H3D), new PointF(cx + xx2, cy + yy2 + H3D), new PointF(cx + x2, cy + y2 + H3D), new PointF(cx + x2, cy + y2 - H3D) });
        Region region = new Region(gp);
        gp = new GraphicsPath();
        gp.AddPolygon(new PointF[] { new PointF(cx + xx3, cy + yy3 - H3D), new PointF(cx + xx3, cy + yy3 + H3D), new PointF(cx + x3, cy + y3 + H3D), new PointF(cx + x3, cy + y3 - H3D) });
        region.Union(new Region(gp));

        gp = new GraphicsPath();
        // Outer curved wall: the bottom arc, up the end edge, then the top arc back, closed; the
        // next path builds the hole's wall the same way.
        gp.AddArc(x1 + px, y1 + H3D + py, d, d, StartAngle, sa);
        gp.AddLine(cx + x2, cy + y2 + H3D, cx + x2, cy + y2 - H3D);
        gp.AddArc(x1 + px, y1 - H3D + py, d, d, StartAngle + sa, -sa);
        gp.CloseFigure();
        region.Union(new Region(gp));

        gp = new GraphicsPath();
        gp.AddArc(x1 + px + (d - d0) / 2, y1 + H3D + py + (d - d0) / 2, d0, d0, StartAngle, sa);
        gp.AddLine(cx + xx2, cy + yy2 + H3D, cx + xx2, cy + yy2 - H3D);
        gp.AddArc(x1 + px + (d - d0) / 2, y1 - H3D + py + (d - d0) / 2, d0, d0, StartAngle + sa, -sa);
        gp.CloseFigure();
        region.Union(new Region(gp));

        // A slice crossing 0 degrees gets an extra radial quad at 0 and an outer wall piece from
        // its start to 0, and a vertical outline at the rim's rightmost point.
        if (StartAngle < 0 && StartAngle + sa > 0)
        {
          int ax = d / 2 + px;
          int ay = py;
          int axx = d0 / 2 + px;
          int ayy = py;

          gp = new GraphicsPath();
          gp.AddPolygon(new PointF[] { new PointF(cx + axx, cy + ayy - H3D), new PointF(cx + axx, cy + ayy + H3D), new PointF(cx + ax, cy + ay + H3D), new PointF(cx + ax, cy + ay - H3D) });
          region.Union(new Region(gp));
          gp = new GraphicsPath();
          gp.AddArc(x1 + px, y1 + H3D + py, d, d, StartAngle, -StartAngle);
          gp.AddLine(cx + ax, cy + ay + H3D, cx + ax, cy + ay - H3D);
          gp.AddArc(x1 + px, y1 - H3D + py, d, d, 0, StartAngle);
          gp.CloseFigure();
          region.Union(new Region(gp));

          g.DrawLine(pen, cx + ax, cy + ay + H3D, cx + ax, cy + ay - H3D);
        }

        // Same for a slice crossing 180 degrees, at the leftmost point, without an extra wall
        // piece.
        if (StartAngle < 180 && StartAngle + sa > 180)
        {
          int ax = -d / 2 + px;
          int ay = py;
          int axx = -d0 / 2 + px;
          int ayy = py;

          gp = new GraphicsPath();
          gp.AddPolygon(new PointF[] { new PointF(cx + axx, cy + ayy - H3D), new PointF(cx + axx, cy + ayy + H3D), new PointF(cx + ax, cy + ay + H3D), new PointF(cx + ax, cy + ay - H3D) });
          region.Union(new Region(gp));

          g.DrawLine(pen, cx + ax, cy + ay + H3D, cx + ax, cy + ay - H3D);
        }

        // Top face, unioned last; gp keeps this path so its outline can be drawn after the fill.
        gp = new GraphicsPath();
        gp.AddArc(x1 + px, y1 - H3D + py, d, d, StartAngle, sa);
        gp.AddLine(cx + x2, cy + y2 - H3D, cx + xx2, cy + yy2 - H3D);
        gp.AddArc(x1 + px + (d - d0) / 2, y1 - H3D + py + (d - d0) / 2, d0, d0, StartAngle + sa, -sa);
        gp.CloseFigure();
        region.Union(new Region(gp));

        // Colours cycle through col by data item index, so item 5 with 4 colours reuses the
        // second.
        using (Brush sliceBrush = new SolidBrush(Color.FromArgb(alpha, col[itemNo % col.Count])))
          g.FillRegion(sliceBrush, region);

        g.DrawPath(pen, gp);

        // Bottom edges use the half-alpha pen, as the fill covers most of them.
        g.DrawArc(dimBorderPen, x1 + px, y1 + H3D + py, d, d, StartAngle, sa);
        g.DrawArc(dimBorderPen, x1 + px + (d - d0) / 2, y1 + H3D + py + (d - d0) / 2, d0, d0, StartAngle, sa);
        g.DrawLine(dimBorderPen, cx + x2, cy + y2 + H3D, cx + xx2, cy + yy2 + H3D);
        g.DrawLine(dimBorderPen, cx + x3, cy + y3 + H3D, cx + xx3, cy + yy3 + H3D);

        Pen borderPen = null;
        // The hole's vertical edge at an angle gets the full pen only when its sine is negative,
        // which is the upper, back half of the ellipse; front ones stay dim.
        if (Math.Sin((StartAngle + sa) / 180 * Math.PI) < 0)
        {
          borderPen = pen;
        }
        else
        {
          borderPen = dimBorderPen;
        }
        g.DrawLine(borderPen, cx + xx2, cy - H3D + yy2, cx + xx2, cy + H3D + yy2);

        if (Math.Sin((StartAngle) / 180 * Math.PI) < 0)
        {
          borderPen = pen;
        }
        else
        {
          borderPen = dimBorderPen;
        }
        g.DrawLine(borderPen, cx + xx3, cy - H3D + yy3, cx + xx3, cy + H3D + yy3);

        // Outer rim edges take the full pen in the front half, or at the end edge when the start
        // lies right of center and at the start edge when it lies left.
        if (Math.Sin((StartAngle + sa) / 180 * Math.PI) >= 0 || Math.Cos(StartAngle / 180 * Math.PI) > 0)
        {
          borderPen = pen;
        }
        else
        {
          borderPen = dimBorderPen;
        }
        g.DrawLine(borderPen, cx + x2, cy + y2 - H3D, cx + x2, cy + H3D + y2);

        if (Math.Sin((StartAngle) / 180 * Math.PI) >= 0 || Math.Cos(StartAngle / 180 * Math.PI) < 0)
        {
          borderPen = pen;
        }
        else
        {
          borderPen = dimBorderPen;
        }
        g.DrawLine(borderPen, cx + x3, cy + y3 + H3D, cx + x3, cy - H3D + y3);
        region.Dispose();
        gp.Dispose();


        // For xmlChart each end is turned into 90 minus its GDI angle, folded into (-180, 180]:
        // Atan2(sin, -cos) of the angle from the top yields 180 minus it. A slice from 0 sweeping
        // 90 maps to 0 and 90.
        double startFromTop = StartAngle + 90;
        double endFromTop = StartAngle + 90 + sa;

        double sinStart = Math.Sin(startFromTop / 180 * Math.PI);
        double sinEnd = Math.Sin(endFromTop / 180 * Math.PI);
        double cosStart = Math.Cos(startFromTop / 180 * Math.PI);
        double cosEnd = Math.Cos(endFromTop / 180 * Math.PI);

        double radStart = Math.Atan2(sinStart, -cosStart);
        if (radStart == -Math.PI)
        {
          radStart += 2 * Math.PI;
        }
        double radSweep = Math.Atan2(sinEnd, -cosEnd);
        if (radSweep == -Math.PI)
        {
          radSweep += 2 * Math.PI;
        }

        float sStart = Convert.ToSingle(Math.Min(radStart, radSweep) * 180 / Math.PI);
        float sSweep = Convert.ToSingle(Math.Max(radStart, radSweep) * 180 / Math.PI);
        // If the min/max span differs from sa by over one degree, the two ends straddle the ±180
        // seam, so they are swapped and the start is moved down by 360 to keep start below end
        // with span sa.
        if (Math.Abs(sSweep - sStart - sa) > 1)
        {
          float xsStart = sStart;
          sStart = sSweep;
          sSweep = xsStart;
          sStart -= 360;
        }


        // Thickness is passed whole as 2*H3D, and the center includes the explosion offset so the
        // recorded slice matches the drawn one.
        xmlChart.AddDonut3D(sStart, sSweep, d / 2, d0 / 2, 2 * H3D, cx + px, cy + py, col[itemNo % col.Count], alpha, getNavigateUrl(getID(itemNo) + "||" + itemNo), getToolTip(itemNo));

        if (ValueLabelsFont != null && ValueLabelsFormatString != string.Empty)
        {
          // The formatted value is the slice's fraction of the total, sa/360; a 90 degree slice
          // passes 0.25.
          string label = string.Format(ValueLabelsFormatString, sa / 360);
          SizeF labelSize = g.MeasureString(label, ValueLabelsFont);

          // Labels sit on the top face, midway between hole and rim on the bisector, centred on
          // their measured size.
          int lx = cx + Convert.ToInt32((d + d0) / 4 * Math.Cos((StartAngle + sa / 2) / 180 * Math.PI)) + px;
          int ly = cy - H3D + Convert.ToInt32((d0 + d) / 4 * Math.Sin((StartAngle + sa / 2) / 180 * Math.PI)) + py;

          labels.Add(new Label(label, lx - labelSize.Width / 2, ly - labelSize.Height / 2 + 1, labelSize));
        }
      }

      // Labels are drawn after every slice so none is covered; the height is doubled to match the
      // half-height transform.
      Label.DrawList(labels, g, ValueLabelsFont, Brushes.Black, graphWidth, graphHeight * 2, 0, 0);
      // Only bm outlives the call and belongs to the caller.
      g.Dispose();
      pen.Dispose();
      dimBorderPen.Dispose();
      shadowBrush.Dispose();

      return bm;
    }
  }
}
