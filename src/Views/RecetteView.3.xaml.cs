using System.Runtime.CompilerServices;
using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
	[XamlFilePath("Views\\RecetteView.xaml")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecetteView : ContentView
	{
		private DataTemplate CreateThematiqueTemplate()
		{
			// The factory runs once per row, so each row gets its own labels.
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
				// This locally set size overrides any font size from the NormalFont style.
				name.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
				layout.Children.Add(name);

				return layout;
			});
		}

		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			// Falls back to application resources; the indexer throws if the key is in neither
			// dictionary.
			return Application.Current.Resources[key];
		}
	}
}
