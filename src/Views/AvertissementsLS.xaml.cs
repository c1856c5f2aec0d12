/*
 * Compiled-XAML Xamarin.Forms ContentView code-behind whose constructor only builds the layout
 * declared in its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvertissementsLS : ContentView
    {
        public AvertissementsLS()
        {
            InitializeComponent();
        }
    }
}
