/*
 * Enumerates five data kinds, valued zero to four in declaration order.
 */
namespace IxreVo
{
    public enum DataType
    {
        ResourceType,
        NestedResourceType,
        StringType,
        IntegerType,
        DecimalType
    }
}
