/*
 * Enumerates device orientations, with None as zero followed by four directions.
 */
namespace IxreVo
{
    public enum Orientation
    {
        None,
        PortraitUp,
        PortraitDown,
        LandscapeLeft,
        LandscapeRight
    }
}
