/*
 * Builds a Xamarin.Forms view bound to a new SeancesListeViewModel made from three integers, and
 * gives that view model a reference back to this view.
 */
using ZENRAREN.FancyFrame.Extensions;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeancesListeViewLS : ContentView
    {
        public SeancesListeViewLS(int id,int categ,int sousCateg)
        {
            // Loads the compiled XAML first, so its elements exist before the binding context is
            // set.
            InitializeComponent();
            var viewModel = new SeancesListeViewModel(id,categ,sousCateg);
            BindingContext = viewModel;
            viewModel.seancesListeViewLS = this;               
        }

    }
}
