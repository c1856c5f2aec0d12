using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteViewLS : ContentView
    {
        public RecetteViewLS()
        {
            InitializeComponent();
        }

        private DataTemplate CreateEtapeTemplate()
        {
            // The factory runs once per step, so each step gets its own layout and labels.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Spacing = 10 };

                var titre = new Label();
                titre.SetBinding(Label.TextProperty, nameof(EtapeItem.Titre));
                // The resource must hold a Color, or the cast throws.
                titre.TextColor = (Color)FindResource("DimTextColor");
                titre.Style = (Style)FindResource("NormalFont");
                // A value set directly on the label outranks any font size from the style.
                titre.FontSize = 22;
                layout.Children.Add(titre);

                var texte = new Label();
                texte.SetBinding(Label.TextProperty, nameof(EtapeItem.Texte));
                texte.TextColor = (Color)FindResource("DimTextColor");
                texte.Style = (Style)FindResource("NormalFont");
                texte.FontSize = 20;
                layout.Children.Add(texte);

                return layout;
            });
        }

        /// <summary>
        /// Looks in this view's own resources first and falls back to the application-wide
        /// dictionary, so a key defined here overrides the app's.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
