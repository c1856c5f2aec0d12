using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using ZENRAREN.Widget;
using Xamarin.CommunityToolkit.Extensions;
using ZENRAREN.FancyFrame.Extensions;
using Xamarin.Essentials;
using System.Timers;
using ZENRAREN.Services.TMDB;
using ZENRAREN.Services.APICommun;
using ZENRAREN.Extensions;
using System.ComponentModel.Design;
using System.IO.IsolatedStorage;
using Device = Xamarin.Forms.Device;
using System.Runtime;
using ZENRAREN.FancyFrame.Control;
using Plugin.FilePicker;
using ZENRAREN.ViewModels.Cast;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SeanceViewDesktop : ContentView
	{
		public SeanceViewDesktop()
		{
			InitializeComponent();
            listCategorie.ItemTapped += ListCategorie_ItemTapped;
		}
        private void ListCategorie_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything but a Tag, or without a SeanceViewModel context, do nothing.
            if (e.Item is Tag tag && BindingContext is SeanceViewModel vm)
            {
                vm.AjouterCategorie.Execute(tag.Id);
                // Clearing the selection keeps the tapped row from staying highlighted.
                listCategorie.SelectedItem = null;
                listCategorie.IsVisible = false;
            }
        }

        /// <summary>
        /// Both "AltTextColor" lookups are cast to Color, which throws on null, so that key must
        /// exist whenever a tile is built.
        /// </summary>
        private DataTemplate CreateTagTemplate()
        {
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
                label.SetBinding(Label.TextProperty, nameof(Tag.Nom));

                // The right and bottom margin of 10 spaces neighbouring tiles.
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

        /// <summary>
        /// Local resources win over the application's, and the method returns null when neither
        /// holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
	}
}
