/*
 * Declares methods to show and to hide the on-screen keyboard.
 */
namespace IxreVo
{
    public interface IVirtualKeyboard
    {
        void ShowKeyboard();
        void HideKeyboard();
    }
}
