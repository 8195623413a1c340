using FendaVik.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FendaVik.Classes.Enums;

namespace FendaVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsPage : ContentPage
    {
        public ResultsPage()
        {
            // Builds the XAML tree and fields such as listView, so access them only after this
            // call.
            InitializeComponent();
        }
    }
}
