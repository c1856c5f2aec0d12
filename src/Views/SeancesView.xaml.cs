/*
 * Code-behind for a compiled XAML view that builds its controls and binds them to a new
 * SeancesViewModel.
 */
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeancesView : ContentView
    {
        public SeancesView()
        {
            InitializeComponent();

            // Each view instance creates its own view model, so instances share no state through
            // this binding.
            this.BindingContext = new SeancesViewModel();
        }
    }
}
