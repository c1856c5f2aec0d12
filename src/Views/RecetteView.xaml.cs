using System.Net.Http;
using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.WebRequestMethods;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteView : ContentView
    {
        public RecetteView(int id)
        {
            InitializeComponent();

            // Each view gets its own view model for this recipe id, which the XAML bindings read
            // from.
            BindingContext = new RecetteViewModel(id);
        }
    }
}
