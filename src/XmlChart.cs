/*
 * Records a chart's drawing as an XML tree under a chart root, with one element for each shape, so
 * that a player can redraw it. Each public add method gets its element from add and passes it to
 * set, which writes the arguments as invariant-culture attributes. Coordinates go through px and
 * py and take the offsets, but sizes do not. Nothing is recorded unless the FlashAnimation's
 * UseFlash is set at the moment of the call. AddBackgroundMask and EndMask move the insertion
 * point in and out of mask elements, and SaveChart writes out the tree.
 */
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace ChartControl
{
    /// <summary>
    /// The shape list of a chart for the Flash player: one element for each shape that the chart
    /// draws, with its arguments as attributes and the phase it belongs to. saveImage writes it
    /// instead of a JPEG when flash.UseFlash is set on a web page.
    /// </summary>
    public class XmlChart
    {
        /// <summary>
        /// add stamps this on each new element, so callers switch it before drawing each part of
        /// the chart.
        /// </summary>
        public Phase CurrentPhase = Phase.Background;
        /// <summary>
        /// Added by px and py to every coordinate, e.g. OffsetX 40 turns an x of 10 into "50".
        /// </summary>
        public int OffsetX;
        public int OffsetY;
        /// <summary>
        /// UseFlash is read again on every add, and a null flash records nothing at all.
        /// </summary>
        private FlashAnimation flash;
        private XmlDocument document = new XmlDocument();
        /// <summary>
        /// The element that new shapes are appended to: the root, or the innermost open mask.
        /// </summary>
        private XmlElement parent;

        public XmlChart(FlashAnimation flash)
        {
            this.flash = flash;
            // The root exists even when nothing is recorded, so SaveChart then writes an empty
            // chart element.
            parent = document.CreateElement("chart");
            document.AppendChild(parent);
        }

        /// <summary>
        /// A new element under the open mask or the root, or null when the chart is not saved as
        /// XML.
        /// </summary>
        private XmlElement add(string name)
        {
            // Every caller accepts the null: set returns at once, so each add method does nothing.
            if (flash == null || !flash.UseFlash)
                return null;
            XmlElement element = document.CreateElement(name);
            element.SetAttribute("phase", CurrentPhase.ToString());
            parent.AppendChild(element);
            return element;
        }
        private static void set(XmlElement element, params object[] nameValues)
        {
            if (element == null)
                return;
            // The arguments come as name, value pairs, e.g. "x", "50", "color", "0xFF8000".
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                object value = nameValues[i + 1];
                if (value is Font)
                {
                    Font font = (Font)value;
                    // For example, Arial at 10 points, bold, gives "Arial,10,Bold".
                    value = font.Name + "," + font.Size.ToString(CultureInfo.InvariantCulture) + "," + font.Style;
                }
                // The invariant culture keeps a dot as the decimal separator. A ColorItem goes
                // through its ToString, giving "0xRRGGBB", and a null value becomes an empty
                // attribute.
                element.SetAttribute((string)nameValues[i], System.Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// The result is already text, so set's conversion leaves it unchanged.
        /// </summary>
        private string px(double x)
        {
            return (x + OffsetX).ToString(CultureInfo.InvariantCulture);
        }
        private string py(double y)
        {
            return (y + OffsetY).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Height, width and depth are sizes and go out as given; only x and y are shifted by the
        /// offsets.
        /// </summary>
        public void addBar(double height, double width, double x, double y, string color, int alpha, double depth, int style, string url, string hint)
        {
            set(add("bar"), "height", height, "width", width, "x", px(x), "y", py(y), "color", color, "alpha", alpha, "depth", depth, "style", style, "url", url, "hint", hint);
        }
        public void addCylinder(double height, double width, double x, double y, string color, int alpha, double ellipseHeight, int border, string url, string hint)
        {
            set(add("cylinder"), "height", height, "width", width, "x", px(x), "y", py(y), "color", color, "alpha", alpha, "ellipseHeight", ellipseHeight, "border", border, "url", url, "hint", hint);
        }
        public void addUserBar(double height, double width, double x, double y, string color, int alpha, string image, int border, string url)
        {
            set(add("userBar"), "height", height, "width", width, "x", px(x), "y", py(y), "color", color, "alpha", alpha, "image", image, "border", border, "url", url);
        }
        public void addLine(double x1, double y1, double x2, double y2, double thickness, string color, int alpha)
        {
            set(add("line"), "x1", px(x1), "y1", py(y1), "x2", px(x2), "y2", py(y2), "thickness", thickness, "color", color, "alpha", alpha);
        }
        public void addTriangle(double x1, double y1, double x2, double y2, double x3, double y3, int border, string color, int alpha)
        {
            set(add("triangle"), "x1", px(x1), "y1", py(y1), "x2", px(x2), "y2", py(y2), "x3", px(x3), "y3", py(y3), "border", border, "color", color, "alpha", alpha);
        }
        /// <summary>
        /// The corners are written first by addQuadrilaterElement, then the style attributes on the
        /// same element.
        /// </summary>
        public void addQuadrilater(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, int border, string color, int alpha)
        {
            set(addQuadrilaterElement("quadrilater", x1, y1, x2, y2, x3, y3, x4, y4), "border", border, "color", color, "alpha", alpha);
        }
        public void addQuadrilater3D(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, int border, string color, int alpha, double depth, string darkColor)
        {
            set(addQuadrilaterElement("quadrilater3D", x1, y1, x2, y2, x3, y3, x4, y4), "border", border, "color", color, "alpha", alpha, "depth", depth, "darkColor", darkColor);
        }
        private XmlElement addQuadrilaterElement(string name, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            XmlElement element = add(name);
            set(element, "x1", px(x1), "y1", py(y1), "x2", px(x2), "y2", py(y2), "x3", px(x3), "y3", py(y3), "x4", px(x4), "y4", py(y4));
            return element;
        }
        /// <summary>
        /// Only the center is shifted; angles and radii go out as given, and color is written as
        /// "0xRRGGBB".
        /// </summary>
        public void AddDonut(double startAngle, double endAngle, double radius, double innerRadius, double centerX, double centerY, ColorItem color, int alpha, string url, int border, bool exploded, string hint)
        {
            set(add("donut"), "startAngle", startAngle, "endAngle", endAngle, "radius", radius, "innerRadius", innerRadius, "x", px(centerX), "y", py(centerY), "color", color, "alpha", alpha, "url", url, "border", border, "exploded", exploded, "hint", hint);
        }
        public void AddDonut3D(double startAngle, double sweepAngle, double radius, double innerRadius, double height, double centerX, double centerY, ColorItem color, int alpha, string url, string hint)
        {
            set(add("donut3D"), "startAngle", startAngle, "sweepAngle", sweepAngle, "radius", radius, "innerRadius", innerRadius, "height", height, "x", px(centerX), "y", py(centerY), "color", color, "alpha", alpha, "url", url, "hint", hint);
        }
        public void AddLabel(string text, double x, double y, double angle, Font font, bool bold)
        {
            set(add("label"), "text", text, "x", px(x), "y", py(y), "angle", angle, "font", font, "bold", bold);
        }
        /// <summary>
        /// Where the player shows the licence notice, and whether the chart is licensed.
        /// </summary>
        public void addCode(double x, double y, Font font, bool licensed)
        {
            set(add("code"), "x", px(x), "y", py(y), "font", font, "licensed", licensed);
        }
        /// <summary>
        /// Opens a mask of the given outline that holds what is added until EndMask.
        /// </summary>
        public void AddBackgroundMask(Point[] points)
        {
            // When nothing is recorded, parent stays unchanged, so the matching EndMask finds the
            // root and does nothing.
            XmlElement mask = add("mask");
            if (mask == null)
                return;
            string list = string.Empty;
            // For example, points (0,0) and (10,5) with offsets 40 and 20 give "40,20 50,25".
            foreach (Point p in points)
                list += (list.Length > 0 ? " " : "") + px(p.X) + "," + py(p.Y);
            mask.SetAttribute("points", list);
            // From here on, shapes nest inside this mask, and a further mask opens inside it.
            parent = mask;
        }
        public void EndMask()
        {
            // Each call closes one open mask; at the root it does nothing.
            if (parent != document.DocumentElement)
                parent = (XmlElement)parent.ParentNode;
        }
        public void SaveChart(string path)
        {
            // Writes everything recorded so far, including any mask still open.
            document.Save(path);
        }
    }
}
