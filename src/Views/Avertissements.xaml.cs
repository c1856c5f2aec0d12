/*
 * Code-behind for a compiled-XAML Xamarin.Forms ContentView; its constructor just loads the
 * markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Avertissements : ContentView
    {
        public Avertissements()
        {
            InitializeComponent ();
        }
    }
}
