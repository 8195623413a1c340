/*
 * Lists the fields a mobile adjustment can edit, with NotSet as the zero default value.
 */
namespace FendaVik
{
    public enum MobileAdjustableField
    {
        NotSet,
        AdjQuantity,
        Reason,
        BinLocation,
        LotNumber,
        TagNumber,
        VendCode,
        Cost,
        ReceiverNo,
        DelTicketNo
    }
}
