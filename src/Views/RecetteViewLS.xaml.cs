/*
 * Builds the recipe view in code on top of its XAML layout. The parameterless constructor loads
 * the layout and gives each of four bindable lists (tags, themes, ingredients and steps) an item
 * template. The id constructor chains to it and then sets a RecetteViewModel as the binding
 * context. Templates look up colors and styles by key, either from the view's own resources before
 * the application's or from the application's alone. Each size allocation resizes the two columns
 * and the image.
 */
using ZENRAREN.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Frame = Xamarin.Forms.Frame;
using System.Collections.Generic;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteViewLS : ContentView
    {
        public RecetteViewLS()
        {
            InitializeComponent();
            // Les listes de la vue prennent les modèles construits plus bas.
            BindableLayout.SetItemTemplate(ListeTags, CreateTagTemplate());
            BindableLayout.SetItemTemplate(ListeThemes, new DataTemplate(CreerModeleThematique));
            BindableLayout.SetItemTemplate(ListeIngredients, new DataTemplate(CreateIngredientListItemView));
            BindableLayout.SetItemTemplate(ListeEtapes, CreateEtapeTemplate());
        }

        /// <summary>
        /// Chaining to this() registers every template before the view model becomes the binding
        /// context.
        /// </summary>
        public RecetteViewLS(int id) : this()
        {
            BindingContext = new RecetteViewModel(id);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Each column gets half of the main page's scroll view width minus margins. For
            // example, a width of 800 gives (800 - 40) / 2 - 30 = 350. This reads a static page
            // member, so App.mainPageLS must already exist when layout happens.
            double CardWidth = (App.mainPageLS.mainScrollView.Width - 40) / 2 - 30;

            StackGauche.WidthRequest = CardWidth;
            StackDroit.WidthRequest = CardWidth;
            ImageRecette.IsVisible = true;
            // The image takes the frame's Width and Height as they stand at this call.
            ImageRecette.WidthRequest = ImageFrame.Width;
            ImageRecette.HeightRequest = ImageFrame.Height;

        }

        private DataTemplate CreateTagTemplate() {
            return new DataTemplate(() => {
                var frame = new Frame();
                frame.CornerRadius = 5;
                frame.HasShadow = false;
                frame.BackgroundColor = Color.Transparent;
                // FindStaticResource throws when the key is missing, so a missing key only fails
                // once an item is actually created.
                frame.BorderColor = (Color)FindStaticResource("AltTextColor");
                frame.Margin = new Thickness(0, 0, 10, 10);
                frame.Padding = new Thickness(15, 5);

                var label = new Label();
                label.SetBinding(Label.TextProperty, "Nom");
                label.LineBreakMode = LineBreakMode.NoWrap;
                label.TextColor = (Color)FindStaticResource("AltTextColor");
                label.Style = (Style)FindStaticResource("NormalFont");
                label.FontSize = 12;
                label.TextTransform = TextTransform.Uppercase;
                label.VerticalOptions = LayoutOptions.Center;
                label.HorizontalOptions = LayoutOptions.Center;

                frame.Content = label;
                return frame;
            });
        }

        /// <summary>
        /// Looks in the view's own Resources first, then in the application's. It returns the first
        /// match and throws KeyNotFoundException if neither dictionary holds the key.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// The method is passed to DataTemplate as a factory, so each theme item gets a fresh row.
        /// </summary>
        static View CreerModeleThematique()
        {
            StackLayout ligne = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 5, 0)
            };

            Label puce = new Label { Text = "•" };
            // SetDynamicResource keeps these properties tied to their keys. A later change to the
            // resource updates rows already shown, whereas the other templates copy their values
            // once.
            puce.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            puce.SetDynamicResource(VisualElement.StyleProperty, "BoldFont");
            puce.FontSize = 20;
            ligne.Children.Add(puce);

            Label nom = new Label();
            nom.SetBinding(Label.TextProperty, nameof(ThematiquesItem.Nom));
            // Html text type lets a theme name carry markup.
            nom.TextType = TextType.Html;
            nom.SetDynamicResource(Label.TextColorProperty, "AccentColor2");
            nom.SetDynamicResource(VisualElement.StyleProperty, "NormalFont");
            nom.FontSize = 18;
            ligne.Children.Add(nom);

            return ligne;
        }

        /// <summary>
        /// Reads only Application.Current.Resources through the indexer. View-level resources are
        /// ignored, and a missing key throws from the dictionary when an item is created.
        /// </summary>
        private static View CreateIngredientListItemView()
        {
            // Wrapping lets a long name and its quantity flow onto a second line instead of being
            // cut off.
            var flexLayout = new FlexLayout
            {
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.Start,
                AlignItems = FlexAlignItems.Start
            };

            var bulletLabel = new Label
            {
                Text = "•",
                TextColor = (Color)Application.Current.Resources["DarkTextColor"],
                Style = (Style)Application.Current.Resources["BoldFont"],
                FontSize = 20,
                FontAttributes = FontAttributes.Italic,
            };
            flexLayout.Children.Add(bulletLabel);

            var nameLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["AltTextColor"],
                Style = (Style)Application.Current.Resources["NormalFont"],
                FontSize = 18,
                FontAttributes = FontAttributes.Italic
            };
            // Binds by property name, so each item's own Nom fills the label.
            nameLabel.SetBinding(Label.TextProperty, nameof(IngredientListItem.Nom));
            flexLayout.Children.Add(nameLabel);

            var separatorLabel = new Label
            {
                Text = " / ",
                TextColor = (Color)Application.Current.Resources["AltTextColor"],
                Style = (Style)Application.Current.Resources["NormalFont"],
                FontSize = 18
            };
            flexLayout.Children.Add(separatorLabel);

            var quantityLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["AltTextColor"],
                Style = (Style)Application.Current.Resources["NormalFont"],
                FontSize = 18,
                FontAttributes = FontAttributes.Italic
            };
            quantityLabel.SetBinding(Label.TextProperty, nameof(IngredientListItem.Quantite));
            flexLayout.Children.Add(quantityLabel);

            return flexLayout;
        }

        private DataTemplate CreateEtapeTemplate()
        {
            return new DataTemplate(() =>
            {
                // Each step shows its title above its text, with 10 units between them.
                var layout = new StackLayout { Spacing = 10 };

                var titre = new Label();
                titre.SetBinding(Label.TextProperty, nameof(EtapeItem.Titre));
                titre.TextColor = (Color)FindResource("DimTextColor");
                titre.Style = (Style)FindResource("NormalFont");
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
        /// Checks the view's resources first and then falls back to the application dictionary's
        /// indexer without a TryGetValue. Unlike FindStaticResource, it does not check
        /// Application.Current for null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }

}
