/*
 * Enumerates image scaling modes, with NotSet as zero, then Stretch and Aspect.
 */
namespace IxreVo
{
    public enum ScaleType
    {
        NotSet,
        Stretch,
        Aspect
    }
}
