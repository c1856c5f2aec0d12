using System.Collections.Generic;
using ZENRAREN.Models;
using Xamarin.Forms;

namespace ZENRAREN.Views
{
    public partial class RecetteView : ContentView
    {
        internal object LoadDataTemplate()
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
            // The binding resolves against the template's BindingContext, which is expected to be
            // a Tag.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Tag.Nom)));
            label.TextColor = (Color)FindStaticResource("DimTextColor");
            label.Style = (Style)FindStaticResource("NormalFont");
            label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            label.TextTransform = TextTransform.Uppercase;

            frame.Content = label;
            return frame;
        }

        /// <summary>
        /// Looks in this view's resources before the application's, so a local key hides an
        /// app-wide one. A key found in neither throws instead of returning null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
