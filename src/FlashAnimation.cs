namespace ChartControl
{
    /// <summary>
    /// When UseFlash is set, a web page's chart is saved as an XML shape list for a Flash player.
    /// </summary>
    public class FlashAnimation
    {
        public bool UseFlash;
    }
}
