using System.Collections.ObjectModel;
using  ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.Services;
using static ZENRAREN.Services.Constants;
using Application = Xamarin.Forms.Application;
using static ZENRAREN.Services.Extension_Methods;


using Xamarin.Essentials;

namespace ZENRAREN.Views
{   [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProgrammesViewLS : ContentView
	{   public ObservableCollection<Programme> ListeProgrammes;
		public ProgrammesViewLS()
		{
			InitializeComponent();
		}

		// Card shown for each programme: picture on the left, name and duration on the right.
		private DataTemplate CreateProgrammeTemplate()
		{
			// The factory runs once per item, so each card gets its own controls and its resources
			// are looked up from this view's parents at that moment.
			return new DataTemplate(() =>
			{
				var frame = new Frame
				{
					CornerRadius = 10,
					BackgroundColor = (Color)FindResource("BackgroundColor3"),
					Padding = new Thickness(0),
					HeightRequest = 160,
					WidthRequest = 520,
					IsClippedToBounds = true,
					Margin = new Thickness(10, 0, 10, 20)
				};

				var tap = new TapGestureRecognizer();
				// Both bindings resolve against each card's item, so every programme must expose
				// its own OpenProgramStart command, which receives that programme's Id.
				tap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenProgramStart");
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
				frame.GestureRecognizers.Add(tap);

				var row = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 0,
					IsClippedToBounds = true
				};

				var image = new Image
				{
					WidthRequest = 160,
					Aspect = Aspect.AspectFill,
					BackgroundColor = Color.Black
				};
				image.SetBinding(Image.SourceProperty, "ImagePath");
				row.Children.Add(image);

				var details = new StackLayout
				{
					Padding = new Thickness(20),
					WidthRequest = 270
				};

				var name = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = (Color)FindResource("NormalTextColor"),
					Style = (Style)FindResource("BoldFont"),
					FontSize = 20,
					TextTransform = TextTransform.Uppercase
				};
				name.SetBinding(Label.TextProperty, "Nom");
				details.Children.Add(name);

				var durationRow = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.EndAndExpand,
					Spacing = 15
				};

				var accent = new BoxView
				{
					BackgroundColor = (Color)FindResource("AccentColor"),
					WidthRequest = 2,
					HeightRequest = 40
				};
				durationRow.Children.Add(accent);

				var duration = new Label
				{
					Margin = new Thickness(2, 0, 0, 0),
					TextColor = (Color)FindResource("AltTextColor"),
					VerticalOptions = LayoutOptions.Center,
					FontSize = 18
				};
				duration.SetBinding(Label.TextProperty, "Duree");
				durationRow.Children.Add(duration);

				details.Children.Add(durationRow);
				row.Children.Add(details);
				frame.Content = row;
				return frame;
			});
		}

		private object FindResource(string key)
		{
			// Searches from this view up through its parents, so the nearest definition of a key
			// wins, then falls back to application resources. Returns null when no level defines
			// the key; casting that null to Color throws.
			for (Element element = this; element != null; element = element.Parent)
			{
				if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
					return value;
			}
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				return appValue;
			return null;
		}
	}
}
