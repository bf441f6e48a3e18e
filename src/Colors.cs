/*
 * Wraps a ColorItem list in one property, null until a caller assigns it.
 */
using System.Collections.Generic;

namespace ChartControl
{
    class Colors
    {
        private List<ColorItem> colors = null;
        public List<ColorItem> ColorItems
        {
            get { return this.colors; }
            // Stores the caller's own list, not a copy.
            set { this.colors = value; }
        }
        public Colors()
        { }
    }
}
