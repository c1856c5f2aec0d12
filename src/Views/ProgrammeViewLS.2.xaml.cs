using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeViewLS : ContentView
    {
        public ProgrammeViewLS()
        {
            InitializeComponent();
            // Each instance binds to its own new ProgrammeViewModel, so no state is shared between
            // views.
            BindingContext = new ViewModels.ProgrammeViewModel();
        }
    }
}
