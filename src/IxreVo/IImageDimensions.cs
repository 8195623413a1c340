/*
 * Declares image width, height and width-to-height ratio, each measured from raw image bytes.
 */
namespace IxreVo
{
    public interface IImageDimensions
    {
        double GetWidth(byte[] imageData);
        double GetHeight(byte[] imageData);

        double GetWidthHeightRatio(byte[] imageData);
    }
}
