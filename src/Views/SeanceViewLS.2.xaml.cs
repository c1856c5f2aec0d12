using Xamarin.Forms;

namespace ZENRAREN.Views
{
    public partial class SeanceViewLS : ContentView
    {
        private DataTemplate CreateTagDataTemplate()
        {
            // Runs once per tag, so each tag gets its own Label and Frame. Resource values are
            // copied in when an item is created, so later resource changes do not reach existing
            // items.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    TextColor = (Color)FindResource("AltTextColor"),
                    Style = (Style)FindResource("NormalFont"),
                    FontSize = 12,
                    TextTransform = TextTransform.Uppercase,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, "Nom");

                return new Frame
                {
                    CornerRadius = 5,
                    HasShadow = false,
                    BackgroundColor = Color.Transparent,
                    BorderColor = (Color)FindResource("AltTextColor"),
                    Margin = new Thickness(0, 0, 10, 10),
                    Padding = new Thickness(15, 5),
                    Content = label
                };
            });
        }

        private object FindResource(string key)
        {
            // The view's own resources win; otherwise the app-wide indexer throws if the key is
            // missing there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
