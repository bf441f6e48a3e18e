/*
 * Tests the map chart types: type 16 shading the regions of a user picture by each row's value,
 * type 31 placing a point by latitude and longitude, and the WMS download behind the point map.
 * Pictures and map XML go to unique temp files, are drawn through a chart built by mapChart, and
 * are then deleted. Results are read back from the drawn bitmap, either by sampling pixels or with
 * bounds. The WMS test starts the stub server as a child process on a free port, checks the
 * request the server logs, and after killing it checks the error the chart raises.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ChartControl;
using Xunit;

public class MapTests
{
    static string tempFile(string extension)
    {
        return Path.Combine(Path.GetTempPath(), "maptest" + Guid.NewGuid().ToString("N") + extension);
    }

    /// <summary>
    /// Builds a table with columns ID, labels, then one decimal column per series in the given
    /// order, each also added as a data item, so rows are added as ID, label, series values. It has
    /// a single blue colour.
    /// </summary>
    static Chart mapChart(int type, params string[] series)
    {
        Chart chart = new Chart();
        chart.type = type;
        chart.data = new DataTable();
        chart.data.Columns.Add("ID", typeof(string));
        chart.data.Columns.Add("labels", typeof(string));
        foreach (string s in series)
        {
            chart.data.Columns.Add(s, typeof(decimal));
            chart.x.Add(new DataItem(s));
        }
        chart.IDField = "ID";
        chart.col.Add(new ColorItem(Color.Blue));
        return chart;
    }

    [Fact]
    public void drawMapShadesEachRegionByItsValue()
    {
        // Three vertical regions, red, green and yellow, named A, B and C in the map XML.
        string picture = tempFile(".png");
        Bitmap regions = new Bitmap(90, 30);
        for (int x = 0; x < 90; x++)
            for (int y = 0; y < 30; y++)
                regions.SetPixel(x, y, x < 30 ? Color.FromArgb(255, 0, 0) : x < 60 ? Color.FromArgb(0, 255, 0) : Color.FromArgb(255, 255, 0));
        regions.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
        string xml = tempFile(".xml");
        // Each Element ties an ID to the exact colour of one band and a point inside it: 15, 45
        // and 75 are the middles of the three 30-pixel bands.
        File.WriteAllText(xml, "<Map><Element><ID>A</ID><R>255</R><G>0</G><B>0</B><X>15</X><Y>15</Y></Element>"
            + "<Element><ID>B</ID><R>0</R><G>255</G><B>0</B><X>45</X><Y>15</Y></Element>"
            + "<Element><ID>C</ID><R>255</R><G>255</G><B>0</B><X>75</X><Y>15</Y></Element></Map>");

        Chart chart = mapChart(16, "value");
        chart.data.Rows.Add("A", "Alpha", 100m);
        chart.data.Rows.Add("B", "Beta", 50m);
        chart.userImagePath = picture;
        chart.mapXMlPath = xml;
        Bitmap b = chart.draw();
        File.Delete(picture);
        File.Delete(xml);

        // The map fills the plot from x 3 to 592 (600 less the margins): sample each third.
        Color a = b.GetPixel(3 + 589 / 6, 400), beta = b.GetPixel(3 + 589 / 2, 400), c = b.GetPixel(3 + 589 * 5 / 6, 400);
        // Alpha holds the largest value, 100, so its band is plain opaque blue.
        Assert.Equal(Color.FromArgb(255, 0, 0, 255), a);
        // Half the largest value: blue at half opacity over the white background.
        Assert.InRange(beta.R, 120, 135);
        Assert.Equal(255, beta.B);
        // No data: the background shows through.
        Assert.Equal(Color.FromArgb(255, 255, 255, 255), c);
    }

    [Fact]
    public void drawMapPointsPlacesAPointByItsCoordinates()
    {
        string picture = tempFile(".png");
        Bitmap world = new Bitmap(360, 180);
        using (Graphics g = Graphics.FromImage(world)) g.Clear(Color.Gray);
        world.Save(picture, System.Drawing.Imaging.ImageFormat.Png);

        Chart chart = mapChart(31, "lat", "lon");
        chart.col[0] = new ColorItem(Color.Lime);
        chart.ShadowIsDrawn = false;
        chart.data.Rows.Add("P", "", 45m, 90m);
        chart.userImage = "world.png";
        chart.userImagePath = picture;
        Bitmap b = chart.draw();
        File.Delete(picture);

        // Color.Gray is exactly 128, 128, 128, so these pixels mark where the world picture was
        // drawn; the lime point is found by its strong green alone.
        Rectangle map = bounds(b, c => c.R == 128 && c.G == 128 && c.B == 128);
        Rectangle point = bounds(b, c => c.G > 200 && c.R < 60 && c.B < 60);
        // Longitude 90 lies three quarters across from -180 to 180, latitude 45 a quarter down
        // from 90 to -90.
        Assert.InRange(point.X + point.Width / 2.0 - (map.X + map.Width * 0.75), -2, 2);
        Assert.InRange(point.Y + point.Height / 2.0 - (map.Y + map.Height * 0.25), -2, 2);
    }

    /// <summary>
    /// Gives the smallest rectangle holding every matching pixel, right and bottom exclusive:
    /// matches at x 3 to 5 give X 3 and Width 3. With no match it becomes FromLTRB(Width, Height,
    /// 0, 0), a negative size. The chart tests' stripe helper uses it too.
    /// </summary>
    internal static Rectangle bounds(Bitmap b, Func<Color, bool> match)
    {
        int left = b.Width, top = b.Height, right = -1, bottom = -1;
        for (int x = 0; x < b.Width; x++)
            for (int y = 0; y < b.Height; y++)
                if (match(b.GetPixel(x, y)))
                {
                    left = Math.Min(left, x); right = Math.Max(right, x);
                    top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                }
        return Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
    }

    [Fact]
    public void wmsAsksTheServerForTheBoxAtTheSize()
    {
        // Port 0 lets the system pick a free port; stopping the listener releases it so the server
        // process can bind it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The stub listens on the root prefix of this port, so the /wms path of this URL still
        // reaches it.
        string xml = "<WMS><Url>http://127.0.0.1:" + port + "/wms</Url><Layers>world</Layers></WMS>";

        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WmsServer.exe") + "\" " + port);
        start.UseShellExecute = false;
        // UseShellExecute must be false for the redirection that lets the test read the lines the
        // server prints.
        start.RedirectStandardOutput = true;
        using (Process server = Process.Start(start))
        {
            try
            {
                // The server prints this line only after its listener has started, so reading it
                // first keeps the download from racing the start-up.
                Assert.Contains("listening", server.StandardOutput.ReadLine());
                // By the BBOX asserted below, the pair -90, 0 ends up as the box's x range and
                // -45, 45 as its y range.
                Bitmap map = WMS.downloadWin(xml, 200, 100, -45, 45, -90, 0);
                Assert.Equal(new Size(200, 100), map.Size);
                // The server logs each request's method and raw URL, so the line after the
                // start-up line is this GetMap request.
                string request = server.StandardOutput.ReadLine();
                Assert.Contains("REQUEST=GetMap", request);
                Assert.Contains("BBOX=-90,-45,0,45&WIDTH=200&HEIGHT=100", request);
            }
            finally
            {
                // Killing the server in finally keeps a failed assertion from leaving it running,
                // and makes sure nothing answers on the port in the check that follows.
                if (!server.HasExited) server.Kill();
            }
        }

        // With the server gone, the point map says so.
        Chart chart = mapChart(31, "lat", "lon");
        chart.data.Rows.Add("P", "", 45m, 90m);
        // The chart points at the same WMS XML, whose server has just been killed.
        // Assert.Throws<Exception> passes only for exactly Exception, not a subclass.
        chart.windowsControl = true;
        chart.pointImageList = new System.Windows.Forms.ImageList();
        chart.mapXml = xml;
        Exception e = Assert.Throws<Exception>(() => chart.draw());
        Assert.Equal("ERROR: Could not download MAP from WMS Server.", e.Message);
    }
}
