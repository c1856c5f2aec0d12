/*
 * Builds a modal profile-editing page entirely in code: a half-transparent backdrop holding a
 * scrollable card with a photo picker, nickname, height and weight fields and a save button. The
 * constructor builds the view tree first, then assigns an InfosUserViewModel as binding context,
 * which the tappable frames and entries inherit, so their command and text bindings name members
 * of that view model. The back button, the backdrop tap and the hardware back key all close the
 * page through BackPage, which hides the main page loader before popping the modal.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;
using Xamarin.Essentials;
using ZENRAREN.Models;
using System.Linq.Expressions;
using ZENRAREN.FancyFrame.Extensions;
using FancyFrameView = ZENRAREN.FancyFrame.Control.FancyFrame;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfosUserPageLS : ContentPage
    {
        public InfosUserPageLS()
        {
            InitializeComponent();

            // Assigned after the tree exists; the bindings made in InitializeComponent resolve
            // against this object once it is set.
            BindingContext = new ViewModels.InfosUserViewModel();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        public async void BackPage()
        {
            App.mainPageLS.HideLoader();
            // Pops the top modal of the current main page without animation.
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true consumes the key, so the platform's default back navigation does not
            // run alongside BackPage.
            return true;
        }

        private void InitializeComponent()
        {
            SetValue(iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.FromRgba(0, 0, 0, 128);

            var backIcon = new Image
            {
                Source = (ImageSource)new ImageResourceExtension
                {
                    Source = "ZENRAREN.Images.Icones.chevron-gauche.png"
                }.ProvideValue(null)
            };

            var backButton = new Frame
            {
                CornerRadius = 20,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("BackgroundColor2"),
                WidthRequest = 40,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { backIcon }
                }
            };
            backButton.GestureRecognizers.Add(CreateTap("BackPage"));

            var titleLayout = new StackLayout
            {
                Padding = new Thickness(20, 5),
                Margin = new Thickness(0, 10, 0, 0),
                Children =
                {
                    new Label
                    {
                        Text = "Editer mon profil",
                        TextTransform = TextTransform.Uppercase,
                        FontSize = 22,
                        TextColor = GetResource<Color>("NormalTextColor"),
                        Style = GetResource<Style>("BoldFont"),
                        HorizontalOptions = LayoutOptions.Center
                    }
                }
            };

            var pickFileLabel = new Label
            {
                Text = "Sélectionner un fichier",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("DimTextColor"),
                Style = GetResource<Style>("BoldFont"),
                FontSize = 22
            };

            var pickFileFrame = new FancyFrameView
            {
                HeightRequest = 50
            };
            pickFileFrame.SetValue(Grid.ColumnProperty, 1);
            pickFileFrame.SetValue(FancyFrameView.CornerRadiusProperty, new CornerRadius(30));
            pickFileFrame.SetValue(FancyFrameView.BackgroundColorProperty, Color.Transparent);
            pickFileFrame.BorderColor = GetResource<Color>("AltTextColor");
            pickFileFrame.SetValue(FancyFrameView.BorderThicknessProperty, 2);
            pickFileFrame.SetValue(FancyFrameView.HasShadowProperty, false);
            pickFileFrame.GestureRecognizers.Add(CreateTap("SelectionnerImage"));
            pickFileFrame.SetValue(FancyFrameView.ContentProperty, pickFileLabel);

            var pickFileLayout = new StackLayout
            {
                Margin = new Thickness(0, 10),
                Padding = new Thickness(5),
                Children = { pickFileFrame }
            };

            var pseudoRow = CreateFieldRow("Pseudo (facultatif)", new CustomEntry(), "Pseudo", Keyboard.Plain);
            pseudoRow.Margin = new Thickness(0, 20, 0, 0);
            var tailleRow = CreateFieldRow("Taille (en cm)", new CustomEntry(), "Taille", Keyboard.Numeric);
            var poidsRow = CreateFieldRow("Poids (en kg)", new CustomFloatField(), "Poids", null);

            var submitLabel = new Label
            {
                Text = "Enregistrer",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("NormalTextColor"),
                Style = GetResource<Style>("BoldFont"),
                FontSize = 24
            };

            var submitButton = new FancyFrameView
            {
                BackgroundColor = GetResource<Color>("AccentColor"),
                HeightRequest = 60,
                Margin = new Thickness(0, 20, 0, 10)
            };
            submitButton.SetValue(FancyFrameView.CornerRadiusProperty, new CornerRadius(30));
            submitButton.SetValue(FancyFrameView.HasShadowProperty, false);
            submitButton.GestureRecognizers.Add(CreateTap("Submit"));
            submitButton.SetValue(FancyFrameView.ContentProperty, new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { submitLabel }
            });

            var fieldsLayout = new StackLayout
            {
                Spacing = 10,
                Children = { pseudoRow, tailleRow, poidsRow, submitButton }
            };

            var cardContent = new StackLayout
            {
                Margin = new Thickness(20),
                Children =
                {
                    backButton,
                    titleLayout,
                    CreateSectionTitle("Ma photo", 20),
                    CreateSeparator(),
                    pickFileLayout,
                    CreateSectionTitle("Mes infos personnelles", 10),
                    CreateSeparator(),
                    fieldsLayout
                }
            };

            var card = new FancyFrameView
            {
                Margin = new Thickness(40),
                BackgroundColor = GetResource<Color>("BackgroundColor3")
            };
            card.SetValue(FancyFrameView.CornerRadiusProperty, new CornerRadius(20));
            card.SetValue(FancyFrameView.ContentProperty, cardContent);

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = new StackLayout
                {
                    Spacing = 10,
                    Children = { card }
                }
            };

            var root = new Grid
            {
                BackgroundColor = Color.Transparent
            };
            root.GestureRecognizers.Add(CreateTap("BackPage"));
            root.Children.Add(new StackLayout
            {
                WidthRequest = 500,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { scrollView }
            });

            Content = root;
        }

        private static T GetResource<T>(string key)
        {
            // The key must exist in the application resources and hold a value of type T, or the
            // lookup or cast fails.
            return (T)Application.Current.Resources[key];
        }

        private static TapGestureRecognizer CreateTap(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The path is resolved against the inherited binding context, so it must name a
            // command property there.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        private static Label CreateSectionTitle(string text, double topMargin)
        {
            return new Label
            {
                Text = text,
                TextTransform = TextTransform.Uppercase,
                Margin = new Thickness(0, topMargin, 0, 0),
                TextColor = GetResource<Color>("DimTextColor"),
                Style = GetResource<Style>("BoldFont"),
                FontSize = 20
            };
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HeightRequest = 1,
                Color = GetResource<Color>("AccentColor")
            };
        }

        private static StackLayout CreateFieldRow(string caption, Entry entry, string bindingPath, Keyboard keyboard)
        {
            var label = new Label
            {
                Text = caption,
                VerticalOptions = LayoutOptions.Center,
                TextColor = GetResource<Color>("DimTextColor"),
                Style = GetResource<Style>("NormalFont"),
                FontSize = 20
            };

            entry.SetBinding(Entry.TextProperty, bindingPath);
            // Nommée comme son champ, comme le ferait un x:Name.
            entry.StyleId = bindingPath;
            entry.ClearButtonVisibility = ClearButtonVisibility.WhileEditing;
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.VerticalOptions = LayoutOptions.Center;
            entry.TextColor = Color.Black;
            // Null keeps the entry's own keyboard, as with the weight field's custom float entry.
            if (keyboard != null)
            {
                entry.Keyboard = keyboard;
            }
            entry.BackgroundColor = GetResource<Color>("AltTextColor");
            entry.Style = GetResource<Style>("NormalFont");
            entry.FontSize = 22;
            entry.SetValue(iOSSpecific.Entry.CursorColorProperty, GetResource<Color>("AccentColor"));

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { label, entry }
            };
        }
    }
}
