/*
 * Design-time support for the chart in the web forms designer. It adds the chart's own ActionList
 * to the base smart-tag actions and gives that list access to design-time sample data and a schema
 * refresh of the attached data source.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Web.UI.Design;
using System.Web.UI;
using System.Collections;
using System.Windows.Forms;

namespace ChartControl {
    public class ChartDesigner : System.Web.UI.Design.WebControls.DataBoundControlDesigner {
        DesignerActionListCollection _actionLists;
        public override DesignerActionListCollection ActionLists {
            get {
                // Built once and reused, with the base actions first and the chart's list last.
                if (_actionLists == null) {
                    _actionLists = new DesignerActionListCollection();
                    _actionLists.AddRange(base.ActionLists);
                    _actionLists.Add(new ActionList(this));
                }
                return _actionLists;
            }


        }

        /// <summary>
        /// Exposes the protected base design-time data source as a public method.
        /// </summary>
        public IEnumerable GetSampleDataSource() {
            return base.GetDesignTimeDataSource();
        }
        /// <summary>
        /// Refreshes the data source schema through the base DataSourceDesigner, passing false.
        /// </summary>
        public void refreshSchema() {
            base.DataSourceDesigner.RefreshSchema(false);

        }
    }
}
