/*
 * Declares a service that copies given text onto the clipboard.
 */
namespace IxreVo
{
    public interface IClipboardService
    {
        void CopyToClipboard(string text);
    }
}
