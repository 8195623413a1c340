/*
 * Enumerates four app modes, valued zero to three in declaration order.
 */
namespace IxreVo
{
    public enum AppMode
    {
        Parts,
        Employees,
        WorkCenters,
        Jobs,
    }
}
