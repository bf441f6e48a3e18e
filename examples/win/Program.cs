using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ChartControl;

/// <summary>
/// Shows a ChartWindowsControl filling its window and prints the PostBackValue of each clicked
/// shape: ChartWin.exe type data.xml series...
/// </summary>
static class Program
{
    static Color[] palette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.Crimson, Color.MediumPurple, Color.Goldenrod };

    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: ChartWin.exe <type> <data.xml> <series>...");
            return 1;
        }
        // A DataSet XML file; its first table holds a "labels" column and the series' columns.
        DataSet ds = new DataSet();
        ds.ReadXml(args[1]);

        ChartWindowsControl control = new ChartWindowsControl();
        control.Dock = DockStyle.Fill;
        control.Chart.type = int.Parse(args[0]);
        control.Chart.Title = Path.GetFileNameWithoutExtension(args[1]);
        control.Chart.IDField = control.Chart.XAxisLabels;
        control.DataSource = ds.Tables[0];
        string[] series = new string[args.Length - 2];
        Array.Copy(args, 2, series, 0, series.Length);
        control.setDataSeries(series);
        foreach (Color c in palette) control.Colors.Add(new ColorItem(c));
        foreach (string s in series) control.LegendLabels.Add(new LegendItem(s));
        control.ChartClick += (sender, e) => Console.WriteLine(e.PostBackValue);

        Form form = new Form();
        form.Text = "ChartWin";
        form.ClientSize = new Size(800, 600);
        form.Controls.Add(control);
        Application.Run(form);
        return 0;
    }
}
