using Xamarin.Essentials;
using Xamarin.Forms;
using ZENRAREN.ViewModels;
using ZENRAREN.Models;
using ZENRAREN;

namespace ZENRAREN.Views
{
    public partial class RecetteViewLS : ContentView
    {
        static View CreerModeleThematique()
        {
            StackLayout ligne = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 5, 0)
            };

            Label puce = new Label { Text = "•" };
            // Dynamic resources update when the resource entry is replaced, so the colours follow
            // runtime changes.
            puce.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            puce.SetDynamicResource(VisualElement.StyleProperty, "BoldFont");
            // A locally set FontSize overrides any size the style sets.
            puce.FontSize = 20;
            ligne.Children.Add(puce);

            Label nom = new Label();
            // The binding resolves against each row's BindingContext, expected to be a
            // ThematiquesItem.
            nom.SetBinding(Label.TextProperty, nameof(ThematiquesItem.Nom));
            nom.TextType = TextType.Html;
            nom.SetDynamicResource(Label.TextColorProperty, "AccentColor2");
            nom.SetDynamicResource(VisualElement.StyleProperty, "NormalFont");
            nom.FontSize = 18;
            ligne.Children.Add(nom);

            return ligne;
        }
    }
}
