/*
 * Xamarin.Forms view code-behind that creates its own SeancesViewModel, links that model back to
 * this view, then binds to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeancesViewLS : ContentView
    {
        public SeancesViewLS()
        {
            InitializeComponent();
            SeancesViewModel seancesVM = new SeancesViewModel();
            // The view model gets this back-reference before it becomes the binding context.
            seancesVM.seancesViewLS = this;
            BindingContext = seancesVM;
        }
    }
}
