/*
 * Enumerates mobile manufacturing app types, with NotSet as the zero default.
 */
namespace IxreVo
{
    public enum MobileMfgAppType
    {
        NotSet,
        MfgFloorClock,
        MfgEmployeeDC,
        MfgPickList,
        MfgInventory,
        MfgMaterialAllocation
    }
}
