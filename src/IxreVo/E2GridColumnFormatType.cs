/*
 * Enumerates grid column display formats, each named as a base type, an underscore, then a
 * specific use. Members ending in Unspecified cover a base type with no specific use. Values run
 * from zero in declaration order, so inserting a member shifts every later value.
 */
namespace IxreVo
{
    public enum E2GridColumnFormatType
    {
        Bit_Unspecified,
        Boolean_Unspecified,
        Currency_Unit_Price,
        Currency_Extended_Amount,
        Currency_Unspecified,
        Date_DateAndTime,
        Date_DateOnly,
        Date_TimeOnly,
        Date_Unspecified,
        Decimal_Exchange_Rate,
        Decimal_Hours,
        Decimal_Minutes,
        /// <summary>
        /// These four inventory quantity formats differ only in how decimals and whole units are
        /// allowed or shown.
        /// </summary>
        Decimal_Inventory_Quantity_Allow_Decimals,
        Decimal_Inventory_Quantity_Whole_Units_Only,
        Decimal_Inventory_Quantity_Show_Decimals_Always,
        Decimal_Inventory_Quantity_Show_Whole_Units_Always,
        Decimal_Percent,
        Decimal_Profit_Percent,
        Decimal_Purchasing_Factor,
        Decimal_Unspecified,
        Decimal_Weight,
        Decimal_Weight_Container,
        Image_Unspecified,
        Integer_Container_Number,
        Integer_Days,
        Integer_Item_Number,
        Integer_Priority,
        Integer_Release_Number,
        Integer_Tag_Number,
        Integer_Unspecified,
        SByte_Unspecified,
        Text_Button,
        Text_Contact_Name,
        Text_EMail_Address,
        Text_User_Code,
        Text_FAX_Number,
        Text_Job_Number,
        Text_Name,
        Text_Notes,
        Text_Phone_Number,
        Text_Revision_Level,
        Text_Street_Address,
        Text_Tracking_Number,
        Text_Unit_Of_Measure,
        Text_Unspecified,
        Text_Website_URL,
        Text_TT5_Clock,
        Text_Image,
        /// <summary>
        /// The bare Unspecified member is last, with value 48, and has no base type prefix.
        /// </summary>
        Unspecified
    }
}
