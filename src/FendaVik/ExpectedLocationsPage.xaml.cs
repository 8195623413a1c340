using Xamarin.Forms;

namespace FendaVik
{
    public partial class ExpectedLocationsPage : ContentPage
    {   
    }
}
