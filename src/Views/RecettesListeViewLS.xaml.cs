/*
 * Builds a compiled XAML view whose bindings read from a recipe list view model made from the
 * constructor arguments.
 */
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecettesListeViewLS : ContentView
    {
        public RecettesListeViewLS(int id, bool thematique)
        {
            InitializeComponent();
            // Each instance gets its own view model, with id and thematique passed through
            // unchanged.
            BindingContext = new RecettesListeViewModel(id, thematique);
        }
    }
}
