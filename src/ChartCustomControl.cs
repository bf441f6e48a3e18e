using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ChartControl
{
    /// <summary>
    /// The ASP.NET control that shows a Chart on a web page.
    /// </summary>
    [Designer(typeof(ChartDesigner))]
    public class ChartCustomControl : DataBoundControl, IPostBackEventHandler
    {
        private Chart chart = new Chart();

        /// <summary>
        /// Raised on a postback from a clicked shape; PostBackValue is the shape's key,
        /// "id||row", or "id|series|row" for multi-series charts.
        /// </summary>
        public event ImageMapEventHandler Click;

        public ChartCustomControl()
        {
            chart.chartDataControl = this;
        }

        [Browsable(false)]
        public Chart Chart
        {
            get { return chart; }
        }

        /// <summary>
        /// The URL of the user's picture; the chart gets it and its local path.
        /// </summary>
        public string UserImage
        {
            get { return chart.userImage; }
            set
            {
                chart.userImage = value;
                chart.userImagePath = value == null || value == string.Empty || Context == null ? value : Context.Server.MapPath(value);
            }
        }

        /// <summary>
        /// The series of the chart (the chart's x): column names of the data source.
        /// </summary>
        [Browsable(false)]
        public List<DataItem> DataSeries
        {
            get { return chart.x; }
        }

        /// <summary>
        /// Replaces the series of the chart with the given column names.
        /// </summary>
        public void setDataSeries(params string[] columns)
        {
            chart.x.Clear();
            foreach (string column in columns)
                chart.x.Add(new DataItem(column));
        }

        /// <summary>
        /// Saves the chart as an XML shape list shown by the FlashMovie player instead of a JPEG.
        /// </summary>
        public bool UseFlash
        {
            get { return chart.flash.UseFlash; }
            set { chart.flash.UseFlash = value; }
        }

        /// <summary>
        /// The URL of the Flash player movie that shows the XML chart.
        /// </summary>
        public string FlashMovie
        {
            get { return flashMovie; }
            set { flashMovie = value; }
        }
        private string flashMovie = string.Empty;

        [Browsable(false)]
        public List<BackgroundStripe> BackgroundStripes
        {
            get { return chart.BackgroundStripes; }
        }

        /// <summary>
        /// The bounds of map charts, in degrees.
        /// </summary>
        public decimal Lat1
        {
            get { return chart.lat1; }
            set { chart.lat1 = value; }
        }
        public decimal Lat2
        {
            get { return chart.lat2; }
            set { chart.lat2 = value; }
        }
        public decimal Lon1
        {
            get { return chart.lon1; }
            set { chart.lon1 = value; }
        }
        public decimal Lon2
        {
            get { return chart.lon2; }
            set { chart.lon2 = value; }
        }

        /// <summary>
        /// The link a clicked shape follows: a postback of this control with data as its
        /// argument, or empty when the chart does not post back.
        /// </summary>
        public string getNavigateUrl(string data)
        {
            if (!chart.AutoPostBack || Page == null)
                return string.Empty;
            return Page.ClientScript.GetPostBackClientHyperlink(this, data);
        }

        /// <summary>
        /// A DataTable, DataSet or SqlDataSource comes as a DataView; its rows become the chart's
        /// data. Anything else leaves no data, and the chart says so.
        /// </summary>
        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            DataView view = data as DataView;
            chart.data = view == null ? null : view.ToTable();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Click != null)
                Click(this, new ImageMapEventArgs(eventArgument));
        }

        /// <summary>
        /// Writes the chart's JPEG with an image map of its hotspots, or the Flash player with the
        /// chart's XML, or the chart's error message in place of the chart.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!Width.IsEmpty && Width.Type == UnitType.Pixel) chart.width = (int)Width.Value;
            if (!Height.IsEmpty && Height.Type == UnitType.Pixel) chart.height = (int)Height.Value;
            chart.pointImagesReal.Clear();
            foreach (ImageItem item in chart.pointImages)
                chart.pointImagesReal.Add(new ImageItem(Context == null ? item.Image : Context.Server.MapPath(item.Image)));

            string url;
            try
            {
                if (chart.data != null) Statistics.rezolve(chart.data, chart.x, chart.LegendLabels);
                string fullPath;
                url = chart.saveImage(out fullPath);
            }
            catch (Exception ex)
            {
                AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(ex.Message);
                writer.RenderEndTag();
                return;
            }

            if (UseFlash && url.EndsWith(".xml"))
            {
                string movie = ResolveClientUrl(FlashMovie);
                AddAttributesToRender(writer);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "application/x-shockwave-flash");
                writer.AddAttribute("data", movie);
                writer.AddAttribute(HtmlTextWriterAttribute.Width, chart.width.ToString());
                writer.AddAttribute(HtmlTextWriterAttribute.Height, chart.height.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Object);
                writeParam(writer, "movie", movie);
                writeParam(writer, "flashvars", "xml=" + HttpUtility.UrlEncode(ResolveUrl(url)));
                writer.RenderEndTag();
                return;
            }

            string mapName = ClientID + "_map";
            AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, url);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, chart.Title);
            writer.AddAttribute("usemap", "#" + mapName);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Name, mapName);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, mapName);
            writer.RenderBeginTag(HtmlTextWriterTag.Map);
            HotSpotCollection hotSpots = Context == null ? null : Context.Session[url] as HotSpotCollection;
            if (hotSpots != null)
            {
                foreach (HotSpot hotSpot in hotSpots)
                {
                    // area and param have no end tag, which RenderEndTag would write under Mono.
                    writer.WriteBeginTag("area");
                    writer.WriteAttribute("shape", "rect");
                    writer.WriteAttribute("coords", hotSpot.GetCoordinates());
                    writer.WriteAttribute("title", hotSpot.AlternateText, true);
                    writer.WriteAttribute("alt", hotSpot.AlternateText, true);
                    string href = getNavigateUrl(hotSpot.PostBackValue);
                    if (href != string.Empty)
                        writer.WriteAttribute("href", href, true);
                    writer.Write(HtmlTextWriter.SelfClosingTagEnd);
                    writer.WriteLine();
                }
            }
            writer.RenderEndTag();
        }

        private static void writeParam(HtmlTextWriter writer, string name, string value)
        {
            writer.WriteBeginTag("param");
            writer.WriteAttribute("name", name);
            writer.WriteAttribute("value", value, true);
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
        }
    }
}
