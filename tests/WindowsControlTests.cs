/*
 * Unit tests for the Windows Forms chart control: each test builds a 400 by 300 chart over a
 * two-row table, paints it to a bitmap and finds the rightmost blue bar by scanning pixels. That
 * point is then clicked through the protected OnMouseClick, which the nested subclass exposes, to
 * check the value ChartClick carries.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ChartControl;
using Xunit;

public class WindowsControlTests
{
    class ClickableChart : ChartWindowsControl
    {
        public void click(int x, int y)
        {
            OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }
    }

    static ClickableChart control(string series)
    {
        ClickableChart c = new ClickableChart();
        c.Size = new Size(400, 300);
        c.DataSource = new DataTable();
        c.DataSource.Columns.Add("labels", typeof(string));
        c.DataSource.Columns.Add("a", typeof(decimal));
        c.DataSource.Rows.Add("x", 10m);
        c.DataSource.Rows.Add("y", 20m);
        c.Chart.IDField = "labels";
        c.setDataSeries(series);
        // A single blue color makes bar pixels recognisable to blue().
        c.Colors.Add(new ColorItem(Color.Blue));
        return c;
    }

    static Bitmap paint(Control c)
    {
        Bitmap b = new Bitmap(c.Width, c.Height);
        c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
        return b;
    }

    static bool blue(Color p)
    {
        return p.B > 200 && p.R < 150;
    }

    /// <summary>
    /// The middle of the rightmost blue run on the row at three quarters of the height (inside
    /// both bars), or Point.Empty.
    /// </summary>
    static Point rightBar(Bitmap b)
    {
        // For 400 by 300 the scan row is y = 225; the run found there is expected to be row y's
        // bar, as the click test checks.
        int y = b.Height * 3 / 4, right = b.Width - 1;
        while (right >= 0 && !blue(b.GetPixel(right, y))) right--;
        if (right < 0) return Point.Empty;
        int left = right;
        while (left > 0 && blue(b.GetPixel(left - 1, y))) left--;
        return new Point((left + right) / 2, y);
    }

    [Fact]
    public void PaintsChartOrMessage()
    {
        Assert.NotEqual(Point.Empty, rightBar(paint(control("a"))));

        // A series the table lacks: draw throws, and its message is written in ForeColor.
        Bitmap error = paint(control("missing"));
        Assert.Equal(Point.Empty, rightBar(error));
        bool text = false;
        // Any pixel with brightness below 0.3 in the top-left 200 by 20 area counts as message
        // text.
        for (int x = 0; x < 200 && !text; x++)
            for (int y = 0; y < 20 && !text; y++)
                text = error.GetPixel(x, y).GetBrightness() < 0.3f;
        Assert.True(text);
    }

    [Fact]
    public void ClickOnBarRaisesItsValue()
    {
        ClickableChart c = control("a");
        Point bar = rightBar(paint(c));
        string value = null;
        c.ChartClick += (sender, e) => value = e.PostBackValue;
        // A click at (1,1), off any bar, must not raise ChartClick.
        c.click(1, 1);
        Assert.Null(value);
        c.click(bar.X, bar.Y);
        // The value holds the clicked row's label, an empty middle part and the row index 1.
        Assert.Equal("y||1", value);
    }
}
