/*
 * Orders access levels from None through Read to ReadWrite, valued zero to two.
 */
namespace IxreVo
{
    public enum E2SecurityType
    {
        None,
        Read,
        ReadWrite
    }
}
