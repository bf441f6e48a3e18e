using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using ChartControl;
using Xunit;

public class ChartTests
{
    internal static Chart makeChart(int type, params decimal[] values)
    {
        Chart chart = new Chart();
        chart.data = new DataTable();
        chart.data.Columns.Add("labels", typeof(string));
        chart.data.Columns.Add("sales", typeof(decimal));
        chart.data.Columns.Add("costs", typeof(decimal));
        for (int i = 0; i < values.Length; i++)
            chart.data.Rows.Add("r" + i, values[i], values[i] / 2);
        chart.x.Add(new DataItem("sales"));
        chart.x.Add(new DataItem("costs"));
        chart.col.Add(new ColorItem(Color.Red));
        chart.col.Add(new ColorItem(Color.Blue));
        chart.LegendLabels.Add(new LegendItem("Sales"));
        chart.LegendLabels.Add(new LegendItem("Costs"));
        chart.type = type;
        return chart;
    }

    static bool isRed(Color c)
    {
        return c.R > 200 && c.G < 130 && c.B < 130;
    }

    /// <summary>
    /// The red runs of each bar, left to right: for every bar, the rows of its tallest column.
    /// </summary>
    static List<List<int>> barRows(Bitmap b)
    {
        List<List<int>> bars = new List<List<int>>();
        bool inBar = false;
        for (int x = 0; x < b.Width; x++)
        {
            List<int> rows = new List<int>();
            for (int y = 0; y < b.Height; y++)
                if (isRed(b.GetPixel(x, y))) rows.Add(y);
            if (rows.Count > 0 && !inBar) bars.Add(rows);
            else if (inBar && rows.Count > bars[bars.Count - 1].Count) bars[bars.Count - 1] = rows;
            inBar = rows.Count > 0;
        }
        return bars;
    }

    [Fact]
    public void barsLandWhereTheDataSays()
    {
        List<List<int>> bars = barRows(makeChart(0, 10, 20, 30).draw());

        Assert.Equal(3, bars.Count);
        Assert.InRange(bars[1].Count / (double)bars[0].Count, 1.9, 2.1);
        Assert.InRange(bars[2].Count / (double)bars[0].Count, 2.9, 3.1);
        // The bars stand on one base line.
        Assert.Equal(bars[0][bars[0].Count - 1], bars[2][bars[2].Count - 1]);
    }

    [Fact]
    public void everyChartTypeButTheMapsDraws()
    {
        for (int type = 0; type <= 38; type++)
        {
            if (type == 16 || type == 31) continue;
            // The last row is all zeros: a stack or share of nothing.
            Chart chart = makeChart(type, 10, 20, 30, 0);
            chart.ValueLabelsFormatString = "{0}";
            Bitmap b = chart.draw();
            Assert.Equal(600, b.Width);
        }
    }

    static double number(XmlNode node, string attribute)
    {
        return double.Parse(((XmlElement)node).GetAttribute(attribute));
    }

    [Fact]
    public void barsStandOnTheZeroLine()
    {
        // All negative: the axis ends at zero, so the bars hang inside the plot.
        foreach (int type in new int[] { 0, 2, 11 })
        {
            XmlDocument doc = xmlOf(makeChart(type, -10, -20, -30));
            XmlNode wall = doc.SelectSingleNode("/chart/mask/bar[@phase='Background']");
            double top = number(wall, "y"), foot = top + number(wall, "height");
            foreach (XmlNode bar in doc.SelectNodes("/chart/bar[@phase='Ellements']"))
            {
                Assert.InRange(number(bar, "y"), top, foot);
                Assert.InRange(number(bar, "y") + number(bar, "height"), top, foot);
            }
        }

        // Sums of 15, 30 and -45 put zero 45 of the 75 units above the plot's foot; the stacks
        // stand on it, each segment on the one below.
        foreach (int type in new int[] { 7, 9, 33 })
        {
            XmlDocument doc = xmlOf(makeChart(type, 10, 20, -30));
            XmlNode wall = doc.SelectSingleNode("/chart/mask/bar[@phase='Background']");
            XmlNodeList s = doc.SelectNodes("/chart/*[@phase='Ellements' and (name()='bar' or name()='cylinder')]");
            double unit = (number(s[2], "height") + number(s[3], "height")) / 30;
            // A cylinder's body starts half its ellipse above the line.
            double ellipse = type == 33 ? number(s[0], "ellipseHeight") / 2 : 0;
            double foot = number(wall, "y") + number(wall, "height");
            Assert.InRange(number(s[0], "y") + number(s[0], "height") - (foot - ellipse - 45 * unit), -2, 2);
            Assert.Equal(number(s[0], "y") + number(s[0], "height"), number(s[2], "y") + number(s[2], "height"));
            Assert.Equal(number(s[0], "y"), number(s[1], "y") + number(s[1], "height"));
        }
    }

