using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ChartControl
{
    /// <summary>
    /// The ASP.NET control that shows a Chart on a web page.
    /// </summary>
    [Designer(typeof(ChartDesigner))]
    public class ChartCustomControl : DataBoundControl
    {
        private Chart chart = new Chart();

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
        /// The link a clicked shape follows: a postback of this control with data as its
        /// argument, or empty when the chart does not post back.
        /// </summary>
        public string getNavigateUrl(string data)
        {
            if (!chart.AutoPostBack || Page == null)
                return string.Empty;
            return Page.ClientScript.GetPostBackClientHyperlink(this, data);
        }
    }
}
