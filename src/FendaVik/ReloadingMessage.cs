/*
 * Names the reasons a reload happens, valued from zero in declared order.
 */
namespace FendaVik
{
    public enum ReloadingMessage
    {
        PostUpload,
        OrientationSwitch,
        Search,
        SingleRowDataReloading
    }
}
