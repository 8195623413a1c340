using El.AppResources;
using El.AppResources.Interface;
using El.AppResources.Utils;
using Newtonsoft.Json;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxreVo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopListView : ContentView, INotifyPropertyChanged
    {
    }
}
