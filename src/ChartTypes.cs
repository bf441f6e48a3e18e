namespace ChartControl
{
    /// <summary>
    /// Chart.type numbers of the charts that can draw a scale break. Only these draw one right:
    /// their drawing code maps values through ScaleBreaks.ValRec.
    /// </summary>
    public enum ChartTypes
    {
        Bars = 0,
        Bars3D = 2,
        MultiBars = 4,
        MultiBars3D = 11,
        Cylinders = 12,
        WideBars3D = 32
    }
}
