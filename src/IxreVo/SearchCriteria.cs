/*
 * Enumerates six search fields, valued zero to five in declaration order.
 */
namespace IxreVo
{
    public enum SearchCriteria
    {
        Part_Description,
        Product_Code,
        Vendor_Code,
        Tag_Number,
        Lot_Number,
        Material_Location_Code
    }
}
