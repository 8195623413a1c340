using FendaVik.Models;
using Rg.Plugins.Popup.Extensions;
using FendaVik.ViewModels;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;

namespace FendaVik
{
    public partial class ExpectedLocationsPage : ContentPage
    {   
    }
}