    [Fact]
    public void scaleBreakCutsTheRangeOutOfTheTallBar()
    {
        Chart chart = makeChart(0, 10, 20, 1000);
        chart.ScaleBreakMinV = 30;
        chart.ScaleBreakMaxV = 900;
        List<List<int>> bars = barRows(chart.draw());

        // 1000 stands at 1000 - 900 + 30 = 130 on the cut axis, 13 times the first bar.
        List<int> tall = bars[2];
        Assert.InRange(tall.Count / (double)bars[0].Count, 11.5, 14.5);
        // The break band crosses the tall bar, leaving a gap in its red.
        Assert.NotEqual(tall[tall.Count - 1] - tall[0] + 1, tall.Count);

        // A pie has no axis to cut: the break is ignored and the same chart draws as without it.
        Chart pie = makeChart(1, 10, 20, 1000);
        pie.ScaleBreakMinV = 30;
        pie.ScaleBreakMaxV = 900;
        pie.draw();
    }

    static Rectangle stripe(Chart chart, decimal min, decimal max, Color color)
    {
        chart.BackgroundStripes.Add(new BackgroundStripe { MinValue = min, MaxValue = max, BrushColor = color });
        return MapTests.bounds(chart.draw(), c => Math.Abs(c.R - color.R) < 40 && Math.Abs(c.G - color.G) < 40 && Math.Abs(c.B - color.B) < 40);
    }

    [Fact]
    public void stripesLieOnTheAxisScale()
    {
        // The bars of the same chart without stripes give the rows of the values.
        List<List<int>> bars = barRows(makeChart(0, -10, 20, 30).draw());
        int zero = bars[1][bars[1].Count - 1];
        double ten = bars[1].Count / 2.0;
        Rectangle lime = stripe(makeChart(0, -10, 20, 30), 0, 10, Color.Lime);
        Assert.InRange(lime.Bottom - 1 - zero, -2, 2);
        Assert.InRange(zero - lime.Top - ten, -2, 2);

        // On a cut axis, a stripe ending inside the break ends at its foot, and one starting
        // inside it starts at its top.
        Chart plain = makeChart(0, 10, 20, 1000);
        plain.ScaleBreakMinV = 30;
        plain.ScaleBreakMaxV = 900;
        bars = barRows(plain.draw());
        int foot = bars[0][bars[0].Count - 1];
        ten = bars[1].Count / 2.0;
        Chart cut = makeChart(0, 10, 20, 1000);
        cut.ScaleBreakMinV = 30;
        cut.ScaleBreakMaxV = 900;
        lime = stripe(cut, 10, 100, Color.Lime);
        Assert.InRange(foot - (lime.Bottom - 1) - ten, -2, 2);
        Assert.InRange(foot - lime.Top - 3 * ten, -2, 2);
        cut.BackgroundStripes.Clear();
        // 950 stands 50 below the tall bar's 1000.
        Rectangle cyan = stripe(cut, 100, 950, Color.Cyan);
        Assert.InRange(cyan.Top - bars[2][0] - 5 * ten, -3, 3);
        Assert.True(cyan.Bottom < foot - 3 * ten);
    }

    [Fact]
    public void valueLabelsStayInsideThePlotAndClearOfEachOther()
    {
        Bitmap b = new Bitmap(300, 100);
        Graphics g = Graphics.FromImage(b);
        g.Clear(Color.White);
        Font font = new Font("Verdana", 8);
        SizeF size = g.MeasureString("8888", font);
        List<ChartControl.Label> labels = new List<ChartControl.Label>();
        labels.Add(new ChartControl.Label("8888", 20, 60, size));
        labels.Add(new ChartControl.Label("8888", 22, 62, size));
        labels.Add(new ChartControl.Label("8888", 140, 60, size));
        ChartControl.Label.DrawList(labels, g, font, Brushes.Black, 150, 90, 0, 10);

        int top = b.Height, bottom = 0, right = 0;
        for (int x = 0; x < b.Width; x++)
            for (int y = 0; y < b.Height; y++)
                if (b.GetPixel(x, y).R < 128)
                {
                    if (x < 100) { top = Math.Min(top, y); bottom = Math.Max(bottom, y); }
                    right = Math.Max(right, x);
                }
        // The second label went up above the first one instead of covering it.
        Assert.True(bottom - top + 1 > size.Height * 1.5);
        Assert.True(top < 60);
        // The one past the plot's right edge was moved inside it.
        Assert.True(right < 150);
    }

    [Fact]
    public void saveImageWritesTheJpegAndDeleteImagesRemovesIt()
    {
        string root = Path.Combine(Path.GetTempPath(), "charttest" + Guid.NewGuid().ToString("N"));
        Chart chart = makeChart(0, 10, 20, 30);
        chart.radacina = root;
        string fullPath;
        string url = chart.saveImage(out fullPath);

        Assert.StartsWith("TempGraph/", url);
        Assert.EndsWith(".jpeg", url);
        Assert.Equal(Path.GetFullPath(Path.Combine(root, url)), Path.GetFullPath(fullPath));
        using (Image saved = Image.FromFile(fullPath))
        {
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, saved.RawFormat);
            Assert.Equal(600, saved.Width);
        }

