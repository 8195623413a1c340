using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// A round SVGImageButton: Diameter sets its size and rounds its corners to a circle.
    /// </summary>
    public class CircleSVGImageButton : SVGImageButton
    {
        public CircleSVGImageButton()
        {
            Diameter = 40;
        }

        public double Diameter
        {
            get => WidthRequest;
            set
            {
                WidthRequest = HeightRequest = value;
                CornerRadius = (float)value / 2;
            }
        }
    }
}
