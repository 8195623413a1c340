/*
 * Declares a lookup returning the SSID of the current Wi-Fi network.
 */
namespace IxreVo
{
    public interface IConnectionInfo
    {
        string GetCurrentWiFiSSID();
    }
}
