using ZENRAREN.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Frame = Xamarin.Forms.Frame;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteViewLS : ContentView
    {
        public RecetteViewLS()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }

}
