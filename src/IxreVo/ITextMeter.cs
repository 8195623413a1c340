/*
 * Declares text measurement: height for a given width and font size, with an optional font name,
 * and plain width.
 */
namespace IxreVo
{
    public interface ITextMeter
    {
        double MeasureTextHeight(string text, double width, double fontSize, string fontName = null);
        double MeasureTextWidth(string text);
    }
}
