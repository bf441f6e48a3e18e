using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace ChartControl
{
    /// <summary>
    /// The Windows Forms control that shows a Chart drawn at the control's size.
    /// </summary>
    public class ChartWindowsControl : UserControl
    {
        private Chart chart = new Chart();

        /// <summary>
        /// Raised by a click inside one of the chart's hotspots, with that hotspot's PostBackValue.
        /// </summary>
        public event ImageMapEventHandler ChartClick;

        public ChartWindowsControl()
        {
            chart.windowsControl = true;
            chart.pointImageList = new ImageList();
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        [Browsable(false)]
        public Chart Chart
        {
            get { return chart; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable DataSource
        {
            get { return chart.data; }
            set { chart.data = value; Invalidate(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<DataItem> DataSeries
        {
            get { return chart.x; }
        }

        /// <summary>
        /// Replaces the series with the given column names.
        /// </summary>
        public void setDataSeries(params string[] series)
        {
            chart.x.Clear();
            foreach (string s in series)
                chart.x.Add(new DataItem(s));
            Invalidate();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ColorItem> Colors
        {
            get { return chart.col; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<LegendItem> LegendLabels
        {
            get { return chart.LegendLabels; }
        }

        /// <summary>
        /// The pictures of the points of a line chart or a map with points.
        /// </summary>
        public ImageList PointImages
        {
            get { return (ImageList)chart.pointImageList; }
            set { chart.pointImageList = value == null ? new ImageList() : value; Invalidate(); }
        }

        /// <summary>
        /// The picture a user drawn chart or a map paints its regions on.
        /// </summary>
        public System.Drawing.Image UserImage
        {
            get { return (System.Drawing.Image)chart.WinUserImage; }
            set { chart.WinUserImage = value; Invalidate(); }
        }

        /// <summary>
        /// The map's XML as text.
        /// </summary>
        public string MapXml
        {
            get { return chart.mapXml; }
            set { chart.mapXml = value; Invalidate(); }
        }

        [Browsable(false)]
        public List<BackgroundStripe> BackgroundStripes
        {
            get { return chart.BackgroundStripes; }
        }

        public decimal Lat1
        {
            get { return chart.lat1; }
            set { chart.lat1 = value; Invalidate(); }
        }

        public decimal Lat2
        {
            get { return chart.lat2; }
            set { chart.lat2 = value; Invalidate(); }
        }

        public decimal Lon1
        {
            get { return chart.lon1; }
            set { chart.lon1 = value; Invalidate(); }
        }

        public decimal Lon2
        {
            get { return chart.lon2; }
            set { chart.lon2 = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the chart at the control's size, or the message of the exception draw throws.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // draw() would take a zero size for its 600 x 500 default.
            if (ClientSize.Width <= 0 || ClientSize.Height <= 0) return;
            chart.width = ClientSize.Width;
            chart.height = ClientSize.Height;
            // At run time the chart leaves its hotspots here, and with a collection set the
            // licence check applies. A fresh one each time drops the hotspots of an earlier draw.
            if (!DesignMode) chart.colectieHotspoturi = new HotSpotCollection();
            try
            {
                if (chart.data != null) Statistics.rezolve(chart.data, chart.x, chart.LegendLabels);
                using (Bitmap bitmap = chart.draw())
                {
                    e.Graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                }
            }
            catch (Exception ex)
            {
                e.Graphics.Clear(BackColor);
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.DrawString(ex.Message, Font, brush, ClientRectangle);
                }
            }
        }

        /// <summary>
        /// Raises ChartClick for the first hotspot, in the chart's order, that holds the point.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            HotSpotCollection hots = chart.colectieHotspoturi as HotSpotCollection;
            if (hots == null || ChartClick == null) return;
            foreach (HotSpot hs in hots)
            {
                if (contains(hs, e.X, e.Y))
                {
                    ChartClick(this, new ImageMapEventArgs(hs.PostBackValue));
                    return;
                }
            }
        }

        /// <summary>
        /// The charts leave rectangle hotspots only. A bar below zero has its Top under its
        /// Bottom, which an image map's rectangle allows.
        /// </summary>
        private static bool contains(HotSpot hs, int x, int y)
        {
            RectangleHotSpot r = hs as RectangleHotSpot;
            return r != null && x >= r.Left && x <= r.Right && y >= Math.Min(r.Top, r.Bottom) && y <= Math.Max(r.Top, r.Bottom);
        }
    }
}
