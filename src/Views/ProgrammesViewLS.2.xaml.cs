using System;
using ZENRAREN.FancyFrame.Extensions;
using ZENRAREN.ViewModels;
using ZENRAREN.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FancyFrameControl = ZENRAREN.FancyFrame.Control.FancyFrame;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammesViewLS : ContentView
    {
        private Label Accroche;
        private Frame ProgrammeFrame;
        private Image ProgrammeIllustration;
        private FlexLayout ProgrammesGridList;

        public ProgrammesViewLS()
        {
            

            InitializeComponent();

            // Arabic mirrors the whole view's layout right-to-left.
            if (DataManager.Culture.TwoLetterISOLanguageName == "ar")
                FlowDirection = FlowDirection.RightToLeft;
        }

        private static object Resource(string key)
        {
            // Throws if the key is absent from the application resources; callers' casts fail if
            // the stored value has another type.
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
                Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = "ZENRAREN.Images.Icones.marque.png" }).ProvideValue(null)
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
            BindableLayout.SetItemTemplate(ProgrammesGridList, new DataTemplate(LoadDataTemplate));
            root.Children.Add(ProgrammesGridList);

            Content = root;
        }

    }
}
