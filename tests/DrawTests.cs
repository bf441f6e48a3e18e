using System.Data;
using System.Drawing;
using ChartControl;
using Xunit;

public class DrawTests
{
    [Fact]
    public void AllTypes()
    {
        for (int t = 0; t <= 38; t++)
        {
            if (t == 16 || t == 31) continue;
            Chart chart = new Chart();
            chart.data = new DataTable();
            chart.data.Columns.Add("labels", typeof(string));
            chart.data.Columns.Add("a", typeof(decimal));
            chart.data.Columns.Add("b", typeof(decimal));
            chart.data.Rows.Add("x", 10m, 5m);
            chart.data.Rows.Add("y", 20m, 7m);
            chart.data.Rows.Add("z", 30m, 9m);
            chart.x.Add(new DataItem("a"));
            chart.x.Add(new DataItem("b"));
            chart.col.Add(new ColorItem(Color.Red));
            chart.col.Add(new ColorItem(Color.Blue));
            chart.LegendLabels.Add(new LegendItem("A"));
            chart.LegendLabels.Add(new LegendItem("B"));
            chart.type = t;
            try { Bitmap b = chart.draw(); System.Console.WriteLine(t + " ok " + b.Width); }
            catch (System.Exception e) { System.Console.WriteLine(t + " FAIL " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0]); }
        }
    }
}
