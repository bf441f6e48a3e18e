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
            Console.Error.WriteLine("usage: ChartWin.exe <type> <data.xml> <series>... [--map map.xml] [--image picture] [--pin picture]");
            return 1;
        }
        // A DataSet XML file; its first table holds a "labels" column and the series' columns.
        DataSet ds = new DataSet();
        ds.ReadXml(args[1]);

        ChartWindowsControl control = new ChartWindowsControl();
        control.Dock = DockStyle.Fill;
        control.Chart.type = int.Parse(args[0]);
        control.Chart.Title = Path.GetFileNameWithoutExtension(args[1]);
        // Map data keys its rows by an ID column, the map's regions and places.
        control.Chart.IDField = ds.Tables[0].Columns.Contains("ID") ? "ID" : control.Chart.XAxisLabels;
        control.DataSource = ds.Tables[0];
        // The series run up to the first option: --map (the map's XML: regions, or the WMS
        // server), --image (the picture of a map) and --pin (the picture of a map's points).
        int options = Array.FindIndex(args, a => a.StartsWith("--"));
        if (options < 0) options = args.Length;
        string[] series = new string[options - 2];
        Array.Copy(args, 2, series, 0, series.Length);
        control.setDataSeries(series);
        for (int i = options; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--map") control.MapXml = File.ReadAllText(args[i + 1]);
            if (args[i] == "--image") control.UserImage = Image.FromFile(args[i + 1]);
            if (args[i] == "--pin") control.PointImages.Images.Add(Image.FromFile(args[i + 1]));
        }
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
