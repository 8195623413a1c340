/*
 * Declares a callback that receives a scan result as a string.
 */
namespace IxreVo
{
    public interface IScanResultHandler
    {
        void HandleScanResult(string result);
    }
}
