/*
 * Gives the chart control's designer one smart-tag action, Refresh Schema. The panel finds the
 * action by its method name and calls refreshSchema, which hands the work to the designer.
 */
using System.ComponentModel.Design;

namespace ChartControl
{
    /// <summary>
    /// The designer's smart-tag actions: "Refresh Schema".
    /// </summary>
    public class ActionList : DesignerActionList
    {
        private ChartDesigner designer;

        public ActionList(ChartDesigner designer)
            : base(designer.Component)
        {
            this.designer = designer;
        }
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            // The name string must match the public method below, and true also lists the action
            // among the designer's verbs.
            items.Add(new DesignerActionMethodItem(this, "refreshSchema", "Refresh Schema", true));
            return items;
        }
        public void refreshSchema()
        {
            designer.refreshSchema();
        }
    }
}
