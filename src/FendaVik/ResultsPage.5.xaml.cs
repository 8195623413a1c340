using FendaVik.Models;
using Rg.Plugins.Popup.Extensions;
using FendaVik.ViewModels;
using Syncfusion.SfListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FendaVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage
    {
    }
}
