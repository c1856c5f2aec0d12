/*
 * Builds a XAML content view, creates its view model from the three integer arguments, binds to
 * it, and gives the model a reference back to this view.
 */
using Xamarin.Forms;
using ZENRAREN.FancyFrame;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeancesListeView : ContentView
    {
        public SeancesListeView(int id, int categ, int sousCateg)
        {
            InitializeComponent();

            var item = new ViewModels.SeancesListeViewModel(id, categ, sousCateg);
            BindingContext = item;
            // The view model keeps this back-reference so it can reach the view.
            item.seancesListeView = this;
            
        }
    }
}
