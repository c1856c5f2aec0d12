using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeanceViewDesktop : ContentView
    {
        public SeanceViewDesktop()
        {
            // Bindings expect a SeanceViewModel BindingContext inherited from the parent; none is
            // set here.
            InitializeComponent();
        }
    }
}
