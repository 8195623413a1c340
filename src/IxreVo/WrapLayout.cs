using System;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// Lays its visible children out left to right, starting a new row when the next one no
    /// longer fits the width.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Size size = Arrange(widthConstraint, null);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, new Point(x, y));
        }

        /// <summary>
        /// Places the children when an origin is given; returns the size they take.
        /// </summary>
        Size Arrange(double width, Point? origin)
        {
            double rowX = 0, rowY = 0, rowHeight = 0, usedWidth = 0;
            foreach (View child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }
                Size childSize = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                if (rowX > 0 && rowX + childSize.Width > width)
                {
                    rowX = 0;
                    rowY += rowHeight;
                    rowHeight = 0;
                }
                if (origin.HasValue)
                {
                    LayoutChildIntoBoundingRegion(child, new Rectangle(origin.Value.X + rowX, origin.Value.Y + rowY, childSize.Width, childSize.Height));
                }
                rowX += childSize.Width;
                rowHeight = Math.Max(rowHeight, childSize.Height);
                usedWidth = Math.Max(usedWidth, rowX);
            }
            return new Size(usedWidth, rowY + rowHeight);
        }
    }
}
