/*
 * Declares a query returning the device screen size in inches.
 */
namespace IxreVo
{
    public interface IScreenSizeInches
    {
        double GetScreenSizeInches();
    }
}
