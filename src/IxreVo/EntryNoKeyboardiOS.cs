using Xamarin.Forms;
using Xamarin.KeyboardHelper;

namespace IxreVo
{
    /// <summary>
    /// An entry that takes focus and taps but, unless told otherwise, shows no soft keyboard.
    /// </summary>
    public class EntryNoKeyboardiOS : Entry
    {
        public EntryNoKeyboardiOS()
        {
            ShowVirtualKeyboardOnFocus = false;
        }

        public bool ShowVirtualKeyboardOnFocus
        {
            get => KeyboardEffect.GetEnableKeyboard(this);
            set => KeyboardEffect.SetEnableKeyboard(this, value);
        }
    }
}
