using ZENRAREN.ViewModels;
using ZENRAREN.FancyFrame.Control;
using ZENRAREN.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteView : ContentView
    {
    }
}
