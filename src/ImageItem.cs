using System.ComponentModel;

namespace ChartControl
{
    /// <summary>
    /// A picture given by its path or URL, such as a point image of a map chart.
    /// </summary>
    [TypeConverter(typeof(ImageItemConverter))]
    public class ImageItem
    {
        public string Image;

        public ImageItem(string image)
        {
            this.Image = image;
        }
        public static implicit operator string(ImageItem item)
        {
            return item.Image;
        }
    }
}
