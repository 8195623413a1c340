using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FendaVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Every page reaches the session through NavigationStack[0], the NavigationScreen.
            MainPage = new NavigationPage(new IxreVo.NavigationScreen());
        }
    }
}
