using System.Collections.Generic;
using ZENRAREN.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.Extensions;
using ZENRAREN.Models;

namespace ZENRAREN.Views
{
    public partial class RecetteView : ContentView
    {
        private sealed partial class ch
        {
            internal object LoadDataTemplate()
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

                // The order of the children sets the reading order: bullet, name, separator,
                // quantity.
                flexLayout.Children.Add(CreateDetailLabel(nameof(IngredientListItem.Nom)));
                flexLayout.Children.Add(CreateDetailLabel(nameof(IngredientListItem.Separateur)));
                flexLayout.Children.Add(CreateDetailLabel(nameof(IngredientListItem.Quantite)));

                return flexLayout;
            }

            private Label CreateDetailLabel(string path)
            {
                Label label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(path));
                // The bound text is rendered as HTML markup rather than shown literally.
                label.TextType = TextType.Html;
                label.TextColor = (Color)FindResource("AltTextColor");
                label.Style = (Style)FindResource("NormalFont");
                // This explicit size overrides any font size that NormalFont sets.
                label.FontSize = Device.GetNamedSize(NamedSize.Small, label);
                return label;
            }

            /// <summary>
            /// Resolves a resource the way a StaticResource lookup would. Each parent's own
            /// dictionary is checked in the order given, and the first match wins. Application
            /// resources are checked only after that, and a key found nowhere throws instead of
            /// returning null.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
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
