using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace ChartControl
{
    /// <summary>
    /// Downloads the background map of a point map chart (type 31) from a WMS server. The map's
    /// XML names the server and its layers:
    /// &lt;WMS&gt;&lt;Url&gt;http://host/wms&lt;/Url&gt;&lt;Layers&gt;world&lt;/Layers&gt;&lt;/WMS&gt;,
    /// with optional Styles, Format (image/png) and SRS (EPSG:4326) elements.
    /// </summary>
    public static class WMS
    {
        /// <summary>
        /// The XML is a file or a URL (a web page's mapXMlPath).
        /// </summary>
        public static Bitmap download(string xmlPath, int width, int height, decimal lat1, decimal lat2, decimal lon1, decimal lon2)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);
            return getMap(doc, width, height, lat1, lat2, lon1, lon2);
        }
        /// <summary>
        /// The XML is the text itself (a Windows control's mapXml).
        /// </summary>
        public static Bitmap downloadWin(string xml, int width, int height, decimal lat1, decimal lat2, decimal lon1, decimal lon2)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return getMap(doc, width, height, lat1, lat2, lon1, lon2);
        }
        /// <summary>
        /// Asks the server for a WMS 1.1.1 GetMap image of the bounding box lon1,lat1,lon2,lat2 at
        /// the given size.
        /// </summary>
        private static Bitmap getMap(XmlDocument doc, int width, int height, decimal lat1, decimal lat2, decimal lon1, decimal lon2)
        {
            string url = setting(doc, "Url", null);
            CultureInfo inv = CultureInfo.InvariantCulture;
            string request = url + (url.Contains("?") ? "&" : "?")
                + "SERVICE=WMS&VERSION=1.1.1&REQUEST=GetMap"
                + "&LAYERS=" + Uri.EscapeDataString(setting(doc, "Layers", ""))
                + "&STYLES=" + Uri.EscapeDataString(setting(doc, "Styles", ""))
                + "&SRS=" + Uri.EscapeDataString(setting(doc, "SRS", "EPSG:4326"))
                + "&BBOX=" + lon1.ToString(inv) + "," + lat1.ToString(inv) + "," + lon2.ToString(inv) + "," + lat2.ToString(inv)
                + "&WIDTH=" + width + "&HEIGHT=" + height
                + "&FORMAT=" + Uri.EscapeDataString(setting(doc, "Format", "image/png"));
            using (WebClient client = new WebClient())
            {
                byte[] image = client.DownloadData(request);
                return new Bitmap(new MemoryStream(image));
            }
        }
        private static string setting(XmlDocument doc, string name, string fallback)
        {
            XmlNodeList nodes = doc.GetElementsByTagName(name);
            if (nodes.Count > 0 && nodes[0].InnerText.Trim() != string.Empty)
                return nodes[0].InnerText.Trim();
            if (fallback == null)
                throw new Exception("The WMS XML names no " + name + ".");
            return fallback;
        }
    }
}
