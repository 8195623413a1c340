/*
 * Gives ResultsPage a parameterless constructor that runs its component initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FendaVik
{
    public partial class ResultsPage : ContentPage
    {
        public ResultsPage()
        {
            InitializeComponent();
        }
    }
}
