// Stand-in for Xamarin.KeyboardHelper: attached properties that say whether an entry shows the soft
// keyboard and asks for focus. The phone stand-in reads them.
using Xamarin.Forms;

namespace Xamarin.KeyboardHelper
{
    public static class KeyboardEffect
    {
        public static readonly BindableProperty EnableKeyboardProperty =
            BindableProperty.CreateAttached("EnableKeyboard", typeof(bool), typeof(KeyboardEffect), true);

        public static readonly BindableProperty RequestFocusProperty =
            BindableProperty.CreateAttached("RequestFocus", typeof(bool), typeof(KeyboardEffect), false);

        public static bool GetEnableKeyboard(BindableObject view)
        {
            return (bool)view.GetValue(EnableKeyboardProperty);
        }

        public static void SetEnableKeyboard(BindableObject view, bool value)
        {
            view.SetValue(EnableKeyboardProperty, value);
        }

        public static bool GetRequestFocus(BindableObject view)
        {
            return (bool)view.GetValue(RequestFocusProperty);
        }

        public static void SetRequestFocus(BindableObject view, bool value)
        {
            view.SetValue(RequestFocusProperty, value);
        }
    }

    /// <summary>The platform effect that applies EnableKeyboard; here the phone stand-in applies it.</summary>
    public class KeyboardEnableEffect : RoutingEffect
    {
        public KeyboardEnableEffect() : base("KeyboardHelper.KeyboardEnableEffect")
        {
        }
    }
}