        chart.deleteImages(true);
        Assert.False(File.Exists(fullPath));
        Directory.Delete(root, true);
    }

    /// <summary>
    /// Draws the chart with its XML shape list on and reads the list back.
    /// </summary>
    internal static XmlDocument xmlOf(Chart chart)
    {
        chart.flash.UseFlash = true;
        chart.draw();
        XmlChart xml = (XmlChart)typeof(Chart).GetField("xmlChart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
        string path = Path.GetTempFileName();
        xml.SaveChart(path);
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        File.Delete(path);
        return doc;
    }

    static bool sameImage(Bitmap a, Bitmap b)
    {
        for (int x = 0; x < a.Width; x++)
            for (int y = 0; y < a.Height; y++)
                if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
        return true;
    }

    [Fact]
    public void piesShareTheCircleAmongThePositiveValues()
    {
        foreach (int type in new int[] { 1, 3, 13, 17, 29, 30 })
        {
            // The negative value gets no slice; the last slice starts at 90 degrees, where the 3D
            // pies begin drawing in another order than the rows'.
            Chart chart = makeChart(type, 10, -10, 10, 20);
            chart.XAxisLabels = "labels";
            double circle = 0;
            foreach (XmlElement slice in xmlOf(chart).SelectNodes("/chart/donut[@phase='Ellements'] | /chart/donut3D"))
            {
                double sweep = slice.Name == "donut"
                    ? double.Parse(slice.GetAttribute("endAngle")) - double.Parse(slice.GetAttribute("startAngle"))
                    : double.Parse(slice.GetAttribute("sweepAngle")) - double.Parse(slice.GetAttribute("startAngle"));
                Assert.InRange(sweep, 0, 360);
                circle += sweep;
                // Each slice carries its own row's tooltip: the colours alternate by row.
                int row = int.Parse(slice.GetAttribute("hint").Substring(1));
                Assert.Equal(row % 2 == 0 ? "0xFF0000" : "0x0000FF", slice.GetAttribute("color"));
            }
            Assert.Equal(360, circle, 3);

            // Nothing positive to share: the pie and its labels still draw.
            Chart zero = makeChart(type, 0, 0);
            zero.ValueLabelsFormatString = "{0}";
            zero.draw();
        }

        // The exploded pie labels each slice with its share, as the others do: with a format that
        // shows no digit for a share under one half, it draws as if unlabelled.
        Chart labelled = makeChart(17, 10, 10, 10);
        labelled.ValueLabelsFormatString = "{0:#}";
        Assert.True(sameImage(makeChart(17, 10, 10, 10).draw(), labelled.draw()));
    }

    [Fact]
    public void eachRowsPointCarriesItsOwnLinkAndLabel()
    {
        // Every marker of the line holds its own row's tooltip, the first and the last too.
        Chart line = makeChart(6, 10, 20, 30);
        line.XAxisLabels = "labels";
        XmlNodeList markers = xmlOf(line).SelectNodes("/chart/bar[@phase='Ellements' and @style='1' and @color='0xFF0000']");
        Assert.Equal(3, markers.Count);
        for (int i = 0; i < 3; i++)
            Assert.Equal("r" + i, ((XmlElement)markers[i]).GetAttribute("hint"));

        // The stacked surface labels the last row of the first series too, just below its top.
        Chart surface = makeChart(25, 10, 20);
        surface.ValueLabelsFormatString = "{0}";
        XmlNode band = xmlOf(surface).SelectSingleNode("/chart/quadrilater[@phase='Ellements']");
        int x = (int)number(band, "x1"), y = (int)number(band, "y1");
        Bitmap b = surface.draw();
        bool text = false;
        for (int i = x - 10; i <= x + 10; i++)
            for (int j = y + 2; j <= y + 12; j++)
                text |= b.GetPixel(i, j).R < 80 && b.GetPixel(i, j).G < 80 && b.GetPixel(i, j).B < 80;
        Assert.True(text);
    }

    [Fact]
    public void xmlOutputListsTheShapesOfTheChart()
    {
        XmlDocument doc = xmlOf(makeChart(0, 10, 20, 30));

        XmlNodeList bars = doc.SelectNodes("/chart/bar[@phase='Ellements' and @color='0xFF0000']");
        Assert.Equal(3, bars.Count);
        double first = double.Parse(bars[0].Attributes["height"].Value);
        Assert.InRange(double.Parse(bars[2].Attributes["height"].Value) / first, 2.9, 3.1);
        // The axes' background lies in the mask of the plot's outline.
        Assert.NotNull(doc.SelectSingleNode("/chart/mask[@points]/bar[@phase='Background']"));
        Assert.NotNull(doc.SelectSingleNode("/chart/label[@text='Chart Title']"));
        Assert.NotNull(doc.SelectSingleNode("/chart/code[@licensed]"));
    }
}
