using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    /// <summary>
    /// Racine de l'onglet 4 en portrait (MainViewModel), le pendant de RecettesViewLS.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecettesView : ContentView
    {
        public RecettesView()
        {
            InitializeComponent();

            // Must be a RecettesViewModel, since the compiled XAML bindings assume that type.
            this.BindingContext = new RecettesViewModel();
        }
    }
}
