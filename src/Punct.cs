namespace ChartControl
{
    /// <summary>
    /// A point of a regression: x, the measured y, and the fitted y that Regression writes.
    /// </summary>
    public class Punct
    {
        public double x;
        public double y;
        public double y_recalc;

        public Punct(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
