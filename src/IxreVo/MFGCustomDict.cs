using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace IxreVo
{
    /// <summary>
    /// One row from the server (a search result or a drop-down entry), keyed by column name. Its cards
    /// bind Spacing, FontSize and TitleFontSize, which come from the card settings of the
    /// NavigationScreen's AppData and follow their changes while AttachEventHandler holds.
    /// </summary>
    public class MFGCustomDict : Dictionary<string, object>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        AppData attached;

        public bool ReadOnly { get; set; }

        public double Spacing => Settings?.CardSpacing ?? AppConstants.DefaultCardSpacing;
        public double FontSize => Settings?.CardFontSize ?? AppConstants.DefaultCardFontSize;
        public double TitleFontSize => FontSize + 4;

        AppData Settings => attached ?? RootAppData();

        public void AttachEventHandler()
        {
            DetachEventHandler();
            attached = RootAppData();
            if (attached != null)
            {
                attached.PropertyChanged += Settings_PropertyChanged;
            }
        }

        public void DetachEventHandler()
        {
            if (attached != null)
            {
                attached.PropertyChanged -= Settings_PropertyChanged;
                attached = null;
            }
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppData.CardSpacing))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Spacing)));
            }
            else if (e.PropertyName == nameof(AppData.CardFontSize))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FontSize)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TitleFontSize)));
            }
        }

        static AppData RootAppData()
        {
            var stack = Application.Current?.MainPage?.Navigation.NavigationStack;
            return stack != null && stack.Count > 0 ? stack[0].BindingContext as AppData : null;
        }
    }
}
