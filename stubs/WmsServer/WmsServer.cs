// Stand-in WMS server for the point map chart (type 31) and its tests. A real WMS server renders
// maps from geographic data; this one does not: it answers a WMS 1.1.1 GetMap request on
// 127.0.0.1 with a plain picture of the requested WIDTH and HEIGHT in the requested FORMAT
// (image/png, image/jpeg or image/gif), and any other request with a WMS service exception.
// Each request is printed to standard output.
// Start: mono WmsServer.exe [port]   (default port 8085)
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Net;
using System.Text;

namespace WmsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8085";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("WMS stand-in listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl);
                try
                {
                    answer(context.Request.QueryString, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                context.Response.Close();
            }
        }

        private static void answer(NameValueCollection query, HttpListenerResponse response)
        {
            string error = null;
            int width = 0, height = 0;
            ImageFormat format = null;
            // LAYERS, SRS, STYLES and VERSION are never read, and BBOX is only checked for four
            // numbers; a WMS 1.1.1 server requires LAYERS, SRS and STYLES in a GetMap request and
            // answers a missing one with a service exception, while this stub serves the picture
            // anyway.
            if (!"GetMap".Equals(query["REQUEST"], StringComparison.OrdinalIgnoreCase))
                error = "Only GetMap requests are served.";
            else if (!int.TryParse(query["WIDTH"], out width) || !int.TryParse(query["HEIGHT"], out height) || width <= 0 || height <= 0)
                error = "WIDTH and HEIGHT must be positive whole numbers.";
            else if (!validBox(query["BBOX"]))
                error = "BBOX must be minx,miny,maxx,maxy.";
            else if ((format = imageFormat(query["FORMAT"])) == null)
                error = "FORMAT " + query["FORMAT"] + " is not served.";
            if (error != null)
            {
                response.StatusCode = 400;
                response.ContentType = "application/vnd.ogc.se_xml";
                byte[] text = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><ServiceExceptionReport version=\"1.1.1\"><ServiceException>" + System.Security.SecurityElement.Escape(error) + "</ServiceException></ServiceExceptionReport>");
                response.OutputStream.Write(text, 0, text.Length);
                return;
            }
            using (Bitmap map = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(map))
                    g.Clear(Color.FromArgb(170, 210, 240));
                response.ContentType = query["FORMAT"];
                System.IO.MemoryStream image = new System.IO.MemoryStream();
                map.Save(image, format);
                response.OutputStream.Write(image.ToArray(), 0, (int)image.Length);
            }
        }

        private static bool validBox(string box)
        {
            string[] parts = (box ?? "").Split(',');
            double d;
            if (parts.Length != 4) return false;
            foreach (string part in parts)
                if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
            return true;
        }

        private static ImageFormat imageFormat(string format)
        {
            switch ((format ?? "").ToLowerInvariant())
            {
                case "image/png": return ImageFormat.Png;
                case "image/jpeg": return ImageFormat.Jpeg;
                case "image/gif": return ImageFormat.Gif;
                default: return null;
            }
        }
    }
}
