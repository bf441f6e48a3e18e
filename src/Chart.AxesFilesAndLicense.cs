/*
 * Draws the axis backgrounds for the bar-style and radar charts and mirrors most of each shape
 * into xmlChart, so the drawn image and its recorded description match. It also locates and clears
 * generated image files, loads embedded images and checks the license when running outside a web
 * request. drawYAxis sets the phase to Background, clips the bevelled plot area, fills it, then
 * draws stripes, ticks, grid bands and the Y name. It also stores negativeOffset and ScaleBreakPos
 * in fields. drawXAxis adds labels, vertical grid lines and regression text, then closes the mask
 * and switches xmlChart to the Ellements phase. drawRadarAxis does the same work for polygonal
 * rings and opens and closes its own phase.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Web;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace ChartControl
{
    public partial class Chart
    {
        /// <summary>
        /// Values map to pixels as graphHeight - value/diffY*(graphHeight - ScaleBreakHeight) +
        /// offsetYTop, with the break span taken out of values above it. Zero sits negativeOffset
        /// pixels above the bottom edge. depth is the size of the 3D bevel: the left side face runs
        /// depth pixels right and up from offsetX, and the back wall starts at offsetX + depth.
        /// </summary>
        private void drawYAxis(Graphics g, decimal lowest, decimal heighest, int offsetYTop, int offsetYBottom, int offsetX, int depth)
        {
            // Everything recorded into xmlChart until drawXAxis resets the phase counts as
            // background.
            xmlChart.CurrentPhase = Phase.Background;
            decimal diffY = heighest - lowest;

            // The values hidden by the scale break leave the range. For example, with lowest 0 and
            // heighest 1000 and a break of 100–900, diffY becomes 200. With heighest 500 and the
            // same break, only 500 - 100 is removed, so diffY is 100 and the range ends at the
            // break.
            if (ScaleBreakMax < heighest)
                diffY -= ((ScaleBreakMax - ScaleBreakMin));
            else if (ScaleBreakMin < heighest)
                diffY -= ((heighest - ScaleBreakMin));

            
            // Stops the value-to-pixel divisions below from dividing by zero when all values are
            // equal.
            if (diffY == 0)
                diffY = 1;

            // Only the part of the height outside the break is passed as usable, and every mapping
            // below scales by that same reduced height.
            int intervalY = determineYInterval(diffY, graphHeight - ScaleBreakHeight, 30);

            negativeOffset = 0;
            if (lowest < 0)
            {
                // Pixel height of the part below zero. For example, lowest -20, diffY 120 and a
                // usable height of 240 give 40. Ticks, stripes and grid subtract it so that value
                // -20 lands on the bottom edge.
                negativeOffset = (int)(-lowest * (graphHeight - ScaleBreakHeight) / diffY);
            }

            decimal rCeil = 0;
            // First multiple of the interval at or above lowest. For example, lowest -25 and
            // interval 10 give Math.Ceiling(-2.5) * 10 = -20.
            if (intervalY > 0)
                rCeil = Math.Ceiling(lowest / intervalY) * intervalY;

            Font labelFont = LabelsFont; 

            // Five pixels left of the plot edge, so xAxis + 5 throughout is offsetX itself, the
            // front-left edge.
            int xAxis = offsetX - 5;

            Brush blackBrush = new SolidBrush(Color.Black);
            Brush greyBrush = new SolidBrush(Color.FromArgb(BackgroundDarkening, Color.Black));
            Pen blackPen = new Pen(blackBrush, 1);

            // The closed outline of the plot, running clockwise from the left edge at y = depth.
            // It takes in the top-left bevel, the top, the right edge down to depth above the
            // bottom, the bottom-right bevel and the bottom, then returns to its first point.
            Point[] pointset = new Point[] { 
                    new Point(offsetX, depth),
                    new Point(offsetX + depth,0),
                    new Point(offsetX + graphWidth -1 , 0),
                    new Point(offsetX + graphWidth -1 , graphHeight + offsetYTop-depth),
                    new Point(offsetX + graphWidth - depth, graphHeight + offsetYTop),
                    new Point(offsetX, graphHeight + offsetYTop),
                    new Point(offsetX,depth)
                    };

            // The empty triangle above the top-left bevel, between the left edge and the back
            // wall.
            Point[] flank = new Point[] { pointset[0], new Point(offsetX, 0), pointset[1] };
            GraphicsPath gp = new GraphicsPath();
            gp.AddPolygon(flank);
            
            // The empty triangle below the bottom-right bevel, shifted one pixel right and down so
            // the outline drawn on the bevel itself is not cut away.
            flank = new Point[] {
                        new Point(offsetX + graphWidth + 1, graphHeight + offsetYTop - depth + 1),
                        new Point(offsetX + graphWidth + 1, graphHeight + offsetYTop+1),
                        new Point(offsetX + graphWidth - depth + 1, graphHeight + offsetYTop+1)
                    };
            gp.AddPolygon(flank);
            
            // The region starts as the visible bounds (an infinite region fails to XOR under
            // libgdiplus), so XOR with the two corner triangles leaves everything except them. The
            // fill below then stays inside the bevelled outline. The clip is not reset in this
            // method, so the rest of its drawing is also kept out of those corners.
            Region ClippingZone = new Region(g.VisibleClipBounds);
            ClippingZone.Xor(gp);
            g.Clip = ClippingZone;
            

            // The rectangle covers the whole plot box, and the clip trims its two corners to the
            // bevel.
            g.FillRectangle(new SolidBrush(BackColor), offsetX, 0, graphWidth, graphHeight + offsetYTop);

            g.DrawLines(blackPen, pointset);
            xmlChart.AddBackgroundMask(pointset);
            // Records the same background fill for xmlChart, which has no clip, while the mask
            // added just before carries the bevelled shape.
            xmlChart.addBar( graphHeight + offsetYTop, graphWidth , offsetX, 0,new ColorItem(BackColor).ToString() , 255,0,0,string.Empty,string.Empty);


            // Recorded only, because the outline drawn with DrawLines already paints the
            // front-left edge on g.
            xmlChart.addLine(xAxis + 5, 0, xAxis + 5, graphHeight + offsetYTop, 1, "0", 255);
            // Left edge of the back wall, depth pixels right of the front edge. It starts at
            // -depth, so the part above the image is simply not painted.
            g.DrawLine(blackPen, xAxis + 5 + depth, -depth, xAxis + 5 + depth, graphHeight + offsetYTop - depth);
            xmlChart.addLine(xAxis + 5 +depth, - depth, xAxis + 5 +  depth, graphHeight + offsetYTop - depth, 1, "0", 255);
            
            // ScaleBreakPos is recomputed only when a break exists, and the checks below that use
            // it also require a non-empty break.
            if (ScaleBreakMax > ScaleBreakMin)
            {
                ScaleBreakPos = graphHeight - Convert.ToInt32(ScaleBreakMin / diffY * (graphHeight - ScaleBreakHeight)) + offsetYTop;
            }

            foreach (BackgroundStripe stripe in BackgroundStripes)
            {
                decimal min = stripe.MinValue;
                decimal max = stripe.MaxValue;

                // An end inside the break snaps to its edge: the stripe shows from the top of the
                // break up, or from below up to the break.
                if (min > ScaleBreakMin && min < ScaleBreakMax)
                {
                    min = ScaleBreakMax;
                }
                if (max > ScaleBreakMin && max < ScaleBreakMax)
                {
                    max = ScaleBreakMin;
                }

                // Values above the break move down by the break span, the same compression that
                // was applied to diffY.
                if (min >= ScaleBreakMax)
                    min -= (ScaleBreakMax - ScaleBreakMin);
              
                if (max >= ScaleBreakMax)
                    max -= (ScaleBreakMax - ScaleBreakMin);

                // For example, graphHeight 200, no break height, diffY 100, a value of 25 and
                // offsetYTop 10 give 200 - 50 + 10 = 160.
                int minYstripe = graphHeight - Convert.ToInt32(min / diffY * (graphHeight - ScaleBreakHeight)) + offsetYTop;
                int maxYstripe = graphHeight - Convert.ToInt32(max / diffY * (graphHeight - ScaleBreakHeight)) + offsetYTop;

                // Values above the top are pinned to the top edge instead of going off the image.
                if (minYstripe < 0)
                    minYstripe = 0;
               
                if (maxYstripe < 0)
                    maxYstripe = 0;

                // Positions above the break move up by the break's pixel height, which leaves a
                // gap of that height where the break is shown.
                if (minYstripe < ScaleBreakPos && ScaleBreakMax != ScaleBreakMin)
                    minYstripe -= ScaleBreakHeight;
                if (maxYstripe < ScaleBreakPos && ScaleBreakMax != ScaleBreakMin)
                    maxYstripe -= ScaleBreakHeight;
                // Lifted by negativeOffset, as the ticks and grid lines are.
                minYstripe -= negativeOffset;
                maxYstripe -= negativeOffset;

                if (minYstripe != maxYstripe) // if its a stripe
                {
                    // The stripe's part on the left side face, a parallelogram slanting up and
                    // right by depth between the two value heights.
                    Point[] stripeShapePoints = new Point[] {
                                new Point(xAxis + 5, minYstripe),
                                new Point(xAxis + 5, maxYstripe),
                                new Point(xAxis + 5 + depth, maxYstripe - depth),
                                new Point(xAxis + 5 + depth,minYstripe - depth)                    
                                };
                    using (SolidBrush stripeBrush = new SolidBrush(stripe.BrushColor))
                    {
                        g.FillPolygon(stripeBrush, stripeShapePoints);
                        // The stripe's part on the back wall, shifted up by depth to match the
                        // side face. Its width runs past the right edge, and the clip trims it.
                        g.FillRectangle(stripeBrush, xAxis + 5 + depth, maxYstripe - depth, graphWidth + offsetX - depth, minYstripe - maxYstripe);
                    }

                   
                    // The recorded bar takes its height as max minus min and starts at the min
                    // position, which is the reverse of the corners used for g.
                    xmlChart.addBar(maxYstripe - minYstripe,  graphWidth  - depth , xAxis + 5 +depth, minYstripe - depth,new ColorItem(stripe.BrushColor).ToString() , stripe.BrushColor.A,0,0,string.Empty,string.Empty);
                    xmlChart.addQuadrilater(stripeShapePoints[0].X,stripeShapePoints[0].Y,stripeShapePoints[1].X, stripeShapePoints[1].Y, stripeShapePoints[2].X, stripeShapePoints[2].Y, stripeShapePoints[3].X, stripeShapePoints[3].Y,0, new ColorItem(stripe.BrushColor).ToString(),stripe.BrushColor.A);
                }
                else
                {
                    // Both ends map to the same pixel, so the stripe becomes a 3-pixel line across
                    // the side face and the back wall.
                    Pen stripePen = new Pen(stripe.BrushColor, 3f);
                    g.DrawLine(stripePen,
                                   new Point(xAxis + 5,maxYstripe),
                                   new Point(xAxis + 5 + depth,maxYstripe - depth));
                    xmlChart.addLine(xAxis + 5,  maxYstripe, xAxis + 5 + depth, maxYstripe - depth, 3, new ColorItem(stripe.BrushColor).ToString(), stripe.BrushColor.A);
                    
                    g.DrawLine(stripePen,
                            new Point(xAxis + 5+depth, maxYstripe - depth),
                            new Point(xAxis + 5 + graphWidth + offsetX - depth, maxYstripe - depth));
                    xmlChart.addLine(xAxis + 5 + depth, maxYstripe - depth, xAxis + 5 + graphWidth + offsetX - depth, maxYstripe - depth, 3, new ColorItem(stripe.BrushColor).ToString(), stripe.BrushColor.A);
                    stripePen.Dispose();
                }
            }



            int Counter;
            int lastY;

            Counter = 0;
            lastY = -1;
            bool addLabel;
            string strValue;
            decimal iaxis;
            int graphY;
            // Runs one interval past heighest so that a grid band or line can close above the last
            // labelled value. Only ticks at or below heighest get a label.
            for (; rCeil < heighest + 2 * intervalY; rCeil += intervalY)
            {               
                addLabel = true;
                // A tick inside the break jumps ahead to the first multiple of the interval at or
                // above ScaleBreakMax, and the loop's own step then adds one more interval. For
                // example, with a break of 100–500 and interval 50, tick 150 is followed by 550.
                if(rCeil > ScaleBreakMin && rCeil< ScaleBreakMax)
                {
                    rCeil += Math.Ceiling((ScaleBreakMax - rCeil) / intervalY) * intervalY;
                    continue;
                }

                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // neighbour, and throws OverflowException outside the Int32 range.
                strValue = Convert.ToInt32(rCeil).ToString();

                iaxis = rCeil;
                if (rCeil >= ScaleBreakMax)
                    iaxis -= (ScaleBreakMax - ScaleBreakMin);
                // Uses the same mapping as the stripes. negativeOffset is left out here and
                // subtracted where the tick is drawn.
                graphY = graphHeight - Convert.ToInt32((iaxis) / diffY * (graphHeight - ScaleBreakHeight)) + offsetYTop;

                if (graphY < 0)
                    graphY = 0;

                if (graphY < ScaleBreakPos && ScaleBreakMax != ScaleBreakMin)
                    graphY -= ScaleBreakHeight;

                // The tick at the lower edge of the break keeps its grid line but gets no label.
                if (rCeil == ScaleBreakMin)
                {
                    addLabel = false;
                }

                SizeF size = g.MeasureString(strValue, labelFont);
                // Labels are right-aligned two pixels past xAxis and centred on the tick height.
                if (rCeil <= heighest)
                {
                    if (addLabel)
                    {
                        g.DrawString(strValue,
                                         labelFont,
                                         blackBrush,
                                         2 + xAxis - size.Width, graphY - size.Height / 2 - negativeOffset);
                        xmlChart.AddLabel(strValue, 2 + xAxis - size.Width, graphY - size.Height / 2 - negativeOffset, 0, labelFont, false);
                    }
                }
                // The zero line is drawn even when the grid is off. The alternating bands below
                // can therefore appear at zero too.
                if (DrawGrid || rCeil == 0)
                {
                    // Every second tick shades the band between itself and the previous tick, on
                    // both the side face and the back wall. lastY starts at -1 and is 0 only for a
                    // tick clamped to the top, so neither of those opens a band.
                    if (Counter % 2 == 0 && lastY > 0)
                    {
                        Point[] odd = new Point[] {
                    new Point(xAxis + 5, graphY + 1 - negativeOffset),
                    new Point(xAxis + 5, graphY + 1+ lastY - graphY - negativeOffset),
                    new Point(xAxis + 5 + depth, graphY + 1 + lastY - graphY - depth - negativeOffset),
                    new Point(xAxis + 5 + depth, graphY + 1 - depth - negativeOffset)
                    };
                        g.FillPolygon(greyBrush, odd);
                        g.FillRectangle(greyBrush,
                        xAxis + 5 + depth,
                        graphY + 1 - depth - negativeOffset,
                        graphWidth + offsetX - depth,
                        lastY - graphY);
                        xmlChart.addBar(lastY - graphY, graphWidth - depth, xAxis + 5 + depth, graphY + 1 - depth - negativeOffset, "0", BackgroundDarkening, 0,0,string.Empty,string.Empty);
                        xmlChart.addQuadrilater(odd[0].X, odd[0].Y, odd[1].X, odd[1].Y, odd[2].X, odd[2].Y, odd[3].X, odd[3].Y, 0, "0",BackgroundDarkening );
                        
                    }
                    // Grid lines sit one pixel above the tick height: first a diagonal across the
                    // side face, then a horizontal line across the back wall.
                    g.DrawLine(blackPen,
                                           xAxis + 5, graphY - 1 - negativeOffset,
                                           xAxis + 5 + depth, graphY - 1 - depth - negativeOffset);
                    xmlChart.addLine(xAxis + 5, graphY - 1 - negativeOffset, xAxis + 5 + depth, graphY - 1 - depth - negativeOffset,1,"0",255);
                    
                    g.DrawLine(blackPen,
                        xAxis + 5 + depth, graphY - 1 - depth - negativeOffset,
                        graphWidth + offsetX, graphY - 1 - depth - negativeOffset);
                    xmlChart.addLine(xAxis + 5 + depth, graphY - 1 - depth - negativeOffset, graphWidth + offsetX, graphY - 1 - depth - negativeOffset, 1, "0", 255);
                    


                }
                // Stored before negativeOffset is subtracted. The band height lastY - graphY is a
                // difference, so the offset cancels out.
                lastY = graphY;

                Counter++;
            }

            
            if (YName != string.Empty && YName != null)
            {
                labelFont = AxisLabelFont; 
                SizeF axisYSize = g.MeasureString(YName, labelFont);
                float xl = 5; 
                // The text is rotated -90° and so runs upward from its origin. Setting the origin
                // at offsetYTop + (graphHeight + textWidth)/2 centres it. For example, graphHeight
                // 200, a width of 60 and a top of 10 give 140, so the text spans 140 up to 80
                // around the centre at 110.
                float yl = offsetYTop + axisYSize.Width + (graphHeight - axisYSize.Width) / 2;
                g.TranslateTransform(xl, yl);
                g.RotateTransform(-90);
                g.DrawString(YName, labelFont, blackBrush, 0, 0);
                xmlChart.AddLabel(YName, xl, yl,-90,labelFont,false );
                // Resets the whole transform. Because the clip was set in device space, it stays
                // in place for the remaining calls.
                g.ResetTransform();

            }
            // g keeps its own copy of the clip, so the zone is released with the rest.
            blackBrush.Dispose();
            greyBrush.Dispose();
            blackPen.Dispose();
            gp.Dispose();
            ClippingZone.Dispose();
        }

        /// <summary>
        /// Width reserved left of the plot. It is the width of as many '8' characters as heighest
        /// has integer digits, capped at 32, plus 10 pixels, plus the Y name's line height and 5
        /// when a name is set. For example, heighest 12345 measures "88888". A minus sign also
        /// counts as a digit here.
        /// </summary>
        private int ComputeYAxisSpace(Graphics g, decimal heighest)
        {
            Font labelFont = LabelsFont;


            string str = "88888888888888888888888888888888";

            // Throws OverflowException when heighest is outside the Int32 range.
            int length = Convert.ToInt32(heighest).ToString().Length;

            if (length > str.Length)
                length = str.Length;
            SizeF size = g.MeasureString(str.Substring(0,length), labelFont);

            float sizew = 0;
            if (YName != string.Empty && YName != null)
            {
                labelFont = AxisLabelFont;
                SizeF axisYSize = g.MeasureString(YName, labelFont);
                sizew = axisYSize.Height + 5; //left spacer
            }

            return Convert.ToInt32(size.Width + 10 + sizew);
        }
        /// <summary>
        /// Height reserved below the plot: only the X name's line height when there are no category
        /// labels, otherwise room for the longest formatted label measured as '8' characters,
        /// capped at 49.
        /// </summary>
        private int ComputeXAxisSpace(Graphics g, int width)
        {

            float sizew = 0;
            if (XName != string.Empty && XName != null)
            {
                Font axisFont = AxisLabelFont; 
                SizeF axisYSize = g.MeasureString(XName, axisFont);
                sizew = axisYSize.Height;
               
            }
            if (XAxisLabels == string.Empty || XAxisLabels == null)
            {
                return Convert.ToInt32(sizew);
            }
            int length = 0;
            
            // Each row is formatted with LabelsFormatString so the length matches the text
            // drawXAxis will draw.
            foreach (DataRow row in data.Rows)
            {
                string elem = string.Format(LabelsFormatString,row[XAxisLabels]);
                if (elem.Length > length)
                {
                    length = elem.Length;
                }
            }


            Font font = LabelsFont;
            string str = "8888888888888888888888888888888888888888888888888";

            if (length > str.Length)
                length = str.Length;
            SizeF size = g.MeasureString(str.Substring(0, length), font);

            // When the label takes up less than 80% of width, it is laid flat and needs its height
            // plus 20. Otherwise it is treated as rotated 45°, whose vertical extent is width/√2.
            // For example, a width of 100 reserves 71 pixels plus the name height and 20.
            if (size.Width < width *0.8)
            {
                return Convert.ToInt32(size.Height + 20 + sizew);
            }
            //diagonal labels
            return Convert.ToInt32(Math.Sqrt(size.Width * size.Width / 2) + sizew) + 20;

        }
        /// <summary>
        /// Here the graphHeight parameter hides the field of the same name, while graphWidth and
        /// offsetYBottom still come from fields. Labels are laid flat only when the longest label,
        /// measured as '8' characters, is narrower than barWidth. This test is separate from the
        /// 80% test in ComputeXAxisSpace.
        /// </summary>
        private void drawXAxis(Graphics g, int offsetX, float barWidth, int depth, int graphHeight, int offsetTop, int Spacer, bool fixLabel)
        {
            

            Font labelFont = LabelsFont; 

            Brush blackBrush = new SolidBrush(Color.Black);
            Brush transparentBrush = new SolidBrush(Color.FromArgb(whiteTransparency, Color.White));
            Pen transparentPen = new Pen(transparentBrush);
            Pen blackPen = new Pen(blackBrush);
            // Without a label column, neither category labels nor vertical grid lines are drawn.
            if (XAxisLabels != string.Empty && XAxisLabels != null)
            {


                SizeF size;

                int length = 0;
                foreach (DataRow row in data.Rows)
                {
                    string pat = string.Format(LabelsFormatString, row[XAxisLabels]);
                    if (pat.Length > length)
                    {
                        length = pat.Length;
                    }
                }
                string str = "8888888888888888888888888888888888888888888888888";

                if (length > str.Length)
                    length = str.Length;
                size = g.MeasureString(str.Substring(0, length), labelFont);



                int c = 0;
                string valStr;
                if (size.Width < barWidth)
                {
                    foreach (DataRow row in data.Rows)
                    {
                        valStr = string.Format(LabelsFormatString, row[XAxisLabels]);
                        // A DBNull cell draws as an empty string, although the formatted value is
                        // still computed first.
                        str = row[XAxisLabels] != DBNull.Value ? valStr : string.Empty;
                        size = g.MeasureString(str, labelFont);
                        // Centres the label on the right end of bar slot c, moved left by Spacer.
                        // fixLabel moves it half a bar further right.
                        float x =  offsetX + barWidth * (1 + c) - Spacer - size.Width / 2 ;
                        if (fixLabel )
                        {
                            x += barWidth/2;
                        }
                        g.DrawString(str,labelFont,blackBrush,
                                       x, graphHeight + offsetTop + 5);
                        xmlChart.AddLabel(str,x ,graphHeight + offsetTop + 5,0,labelFont,false);
                        c++;
                    }
                }
                else
                {
                    double sqrt2 = Math.Sqrt(2);
                    // The anti-alias hint stays set on g after this method returns.
                    g.TextRenderingHint = TextRenderingHint.AntiAlias;
                    // Labels are thinned so that rotated labels about 1.5 text heights apart do
                    // not overlap. For example, a height of 15 and barWidth 10 give 2.25, which
                    // rounds to 2, so every second row is labelled.
                    int step = Convert.ToInt32(size.Height * 1.5 / barWidth);
                    if (step < 1)
                        step = 1;
                    foreach (DataRow row in data.Rows)
                    {
                        // Skipped rows still advance c, so each label keeps its own row's
                        // position.
                        if (c % step != 0)
                        {
                            c++;
                            continue;
                        }
                        valStr = string.Format(LabelsFormatString, row[XAxisLabels]);
                        str = row[XAxisLabels] != DBNull.Value ? valStr : string.Empty;
                        size = g.MeasureString(str, labelFont);
                        // Text rotated -45° runs up and to the right by width/√2 on each axis.
                        // Starting that far left of and below the slot's right end at the plot
                        // bottom makes the label end exactly there.
                        float x = offsetX + barWidth * (1 + c) - size.Width/(float)sqrt2;
                        float y = graphHeight + offsetTop + size.Width /(float)sqrt2  ;
                        g.TranslateTransform(x,y );
                        g.RotateTransform(-45);
                        g.DrawString(str , labelFont, blackBrush, 0, 0);
                        xmlChart.AddLabel( str, x,y,-45,labelFont,false );
                        g.ResetTransform();
                        c++;
                    }
                }

                if (DrawGrid)
                {
                    // size now holds the last label measured in the loops above, and only its
                    // height matters for the step.
                    int step = Convert.ToInt32(size.Height * 1.5 / barWidth);

                    if (step < 1)
                        step = 1;

                    // Five rows past the data are tried, and the x check below stops the lines at
                    // the right edge.
                    for (int i = 0; i < data.Rows.Count + 5; i++)
                    {
                        if (i % step != 0)
                            continue;
                        // Lines fall between bar slots and move right by depth onto the back wall.
                        // Each one runs down the wall and then slants down-left across the floor
                        // to the front.
                        int x = Convert.ToInt32(offsetX + barWidth * (0.5f + i) - Spacer + depth);
                        
                        if (x <= graphWidth + offsetX)
                        {
                            g.DrawLine(blackPen , x, 0, x, graphHeight + offsetTop - depth);
                            xmlChart.addLine(x, 0, x, graphHeight + offsetTop - depth, 1, "0", 255 );
                            g.DrawLine(blackPen , x, graphHeight + offsetTop - depth, x - depth, graphHeight + offsetTop);
                            xmlChart.addLine(x, graphHeight + offsetTop - depth, x - depth, graphHeight + offsetTop,1, "0", 255 );
                            // A one-pixel white, partly transparent twin line to the right of each
                            // black grid line.
                            x++;
                            g.DrawLine(transparentPen , x, 0, x, graphHeight + offsetTop - depth);
                            xmlChart.addLine(x, 0, x, graphHeight + offsetTop - depth, 1, "0xFFFFFF", whiteTransparency);
                            g.DrawLine(transparentPen , x, graphHeight + offsetTop - depth, x - depth, graphHeight + offsetTop);
                            xmlChart.addLine(x, graphHeight + offsetTop - depth, x - depth, graphHeight + offsetTop, 1, "0xFFFFFF", whiteTransparency);
                        }                  

                    }
                }
            }

            string appendValue = string.Empty;
            SizeF EquationTextSize;
            // Only items with both a text and a hint are listed. These lines are drawn on g alone
            // and are not recorded into xmlChart.
            if (ShowRegressionEquations)
            {
                int yPoz = 10;
                foreach (LegendItem li in LegendLabels)
                {
                    if (li.hint != null && li.hint != string.Empty && li.str != null && li.str != string.Empty)
                    {
                        appendValue = li.str + li.hint;
                        EquationTextSize = g.MeasureString(appendValue, ValueLabelsFont);
                        // Stops at the first line that would pass the plot height less offsetTop
                        // and offsetYBottom. yPoz moves down before each line is drawn, so the
                        // first line starts at 10 plus its own height, and lines are 5 pixels
                        // apart.
                        if (yPoz + EquationTextSize.Height > graphHeight - offsetTop - offsetYBottom)
                            break;
                        yPoz += Convert.ToInt32(EquationTextSize.Height);
                        g.DrawString(appendValue, ValueLabelsFont, Brushes.Black, offsetX + depth+10, yPoz);
                        yPoz += 5;
                    }
                }
            }

            // Centred over the plot width and placed so its bottom touches the bottom of the
            // offsetYBottom strip under the plot.
            if (XName != string.Empty && XName != null)
            {
                labelFont = AxisLabelFont; 
                SizeF axisYSize = g.MeasureString(XName, labelFont);
                float x = offsetX + (graphWidth - axisYSize.Width) / 2;
                float y = offsetYBottom + graphHeight + offsetTop - axisYSize.Height + 1;
                g.DrawString(XName, labelFont, blackBrush,
                        x,
                        y);
                xmlChart.AddLabel(XName, x, y, 0, labelFont, false);
            }

            // Closes the background mask that drawYAxis opened with AddBackgroundMask, so later
            // shapes are recorded as elements.
            xmlChart.EndMask();
            xmlChart.CurrentPhase = Phase.Ellements;



        }

        /// <summary>
        /// Draws n sectors around (xc, yc), with radius r standing for heighest and the scale
        /// starting at zero. Each sector runs from angle i*2π/n to (i+1)*2π/n. x uses the sine and
        /// y the cosine, so angle 0 points straight down and growing angles turn towards the right.
        /// heighest must be non-zero, because decimal division by zero throws.
        /// </summary>
        private void drawRadarAxis(Graphics g, int xc, int yc, int r, decimal heighest, int n)
        {
            xmlChart.CurrentPhase = Phase.Background;
            Font labelFont = LabelsFont; 

            Brush blackBrush = new SolidBrush(Color.Black);
            Brush transparentBrush = new SolidBrush(Color.FromArgb(whiteTransparency, Color.White));
            Brush greyBrush = new SolidBrush(Color.FromArgb(BackgroundDarkening, Color.Black));
            Brush bkgrBrush = new SolidBrush(BackColor);
            Pen bkgrPen = new Pen(BackColor);
            Pen blackPen = new Pen(blackBrush);

            decimal diffY = heighest;


            int intervalY = determineYInterval(diffY, r, 15);

            decimal Y = intervalY;
            // Radius of the first interval multiple above heighest. For example, heighest 95 and
            // interval 20 give (4 + 1) * 20 = 100, which is 100/95 of r.
            int R = Convert.ToInt32((Math.Floor(heighest / intervalY) + 1) * intervalY / diffY * r);


            for (int i = 0; i < n; i++)
            {
                double tetha = i * Math.PI * 2 / n;
                double tetha_phi = (i + 1) * Math.PI * 2 / n;

                // The first two points are both the centre, so each background piece is a triangle
                // from the centre out to radius R.
                Point[] skirt = new Point[] {
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha) * 0), Convert.ToInt32(yc + Math.Cos(tetha) * 0)),
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * 0), Convert.ToInt32(yc + Math.Cos(tetha_phi) * 0)),
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * R), Convert.ToInt32(yc + Math.Cos(tetha_phi) * R)),
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha) * R), Convert.ToInt32(yc + Math.Cos(tetha) * R))
                       };
                g.FillPolygon(bkgrBrush,skirt);
                xmlChart.addQuadrilater(skirt[0].X, skirt[0].Y, skirt[1].X, skirt[1].Y, skirt[2].X, skirt[2].Y, skirt[3].X, skirt[3].Y, 1, new ColorItem(BackColor).ToString(), BackColor.A);
            }


            foreach (BackgroundStripe stripe in BackgroundStripes)
            {

                // Stripe radii scale by r directly. Values above heighest are not clamped unless
                // the upper end passes r.
                double minY = Convert.ToDouble(stripe.MinValue / heighest * r);
                double maxY = Convert.ToDouble(stripe.MaxValue / heighest * r);

                // A stripe reaching past the outer radius is drawn only as a line on radius r.
                if (maxY > r)
                {
                    maxY = minY = r;
                }

                for (int i = 0; i < n; i++)
                {
                    double tetha = i * Math.PI * 2 / n;
                    double tetha_phi = (i + 1) * Math.PI * 2 / n;

                    // Equal radii draw a 3-pixel chord at minY in each sector. Otherwise the band
                    // between the two radii is filled.
                    if (minY != maxY)
                    {
                        Point[] skirt = new Point[] {
                         new Point(Convert.ToInt32(xc + Math.Sin(tetha) * minY), Convert.ToInt32(yc + Math.Cos(tetha) * minY)),
                         new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * minY), Convert.ToInt32(yc + Math.Cos(tetha_phi) * minY)),
                         new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * maxY), Convert.ToInt32(yc + Math.Cos(tetha_phi) * maxY)),
                         new Point(Convert.ToInt32(xc + Math.Sin(tetha) * maxY), Convert.ToInt32(yc + Math.Cos(tetha) * maxY))
                           };
                        using (SolidBrush stripeBrush = new SolidBrush(stripe.BrushColor))
                            g.FillPolygon(stripeBrush, skirt);
                        xmlChart.addQuadrilater(skirt[0].X, skirt[0].Y, skirt[1].X, skirt[1].Y, skirt[2].X, skirt[2].Y, skirt[3].X, skirt[3].Y, 1, new ColorItem(stripe.BrushColor).ToString(), stripe.BrushColor.A);
                    }
                    else
                    {
                        Pen stripePen = new Pen(stripe.BrushColor, 3f);
                        g.DrawLine(stripePen,
                            new Point(Convert.ToInt32(xc + Math.Sin(tetha) * minY), Convert.ToInt32(yc + Math.Cos(tetha) * minY)),
                            new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * minY), Convert.ToInt32(yc + Math.Cos(tetha_phi) * minY)));
                        xmlChart.addLine(Convert.ToInt32(xc + Math.Sin(tetha) * minY), Convert.ToInt32(yc + Math.Cos(tetha) * minY), Convert.ToInt32(xc + Math.Sin(tetha_phi) * minY), Convert.ToInt32(yc + Math.Cos(tetha_phi) * minY), 3, new ColorItem(stripe.BrushColor).ToString(), stripe.BrushColor.A);
                        stripePen.Dispose();
                    }
                }               
                
            }



            int Counter = 0;

            
            // One ring per interval from the centre outwards, ending at the first multiple at or
            // above heighest. With heighest 95 and interval 20 the last ring is at 100, which
            // matches R.
            for (; Y < heighest + intervalY; Y += intervalY)
            {
                int curR = Convert.ToInt32(Y / diffY * r);
                // For the first ring prevR is 0, so its segments close at the centre.
                int prevR = Convert.ToInt32((Y - intervalY) / diffY * r);

                for (int i = 0; i < n; i++)
                {
                    double tetha = i * Math.PI * 2 / n;
                    double tetha_phi = (i + 1) * Math.PI * 2 / n;

                     Point[] pointset = new Point[] {
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha) * curR), Convert.ToInt32(yc + Math.Cos(tetha) * curR)),
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * curR), Convert.ToInt32(yc + Math.Cos(tetha_phi) * curR)),
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha_phi) * prevR), Convert.ToInt32(yc + Math.Cos(tetha_phi) * prevR)),
                     new Point(Convert.ToInt32(xc + Math.Sin(tetha) * prevR), Convert.ToInt32(yc + Math.Cos(tetha) * prevR))
                       };
                    if (DrawGrid)
                    {
                        g.DrawPolygon(blackPen, pointset);
                        // The innermost ring has Counter 0 and stays unshaded; the second, fourth
                        // and later even-numbered rings are greyed.
                        if (Counter % 2 == 1)
                        {
                            g.FillPolygon(greyBrush, pointset);
                            xmlChart.addQuadrilater(pointset[0].X, pointset[0].Y, pointset[1].X, pointset[1].Y, pointset[2].X, pointset[2].Y, pointset[3].X, pointset[3].Y, 1, "0x0", BackgroundDarkening);
                        }
                    }
                    else
                    {
                        // With the grid off, the ring outlines are drawn in the background colour,
                        // so no visible lines are left on the background fill.
                        g.DrawPolygon(bkgrPen, pointset);
                    }
                }

                Counter++;
            }

             g.TextRenderingHint = TextRenderingHint.AntiAlias;
             // Value labels sit on the spoke that points right, at each ring's radius. The text is
             // rotated 90° so it runs downward from that point.
             for(Y = intervalY, Counter =0; Y < heighest + intervalY; Y += intervalY)
             {
                string strValue = Convert.ToInt32(Y).ToString();

                int graphY = Convert.ToInt32(Y / diffY * r);
                if (Y <= heighest)
                {
                    g.TranslateTransform(xc + graphY , yc);
                    g.RotateTransform(90);
                    g.DrawString(strValue,
                                        labelFont,
                                        blackBrush,
                                        0 ,
                                        0);
                    g.ResetTransform(); 
                    xmlChart.AddLabel(strValue, xc + graphY, yc, 90, labelFont, false);
                  }

                Counter++;
            }

             // One label per spoke. Row i is read directly, so data must have at least n rows.
             if (XAxisLabels != null && XAxisLabels != string.Empty)
             {
                 for (int i = 0; i < n; i++)
                 {
                     string pat = string.Format(LabelsFormatString, data.Rows[i][XAxisLabels]);
                     string str = pat;
                     SizeF size = g.MeasureString(str, labelFont);
                     float w = r - size.Width;

                     // Labels wider than half of r are dropped. r / 2 is integer division, so r =
                     // 101 allows 50.
                     if (size.Width > r / 2)
                     {
                         continue;
                     }
                     // Spoke angle in degrees, using the same sine-for-x, cosine-for-y convention
                     // as the sectors.
                     float r1 = i * 360f / n;
                     int x = Convert.ToInt32(w * Math.Sin(r1 / 180 * Math.PI));
                     int y = Convert.ToInt32(w * Math.Cos(r1 / 180 * Math.PI));

                     // The label starts r minus its width from the centre and is rotated -r1 + 90
                     // so that it runs outward and ends at radius r. Drawing at y -12 moves it off
                     // the spoke line.
                     g.TranslateTransform(xc + x, yc + y);
                     g.RotateTransform(-r1 + 90);
                     g.DrawString(str, labelFont, blackBrush, 0, -12);
                     g.ResetTransform(); 
                     xmlChart.AddLabel(str, xc + x, yc + y, Convert.ToInt32(-r1 + 90), labelFont, false);                     
                 }
             }
             xmlChart.CurrentPhase = Phase.Ellements;
             blackBrush.Dispose();
             transparentBrush.Dispose();
             greyBrush.Dispose();
             bkgrBrush.Dispose();
             bkgrPen.Dispose();
             blackPen.Dispose();
        }

        /// <summary>
        /// Reads a resource named ChartControl.GraphImages. plus the file name from this assembly.
        /// A name with no matching resource gives a null stream, and the Bitmap constructor then
        /// throws.
        /// </summary>
        private Image LoadImage(string file)
        {
            Assembly _assembly = Assembly.GetExecutingAssembly();
            Stream _imageStream = _assembly.GetManifestResourceStream("ChartControl.GraphImages." + file);
            // GDI+ requires the stream to stay open for as long as the Bitmap is used, so it is
            // not disposed here.
            return new Bitmap(_imageStream);
        }

        /// <summary>
        /// Outside a web request the path is built from radacina and ImageFolder with forward
        /// slashes. Inside one, ImageFolder is resolved by Server.MapPath relative to the current
        /// request.
        /// </summary>
        private string getFullPath(string file)
        {

            if (HttpContext.Current == null)
            {
                return radacina + @"/" + ImageFolder + "/" + file;
            }
            return HttpContext.Current.Server.MapPath(ImageFolder + @"/" + file);        
        }

        /// <summary>
        /// Deletes the .jpeg and .xml files in the image folder, creating the folder first if it
        /// does not exist. Any exception ends the cleanup silently, leaving the remaining files and
        /// the timestamp as they were.
        /// </summary>
        public void deleteImages(bool force )
        {
            try
            {
                if (ImageFolder == string.Empty || ImageFolder == null)
                {
                    return;
                }

                DirectoryInfo f = new DirectoryInfo(getFullPath(@"."));
                if (!f.Exists)
                {
                    f.Create();
                }

                // Outside a web request o stays at the current time, so the elapsed time is about
                // zero and only force triggers deletion.
                object o = DateTime.Now;
                if (HttpContext.Current != null )
                o = HttpContext.Current.Application["LastChartCleanUp"];
                // In a web application the cleanup runs at most once a minute, tracked in
                // application state. An entry that is missing always runs it.
                if (force || o == null || DateTime.Now.Subtract((DateTime)o) > new TimeSpan(0, 1, 0))
                {
                    FileInfo[] files = f.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        // Extensions are compared exactly, so ".jpg" or ".JPEG" files are kept.
                        if (file.Extension == ".jpeg")
                            file.Delete();
                        if (file.Extension == ".xml")
                            file.Delete();
                    }
                  if (HttpContext.Current != null)
                    HttpContext.Current.Application["LastChartCleanUp"] = DateTime.Now;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An instance without colectieHotspoturi outside a web request passes without any key
        /// check.
        /// </summary>
        private bool checkLicense()
        {
            if (HttpContext.Current == null)
            {
                // desktop sau webservice
                if (colectieHotspoturi == null)
                    return true;// design mode
                return checkWindowsLicense();
            }
            else
            {
                //pagina web
                return checkWebLicense();
            }
        }
        /// <summary>
        /// A key is read from ChartControl.lic once and kept in licenta, then validated by
        /// checkUniversalKey on every call.
        /// </summary>
        private bool checkWindowsLicense()
        {
            string key = string.Empty;
            if (licenta != null)
            {
                key = licenta;
            }
            else
            {
                // The relative path resolves against the process's current directory, not the
                // assembly's folder.
                FileInfo f = new FileInfo("ChartControl.lic");
                if (f.Exists)
                {
                    key = File.ReadAllText(f.FullName);
                    // Caching happens only when the file exists, so a missing file is looked for
                    // again on each call. Edits to the file after the first read are not seen.
                    licenta = key;
                }
          }
            if (checkUniversalKey(key))
            {
                return true;
            }
           return false;
        }

    }
}
