/*
 * Xamarin.Forms content view that loads its compiled XAML layout, then binds it to a new
 * ProgrammesViewModel.
 */
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammesView : ContentView
    {
        public ProgrammesView()
        {
            InitializeComponent();

            // Each view instance creates and binds its own view model.
            BindingContext = new ProgrammesViewModel();
        }
    }
}
