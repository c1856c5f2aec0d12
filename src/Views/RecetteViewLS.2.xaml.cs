using System.Collections.Generic;
using ZENRAREN.Views;
using Xamarin.Forms;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views {
    public partial class RecetteViewLS : global::Xamarin.Forms.ContentView {
        private DataTemplate CreateTagTemplate() {
            // The factory runs once per tag, so each chip gets its own Frame and Label.
            return new DataTemplate(() => {
                var frame = new Frame();
                frame.CornerRadius = 5;
                frame.HasShadow = false;
                frame.BackgroundColor = Color.Transparent;
                frame.BorderColor = (Color)FindStaticResource("AltTextColor");
                frame.Margin = new Thickness(0, 0, 10, 10);
                frame.Padding = new Thickness(15, 5);

                var label = new Label();
                label.SetBinding(Label.TextProperty, "Nom");
                label.LineBreakMode = LineBreakMode.NoWrap;
                label.TextColor = (Color)FindStaticResource("AltTextColor");
                label.Style = (Style)FindStaticResource("NormalFont");
                // Local values win over style setters, so this size replaces any size set by
                // NormalFont.
                label.FontSize = 12;
                label.TextTransform = TextTransform.Uppercase;
                label.VerticalOptions = LayoutOptions.Center;
                label.HorizontalOptions = LayoutOptions.Center;

                frame.Content = label;
                return frame;
            });
        }

        /// <summary>
        /// Looks in this view's own resources first, then the application's, so a key defined on
        /// the view overrides the app-wide one. A key found in neither throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
