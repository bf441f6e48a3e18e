namespace ChartControl
{
    /// <summary>
    /// Chart.type numbers of the charts that can draw a scale break. Only these draw one right:
    /// their drawing code maps values through ScaleBreaks.ValRec.
    /// </summary>
    public enum ChartTypes
    {
        Columns = 0,
        Bars = 2,
        StackedColumns = 4,
        StackedBars = 11,
        Lines = 12,
        Areas = 32
    }
}
