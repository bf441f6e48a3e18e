namespace ChartControl
{
    /// <summary>
    /// The part of the chart that XmlChart is recording.
    /// </summary>
    public enum Phase
    {
        Background,
        Ellements,
        Legend,
        ScaleBreak
    }
}
