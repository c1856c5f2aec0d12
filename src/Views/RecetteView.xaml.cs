/*
 * Builds the recipe view, whose binding context is a view model created from the recipe id, and
 * supplies item templates in code for three bound lists: ingredients, tags and thematics. Each
 * template is a factory that runs once per item. Colours, styles and fonts are therefore looked up
 * each time an item view is built, first in the view's resources and then in the application's.
 * The ingredient template is registered as a resource for the XAML. The tag and thematic templates
 * are attached to named layouts after InitializeComponent creates them.
 */
using System.Net.Http;
using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.WebRequestMethods;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZENRAREN.Models;
using System.Runtime.CompilerServices;
using ZENRAREN.FancyFrame.Control;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteView : ContentView
    {
        public RecetteView(int id)
        {
            // Le modèle des ingrédients (IngredientItemTemplate du XAML) doit exister avant InitializeComponent.
            Resources.Add("IngredientItemTemplate", new DataTemplate(new IngredientTemplate { parents = new object[] { this } }.CreateIngredientListItemView));

            InitializeComponent();

            BindingContext = new RecetteViewModel(id);

            // Les listes de tags et de thématiques prennent les modèles construits plus bas.
            BindableLayout.SetItemTemplate(ListeTags, new DataTemplate(CreateTagTemplate));
            // ListeTags and ListeThemes exist only once InitializeComponent has run, which is why
            // these calls come after it.
            BindableLayout.SetItemTemplate(ListeThemes, CreateThematiqueTemplate());
        }

        /// <summary>
        /// Runs for each tag and returns an outlined frame holding an upper-cased label bound to
        /// the tag's Nom.
        /// </summary>
        internal object CreateTagTemplate()
        {
            var frame = new Frame
            {
                CornerRadius = 5,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                BorderColor = (Color)FindStaticResource("AltTextColor"),
                Padding = new Thickness(10.0, 5.0)
            };

            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(nameof(Tag.Nom)));
            label.TextColor = (Color)FindStaticResource("DimTextColor");
            label.Style = (Style)FindStaticResource("NormalFont");
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            label.TextTransform = TextTransform.Uppercase;

            frame.Content = label;
            return frame;
        }

        /// <summary>
        /// Searches the view's resources, then the application's. A key found in neither throws
        /// KeyNotFoundException, so a missing colour or style fails when the first tag is built
        /// rather than at construction.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

		/// <summary>
		/// Each thematic becomes a horizontal row with an accent bullet and its Nom rendered as
		/// HTML, so markup in the name is interpreted rather than shown.
		/// </summary>
		private DataTemplate CreateThematiqueTemplate()
		{
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};

				var bullet = new Label
				{
					Text = " •",
					TextColor = (Color)FindResource("AccentColor"),
					Style = (Style)FindResource("BoldFont")
				};
				layout.Children.Add(bullet);

				var name = new Label();
				name.SetBinding(Label.TextProperty, nameof(ThematiquesItem.Nom));
				name.TextType = TextType.Html;
				name.TextColor = (Color)FindResource("AccentColor2");
				name.Style = (Style)FindResource("NormalFont");
				name.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
				layout.Children.Add(name);

				return layout;
			});
		}

		/// <summary>
		/// Looks in the view's resources first, otherwise reads the key from the application's
		/// resources through the indexer.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}

        /// <summary>
        /// Created before InitializeComponent, so it keeps the view in parents and reads resources
        /// only when a row is built, after the XAML resources exist.
        /// </summary>
        private sealed class IngredientTemplate
        {
            // Les parents dont les ressources sont cherchées avant celles de l'application.
            internal object[] parents;

            /// <summary>
            /// Lays out a bullet, then Nom, Separateur and Quantite in that order, wrapping onto a
            /// new line when the row is too wide.
            /// </summary>
            internal object CreateIngredientListItemView()
            {
                FlexLayout flexLayout = new FlexLayout
                {
                    Wrap = FlexWrap.Wrap,
                    JustifyContent = FlexJustify.Start,
                    AlignItems = FlexAlignItems.Start
                };

                Label bulletLabel = new Label();
                bulletLabel.Text = "•";
                bulletLabel.TextColor = (Color)FindResource("DarkTextColor");
                bulletLabel.Style = (Style)FindResource("BoldFont");
                flexLayout.Children.Add(bulletLabel);

                flexLayout.Children.Add(CreateDetailLabel(nameof(IngredientListItem.Nom)));
                flexLayout.Children.Add(CreateDetailLabel(nameof(IngredientListItem.Separateur)));
                flexLayout.Children.Add(CreateDetailLabel(nameof(IngredientListItem.Quantite)));

                return flexLayout;
            }

            private Label CreateDetailLabel(string path)
            {
                Label label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(path));
                label.TextType = TextType.Html;
                label.TextColor = (Color)FindResource("AltTextColor");
                label.Style = (Style)FindResource("NormalFont");
                label.FontSize = Device.GetNamedSize(NamedSize.Small, label);
                return label;
            }

            /// <summary>
            /// Parents are searched in array order, skipping entries that are not VisualElements.
            /// The application's resources come last, and a missing key throws.
            /// </summary>
            private object FindResource(string key)
            {
                if (parents != null)
                {
                    foreach (object parent in parents)
                    {
                        if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
