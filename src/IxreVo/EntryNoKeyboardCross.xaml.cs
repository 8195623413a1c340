/*
 * Picks one of two XAML-defined entry controls by runtime platform, exposing it and focusing it:
 * the Android entry on Android, the iOS entry on every other platform.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryNoKeyboardCross : ContentView
    {
        /// <summary>
        /// Checked again on every read.
        /// </summary>
        public Entry EntryData => Device.RuntimePlatform == Device.Android ? EntryAndroid : EntryiOS;

        public EntryNoKeyboardCross()
        {
            InitializeComponent();
        }

        public void FocusEntry()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                EntryAndroid.Focus();
                // Returning here keeps the iOS entry from also being focused.
                return;
            }
            EntryiOS.Focus();
        }
    }
}
