using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteViewLS : ContentView
    {
        private static View CreateIngredientListItemView()
        {
            // Wrap lets a long name push the separator and quantity onto a new line instead of
            // clipping them.
            var flexLayout = new FlexLayout
            {
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.Start,
                AlignItems = FlexAlignItems.Start
            };

            // The indexer throws if a key is missing from the app resources; FontSize and
            // FontAttributes set here override the style's setters.
            var label1 = new Label
            {
                Text = "•",
                TextColor = (Color)Application.Current.Resources["DarkTextColor"],
                Style = (Style)Application.Current.Resources["BoldFont"],
                FontSize = 20,
                FontAttributes = FontAttributes.Italic,
            };
            flexLayout.Children.Add(label1);

            var label2 = new Label
            {
                TextColor = (Color)Application.Current.Resources["AltTextColor"],
                Style = (Style)Application.Current.Resources["NormalFont"],
                FontSize = 18,
                FontAttributes = FontAttributes.Italic
            };
            // nameof checks only the name; if the BindingContext is not an IngredientListItem, the
            // text stays empty.
            label2.SetBinding(Label.TextProperty, nameof(IngredientListItem.Nom));
            flexLayout.Children.Add(label2);

            var label3 = new Label
            {
                Text = " / ",
                TextColor = (Color)Application.Current.Resources["AltTextColor"],
                Style = (Style)Application.Current.Resources["NormalFont"],
                FontSize = 18
            };
            // Add order sets reading order: bullet, name, separator, quantity.
            flexLayout.Children.Add(label3);

            var label4 = new Label
            {
                TextColor = (Color)Application.Current.Resources["AltTextColor"],
                Style = (Style)Application.Current.Resources["NormalFont"],
                FontSize = 18,
                FontAttributes = FontAttributes.Italic
            };
            label4.SetBinding(Label.TextProperty, nameof(IngredientListItem.Quantite));
            flexLayout.Children.Add(label4);

            return flexLayout;
        }
    }
}
