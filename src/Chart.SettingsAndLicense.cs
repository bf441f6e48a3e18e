/*
 * Holds the chart's public display settings and their defaults, plus private helpers for licensing
 * and per-row values. checkWebLicense gets the key text from ASP.NET application state, or reads
 * it from ChartControl.lic in the site root and caches it there, then hands it to
 * checkUniversalKey. checkUniversalKey accepts only three dash-separated numbers, each a multiple
 * of a divisor that depends on its position and on windowsControl. getID, getNavigateUrl and
 * getToolTip turn a row index or value from the data table into an ID, a link from
 * chartDataControl, or formatted label text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ChartControl {
    public partial class Chart {
        /// <summary>
        /// Column of data read by getToolTip for each row; null or empty turns tooltips off.
        /// </summary>
        public string XAxisLabels = "labels";
        public string Title = "Chart Title";
        public string XName = "X Axis Label";
        public string YName = "Y Axis Label";
        public Color BackColor = Color.White;
        public Color ForeColor = Color.White;
        public Color BackColor2 = Color.White;
        public int LineGraphsDataPointSize = 5;
        public int LineGraphsLineSize = 4;
        public int alpha = 155;//transparency of 3D views
        public int BackgroundDarkening = 20;//darkening of background in 3D views
        public double Percent3D = 0.5;//degree of tilt
        public double PercentWidth = 0.8;//width of 3D View (1 = 100%)
        public Font TitleFont = new Font("Verdana", 20);
        public Font AxisLabelFont = new Font("Verdana", 14);
        public Font LegendFont = new Font("Verdana", 11);
        public Font LabelsFont = new Font("Verdana", 8);
        public Font ValueLabelsFont = new Font("Verdana", 8);
        public double effectopacity = 0.1;
        public double explosion = 0.2;
        public double donaughtHole = 0.3;
        public string userImage = string.Empty;//url
        public string userImagePath = string.Empty;//local path
        public string mapXml = string.Empty;
        public string mapXMlPath = string.Empty;
        public string IDField = string.Empty;
        public string IDCategory = string.Empty;
        public string ImageFolder = "TempGraph";
        public bool ShadowIsDrawn = true;
        public bool DrawGrid = true;
        public bool AutoPostBack = true;
        public string ValueLabelsFormatString = string.Empty;
        /// <summary>
        /// Used with string.Format and the row's label value as argument {0}, so the default gives
        /// the value's plain text.
        /// </summary>
        public string LabelsFormatString = "{0}";
        public Chart() { 
            
        }
        static string LicenseText = "Not for production environment";
        /// <summary>
        /// Needs a live HttpContext.Current, because both the cache lookup and MapPath go through
        /// it.
        /// </summary>
        private bool checkWebLicense() {
            string hash = string.Empty;
            // A cached key skips the file read; if the file is absent nothing is cached, so the
            // file is checked again on every call.
            if ((HttpContext.Current.Application["ChartControlLicense"] != null)) {
                hash = (string)HttpContext.Current.Application["ChartControlLicense"];
            } else {
                FileInfo f = new FileInfo(HttpContext.Current.Server.MapPath("~/ChartControl.lic"));
                if (f.Exists) {
                    hash = File.ReadAllText(f.FullName);
                    HttpContext.Current.Application["ChartControlLicense"] = hash;
                }
            }
            // An empty hash splits into one segment, so a missing license file fails the check.
            if (checkUniversalKey(hash)) {
                return true;
            } else {
                return false;
            }
        }

        private Point ShadowOffset = new Point(+15, -25);
        public int realShadowOffsetX = +15;
        public int realShadowOffsetY = -25;
        public List<ColorItem> col = new List<ColorItem>();
        public List<LegendItem> LegendLabels = new List<LegendItem>();
        public List<DataItem> x = new List<DataItem>();
        public List<ImageItem> pointImages = new List<ImageItem>();
        internal List<ImageItem> pointImagesReal = new List<ImageItem>();
        public int ScaleBreakHeightV = 5;
        int ScaleBreakPos = int.MaxValue;

        /// <summary>
        /// Defaults span -90 to 90 and -180 to 180.
        /// </summary>
        internal decimal lat1 = -90;
        internal decimal lat2 = 90;
        internal decimal lon1 = -180;
        internal decimal lon2 = 180;
        SmoothingMode smoothingMode = SmoothingMode.HighQuality;
        internal FlashAnimation flash = new FlashAnimation();
        internal List<BackgroundStripe> BackgroundStripes = new List<BackgroundStripe>();
        /// <summary>
        /// Returns true only when there are exactly three segments and each passes both checks in
        /// the loop.
        /// </summary>
        private bool checkUniversalKey(string s) {
            string[] hashsegments = s.Split('-');
            if (hashsegments.Length != 3) {
                return false;
            } else {
                int constant;
                // The base divisor differs between windows and web use, so a key that passes in
                // one mode can fail in the other.
                if (windowsControl) {
                    constant = 202;
                } else {
                    constant = 207;
                }
                // i counts segments from 1, so segment i must be a multiple of i*666 plus
                // constant.
                int i = 1;
                foreach (string z in hashsegments) {
                    // A segment that is not a valid int makes int.Parse throw instead of returning
                    // false.
                    int t = int.Parse(z);
                    if ((t % ((i * 666) + constant) != 0)) {
                        return false;//incorrect licence
                    } else if ((t.ToString().Length < 3)) {
                        return false;//incorrect licence
                    }
                    i++;
                }
                return true;
            }
        }
        /// <summary>
        /// i must be a valid row index of data when IDField is set.
        /// </summary>
        private string getID(int i) {
            if (this.IDField == null || this.IDField == string.Empty) {
                return string.Empty;
            } else {
                return data.Rows[i][this.IDField].ToString();
            }
        }
        /// <summary>
        /// The parameter data hides the field of the same name; the lookup goes through
        /// chartDataControl cast to ChartCustomControl.
        /// </summary>
        private string getNavigateUrl(string data) {
            if ((chartDataControl == null)) {
                return string.Empty;
            } else {
                return (chartDataControl as ChartCustomControl).getNavigateUrl(data);
            }
        }

        /// <summary>
        /// Returns the row's XAxisLabels value formatted with LabelsFormatString.
        /// </summary>
        private string getToolTip(int i) {
            if ((this.XAxisLabels != string.Empty && this.XAxisLabels != null)) {
                string datatip = string.Format(this.LabelsFormatString, data.Rows[i][this.XAxisLabels]);
                return datatip;
            } else {
                return string.Empty;
            }
        }
    }
}
