/*
 * Builds in code a Xamarin.Forms view that lists programmes: a title and motivational line, a
 * banner illustration, a tappable card for the current programme, and a wrapping grid of cards for
 * every programme. A ProgrammesViewModel is created with the view, given a reference back to it,
 * and set as binding context, so each binding path here names one of its properties. The current
 * programme's picture stays hidden until its frame first receives a size. Arabic cultures switch
 * the whole view to right-to-left.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using ZENRAREN;
using ZENRAREN.FancyFrame.Extensions;
using ZENRAREN.Views;
using FancyFrameControl = ZENRAREN.FancyFrame.Control.FancyFrame;
using Application = Xamarin.Forms.Application;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProgrammesViewLS : ContentView
	{   public ObservableCollection<Programme> ListeProgrammes;
        private Label Accroche;
        private Frame ProgrammeFrame;
        private Image ProgrammeIllustration;
        private FlexLayout ProgrammesGridList;

		public ProgrammesViewModel vm { set; get; } = new ProgrammesViewModel();
		public ProgrammesViewLS()
		{

			// Runs first because it creates the controls stored in the fields that the next lines
			// touch.
			InitializeComponent();
			vm.programmesViewLS = this;
			BindingContext = this.vm;

			// The binding context is already set, so the bound phrase is present. Splitting on an
			// empty separator array cuts at any whitespace and drops empty parts, so "  Keep \n
			// going " becomes "Keep going".
			Accroche.Text = string.Join(" ", Accroche.Text.Split(new char[0], StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => x.Trim()));

			// Fires on every size change, but only the first matters: the image is revealed once
			// the frame has been laid out.
			ProgrammeFrame.SizeChanged += (sender, e) =>
			{
				ProgrammeIllustration.IsVisible = true;

			};

            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ar")
                FlowDirection = FlowDirection.RightToLeft;
		}

        private static object Resource(string key)
        {
            // The dictionary indexer throws when the key is absent, unlike FindResource below,
            // which returns null.
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            var root = new StackLayout
            {
                Margin = new Thickness(20),
                Spacing = 10
            };

            var title = new Label
            {
                Text = "Programmes",
                TextColor = (Color)Resource("NormalTextColor"),
                Style = (Style)Resource("BoldFont"),
                FontSize = 26,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(70, 3, 0, 0)
            };
            root.Children.Add(title);

            Accroche = new Label
            {
                Margin = new Thickness(70, -5, 10, 20),
                TextColor = (Color)Resource("AltTextColor"),
                Style = (Style)Resource("NormalFont"),
                FontSize = 22,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Accroche.SetBinding(Label.TextProperty, "PhraseMotivation");
            root.Children.Add(Accroche);

            var illustration = new FancyFrameControl
            {
                Margin = new Thickness(0, -5, 0, 0),
                HeightRequest = 350,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            illustration.SetBinding(FancyFrameControl.SourceProperty, "ImageIllustration");
            illustration.SetValue(FancyFrameControl.CornerRadiusProperty, new CornerRadius(100, 0, 0, 100));
            illustration.SetBinding(VisualElement.IsVisibleProperty, "IllustrationIsVisible");
            illustration.SetValue(FancyFrameControl.BackgroundColorProperty, Color.Black);
            illustration.SetValue(FancyFrameControl.VerticalAlignmentProperty, BitmapAlignment.Center);
            root.Children.Add(illustration);

            var currentGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                },
                ColumnSpacing = 0
            };
            currentGrid.SetBinding(VisualElement.IsVisibleProperty, "ProgrammeIsVisible");

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCurrentProgram");
            currentGrid.GestureRecognizers.Add(tap);

            var imageColumn = new StackLayout { Opacity = 0.8 };
            Grid.SetColumn(imageColumn, 1);

            ProgrammeFrame = new Frame
            {
                CornerRadius = 20,
                Padding = new Thickness(0),
                HeightRequest = 400,
                BackgroundColor = Color.Black,
                IsClippedToBounds = true
            };

            ProgrammeIllustration = new Image
            {
                Aspect = Aspect.AspectFill,
                IsVisible = false
            };
            ProgrammeIllustration.SetBinding(Image.SourceProperty, "ImageProgramme");

            ProgrammeFrame.Content = ProgrammeIllustration;
            imageColumn.Children.Add(ProgrammeFrame);
            currentGrid.Children.Add(imageColumn);

            var infoColumn = new StackLayout
            {
                Margin = new Thickness(0, 0, -20, 0),
                Spacing = 0
            };
            Grid.SetColumn(infoColumn, 0);

            var infoFrame = new FancyFrameControl { HeightRequest = 400 };
            infoFrame.SetValue(FancyFrameControl.CornerRadiusProperty, new CornerRadius(20, 0, 20, 0));
            infoFrame.SetValue(FancyFrameControl.BackgroundColorProperty, (Color)Resource("BackgroundColor4"));

            var infoContent = new StackLayout { Padding = new Thickness(40) };

            var inProgressRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 15
            };
            Grid.SetColumn(inProgressRow, 1);

            var inProgressLabel = new Label
            {
                Text = "En cours",
                TextColor = (Color)Resource("AltTextColor"),
                Style = (Style)Resource("NormalFont"),
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center
            };
            inProgressRow.Children.Add(inProgressLabel);

            var badgeFrame = new Frame
            {
                CornerRadius = 16,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = (Color)Resource("AccentColor"),
                WidthRequest = 32,
                HeightRequest = 32,
                VerticalOptions = LayoutOptions.Center
            };

            var badgeContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var badgeImage = new Image
            {
                Source = (ImageSource)new ImageResourceExtension { Source = "ZENRAREN.Images.Icones.marque.png" }.ProvideValue(null)
            };
            badgeContent.Children.Add(badgeImage);
            badgeFrame.Content = badgeContent;
            inProgressRow.Children.Add(badgeFrame);
            infoContent.Children.Add(inProgressRow);

            var detailsArea = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            var details = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

            var programmeTitle = new Label
            {
                TextColor = (Color)Resource("AccentColor"),
                Style = (Style)Resource("BoldFont"),
                FontSize = 36,
                TextTransform = TextTransform.Uppercase
            };
            programmeTitle.SetBinding(Label.TextProperty, "TitreProgramme");
            details.Children.Add(programmeTitle);

            var progressRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 20, 0, 0),
                Spacing = 15
            };
            Grid.SetRow(progressRow, 1);

            progressRow.Children.Add(new BoxView
            {
                BackgroundColor = (Color)Resource("AccentColor"),
                WidthRequest = 2,
                HeightRequest = 42
            });

            var progressValue = new Span
            {
                TextColor = (Color)Resource("DimTextColor"),
                Style = (Style)Resource("BoldFontSpan")
            };
            progressValue.SetBinding(Span.TextProperty, "TextePourcentage");

            var progressText = new FormattedString();
            progressText.Spans.Add(new Span { Text = "Complété à " });
            progressText.Spans.Add(progressValue);

            var progressLabel = new Label
            {
                Margin = new Thickness(2, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Resource("DimTextColor"),
                Style = (Style)Resource("NormalFont"),
                FontSize = 20,
                FormattedText = progressText
            };
            progressRow.Children.Add(progressLabel);
            details.Children.Add(progressRow);

            var endRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 15
            };
            Grid.SetRow(endRow, 1);
            Grid.SetColumn(endRow, 1);

            endRow.Children.Add(new BoxView
            {
                BackgroundColor = (Color)Resource("AccentColor"),
                WidthRequest = 2,
                HeightRequest = 40
            });

            var endValue = new Span
            {
                TextColor = (Color)Resource("DimTextColor"),
                Style = (Style)Resource("BoldFontSpan")
            };
            endValue.SetBinding(Span.TextProperty, "TexteFin");

            var endText = new FormattedString();
            endText.Spans.Add(new Span { Text = "Fin dans " });
            endText.Spans.Add(endValue);

            var endLabel = new Label
            {
                Margin = new Thickness(2, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Resource("DimTextColor"),
                Style = (Style)Resource("NormalFont"),
                FontSize = 20,
                FormattedText = endText
            };
            endRow.Children.Add(endLabel);
            details.Children.Add(endRow);

            detailsArea.Children.Add(details);
            infoContent.Children.Add(detailsArea);
            infoFrame.SetValue(FancyFrameControl.ContentProperty, infoContent);
            infoColumn.Children.Add(infoFrame);
            currentGrid.Children.Add(infoColumn);
            root.Children.Add(currentGrid);

            var allProgrammesLabel = new Label
            {
                Margin = new Thickness(20, 30, 20, 5),
                Text = "Tous nos programmes",
                TextColor = (Color)Resource("NormalTextColor"),
                Style = (Style)Resource("BoldFont"),
                FontSize = 22
            };
            root.Children.Add(allProgrammesLabel);

            ProgrammesGridList = new FlexLayout
            {
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.Start,
                AlignItems = FlexAlignItems.Start,
                AlignContent = FlexAlignContent.Start
            };
            ProgrammesGridList.SetBinding(BindableLayout.ItemsSourceProperty, "ProgrammeItems");
            BindableLayout.SetItemTemplate(ProgrammesGridList, CreateProgrammeTemplate());
            root.Children.Add(ProgrammesGridList);

            Content = root;
        }

		// Card shown for each programme: picture on the left, name and duration on the right.
		private DataTemplate CreateProgrammeTemplate()
		{
			// The factory runs once per item in ProgrammeItems, so each binding path in the card
			// resolves against that item. A tap passes the item's Id to the item's
			// OpenProgramStart command.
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
			// The nearest ancestor that holds the key wins, then application resources; the result
			// is null if none has it.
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
