using System.Collections.Generic;
using System.Drawing;

namespace ChartControl
{
    /// <summary>
    /// A value label that a chart collects while it draws its shapes, and draws with the others
    /// once the shapes are done, so that the labels stay on top and clear of each other.
    /// </summary>
    public class Label
    {
        public string text;
        public float x;
        public float y;
        public SizeF size;

        public Label(string text, float x, float y, SizeF size)
        {
            this.text = text;
            this.x = x;
            this.y = y;
            this.size = size;
        }

        /// <summary>
        /// Draws every label inside the plot rectangle (offsetX, offsetY, width, height). A label
        /// that overlaps one already drawn is moved up until it is clear of it.
        /// </summary>
        public static void DrawList(List<Label> labels, Graphics g, Font font, Brush brush, int width, int height, int offsetX, int offsetY)
        {
            List<RectangleF> drawn = new List<RectangleF>();
            foreach (Label label in labels)
            {
                RectangleF r = new RectangleF(label.x, label.y, label.size.Width, label.size.Height);
                fitInside(ref r, width, height, offsetX, offsetY);
                bool moved = true;
                while (moved)
                {
                    moved = false;
                    foreach (RectangleF other in drawn)
                    {
                        if (r.IntersectsWith(other))
                        {
                            r.Y = other.Y - r.Height;
                            moved = true;
                        }
                    }
                }
                drawn.Add(r);
                g.DrawString(label.text, font, brush, r.X, r.Y);
            }
        }

        private static void fitInside(ref RectangleF r, int width, int height, int offsetX, int offsetY)
        {
            if (r.Right > offsetX + width) r.X = offsetX + width - r.Width;
            if (r.X < offsetX) r.X = offsetX;
            if (r.Bottom > offsetY + height) r.Y = offsetY + height - r.Height;
            if (r.Y < offsetY) r.Y = offsetY;
        }
    }
}
