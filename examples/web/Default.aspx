<%@ Page Language="C#" %>
<%@ Register Assembly="ChartControl" Namespace="ChartControl" TagPrefix="cc" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Drawing" %>
<%@ Import Namespace="System.Globalization" %>
<%@ Import Namespace="System.IO" %>
<script runat="server">
    // App_Data/sales.csv: a header line, then one "month,sales,cost" line per bar.
    DataTable readData()
    {
        DataTable table = new DataTable();
        table.Columns.Add("month", typeof(string));
        table.Columns.Add("sales", typeof(decimal));
        table.Columns.Add("cost", typeof(decimal));
        string[] lines = File.ReadAllLines(Server.MapPath("~/App_Data/sales.csv"));
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split(',');
            if (cells.Length == 3)
                table.Rows.Add(cells[0], decimal.Parse(cells[1], CultureInfo.InvariantCulture), decimal.Parse(cells[2], CultureInfo.InvariantCulture));
        }
        return table;
    }

    // maps/: the regions of a picture (type 16) and places by latitude and longitude (type 31).
    DataTable readMapData(string file)
    {
        DataSet data = new DataSet();
        data.ReadXml(Server.MapPath("~/maps/" + file));
        return data.Tables[0];
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        int type;
        if (int.TryParse(Request.QueryString["type"], out type))
            chart.Chart.type = type;
        chart.UseFlash = Request.QueryString["flash"] == "1";
        chart.Chart.col.Add(new ColorItem(Color.SteelBlue));
        chart.Chart.col.Add(new ColorItem(Color.IndianRed));
        if (type == 16 || type == 31)
        {
            chart.Chart.Title = type == 16 ? "Regions" : "Places";
            chart.Chart.XAxisLabels = "labels";
            chart.Chart.IDField = "ID";
            if (type == 16)
            {
                chart.Chart.mapXMlPath = Server.MapPath("~/maps/regions.xml");
                chart.UserImage = "~/maps/regions.png";
                chart.Chart.ValueLabelsFormatString = "{0}";
                chart.setDataSeries("value");
            }
            else
            {
                // With &wms=1 the map comes from the WMS server that maps/wms.xml names.
                if (Request.QueryString["wms"] == "1")
                    chart.Chart.mapXMlPath = Server.MapPath("~/maps/wms.xml");
                else
                    chart.UserImage = "~/maps/world.png";
                chart.Chart.pointImages.Add(new ImageItem("~/maps/pin.png"));
                chart.setDataSeries("lat", "lon");
            }
            chart.DataSource = readMapData(type == 16 ? "regions-data.xml" : "points-data.xml");
        }
        else
        {
            chart.Chart.Title = "Sales and cost";
            chart.Chart.XName = "Month";
            chart.Chart.YName = "Amount";
            chart.Chart.XAxisLabels = "month";
            chart.Chart.IDField = "month";
            chart.Chart.LegendLabels.Add(new LegendItem("Sales"));
            chart.Chart.LegendLabels.Add(new LegendItem("Cost"));
            chart.setDataSeries("sales", "cost");
            chart.DataSource = readData();
        }
        chart.DataBind();
    }

    protected void chart_Click(object sender, ImageMapEventArgs e)
    {
        lastClick.Text = Server.HtmlEncode(e.PostBackValue);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>ChartControl web example</title></head>
<body>
<form id="form" runat="server">
    <p>
        <a href="?type=0">Bars</a> | <a href="?type=2">3D bars</a> | <a href="?type=4">Multi bars</a> |
        <a href="?type=1">Pie</a> | <a href="?type=6">Multi line</a> | <a href="?type=12">Cylinders</a> |
        <a href="?type=0&amp;flash=1">Bars as Flash XML</a> |
        <a href="?type=16">Region map</a> | <a href="?type=31">Places</a> | <a href="?type=31&amp;wms=1">Places on the WMS map</a>
    </p>
    <cc:ChartCustomControl ID="chart" runat="server" Width="640px" Height="420px"
        FlashMovie="~/chart.swf" OnClick="chart_Click" />
    <p>Last click: <asp:Label ID="lastClick" runat="server" /></p>
</form>
</body>
</html>
