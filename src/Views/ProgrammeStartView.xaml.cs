/*
 * Builds a programme start screen entirely in code: a header with a back chevron, a bound image, a
 * card with title, status lines and action buttons, an objectives label and a warnings block.
 * Every binding path and tap command resolves against the BindingContext. The id constructor sets
 * that context to a ProgrammeStartViewModel and hands this view back to it, so the view model can
 * call ScrollToInfos. Colours, styles and fonts come from Application.Current.Resources, so those
 * keys must exist before construction.
 */
using System;
using System.Runtime.CompilerServices;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.FancyFrame.Extensions;
using FancyFrameView = ZENRAREN.FancyFrame.Control.FancyFrame;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeStartView : ContentView
    {
        /// <summary>
        /// Kept so ScrollToInfos has a scroll target; it is assigned while InitializeComponent
        /// builds the layout.
        /// </summary>
        private Label Objectifs;

        public ProgrammeStartView(int id)
        {
            InitializeComponent();
            ProgrammeStartViewModel programmeStartViewModel = new ProgrammeStartViewModel(id);
            BindingContext = programmeStartViewModel;
            // Back-reference for the view model, set only after the layout exists, since
            // ScrollToInfos reads Objectifs.
            programmeStartViewModel.programmeStartView = this;
        }


        public async void ScrollToInfos()
        {
            // Objectifs.Y is its position within this view's own StackLayout, not within
            // mainScrollView.
            await App.mainPage.mainScrollView.ScrollToAsync(0, Objectifs.Y, true);
        }

        /// <summary>
        /// Leaves BindingContext unset, so the bindings resolve only once a context is inherited or
        /// assigned.
        /// </summary>
        public ProgrammeStartView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var retour = new Frame
            {
                CornerRadius = 14,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = FromResources<Color>("BackgroundColor3"),
                WidthRequest = 28,
                HeightRequest = 28,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Content = new Image
                {
                    Source = ImageFromResources("ZENRAREN.Images.Icones.chevron-gauche.png"),
                    Margin = new Thickness(6)
                }
            };
            AddTapCommand(retour, "BackPage");

            var titrePage = CreateLabel("NormalTextColor", "BoldFont", NamedSize.Large);
            titrePage.Text = "Programmes";
            titrePage.HorizontalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(titrePage, 1);

            var entete = new Grid
            {
                Margin = new Thickness(0, -25, 0, 10),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            entete.Children.Add(retour);
            entete.Children.Add(titrePage);

            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, "Image");
            var cadreImage = new Frame
            {
                CornerRadius = 20,
                Padding = new Thickness(0),
                HeightRequest = 250,
                BackgroundColor = Color.Black,
                IsClippedToBounds = true,
                Content = image
            };

            var titre = CreateLabel("NormalTextColor", "BoldFont", NamedSize.Medium);
            titre.SetBinding(Label.TextProperty, "Titre");
            titre.TextTransform = TextTransform.Uppercase;

            var texteEnCours = CreateLabel("DarkTextColor", "NormalFont", NamedSize.Small);
            texteEnCours.Text = "En cours";
            texteEnCours.VerticalOptions = LayoutOptions.Center;
            var enCours = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    texteEnCours,
                    new Frame
                    {
                        CornerRadius = 12,
                        HasShadow = false,
                        Padding = new Thickness(0),
                        BackgroundColor = FromResources<Color>("AccentColor"),
                        WidthRequest = 24,
                        HeightRequest = 24,
                        VerticalOptions = LayoutOptions.Center,
                        Content = new Image
                        {
                            Source = ImageFromResources("ZENRAREN.Images.Icones.marque.png"),
                            Margin = new Thickness(4)
                        }
                    }
                }
            };
            Grid.SetColumn(enCours, 1);
            enCours.SetBinding(VisualElement.IsVisibleProperty, "EnCours");

            var duree = CreateInfo("TexteDuree", TextType.Text, "NonDemarre");
            duree.HorizontalOptions = LayoutOptions.End;
            duree.VerticalOptions = LayoutOptions.Start;
            Grid.SetColumn(duree, 1);

            var pourcentage = CreateInfo("TextePourcentage", TextType.Html, "EnCours");
            pourcentage.Margin = new Thickness(0, 15, 0, 0);
            Grid.SetRow(pourcentage, 1);

            var fin = CreateInfo("TexteFin", TextType.Html, "EnCours");
            fin.HorizontalOptions = LayoutOptions.End;
            fin.Margin = new Thickness(0, 15, 0, 0);
            Grid.SetRow(fin, 1);
            Grid.SetColumn(fin, 1);

            var details = new Grid
            {
                Padding = new Thickness(20),
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            details.Children.Add(titre);
            details.Children.Add(enCours);
            details.Children.Add(duree);
            details.Children.Add(pourcentage);
            details.Children.Add(fin);

            var continuer = CreateButton("Continuer", "Continuer");
            continuer.BackgroundColor = FromResources<Color>("AccentColor");

            var listeCourses = CreateButton("Liste de courses", "ListeCourses");
            Grid.SetColumn(listeCourses, 1);
            listeCourses.BackgroundColor = Color.Transparent;
            listeCourses.BorderColor = FromResources<Color>("AccentColor");
            listeCourses.SetValue(FancyFrameView.BorderThicknessProperty, 2);

            var boutons = new Grid
            {
                Padding = new Thickness(20, 0),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            boutons.SetBinding(VisualElement.IsVisibleProperty, "EnCours");
            boutons.Children.Add(continuer);
            boutons.Children.Add(listeCourses);

            var commencer = CreateButton("Commencer", "Commencer");
            commencer.Margin = new Thickness(60, 0);
            commencer.BackgroundColor = FromResources<Color>("AccentColor");
            commencer.SetBinding(VisualElement.IsVisibleProperty, "NonDemarre");

            var plusInfos = CreateLabel("DarkTextColor", "NormalFont", NamedSize.Micro);
            plusInfos.Margin = new Thickness(20);
            plusInfos.Text = "Plus d'infos";
            plusInfos.TextTransform = TextTransform.Uppercase;
            plusInfos.HorizontalOptions = LayoutOptions.Center;
            AddTapCommand(plusInfos, "ScrollObjectifs");

            var carte = new FancyFrameView
            {
                Margin = new Thickness(0, -20, 0, 0),
                BackgroundColor = FromResources<Color>("BackgroundColor3")
            };
            carte.SetValue(FancyFrameView.CornerRadiusProperty, new CornerRadius(0, 0, 10, 10));
            carte.SetValue(FancyFrameView.ContentProperty, new StackLayout
            {
                Spacing = 0,
                Children = { details, boutons, commencer, plusInfos }
            });

            var plus = new Frame
            {
                Margin = new Thickness(0, -26, 0, 0),
                CornerRadius = 16,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = FromResources<Color>("BackgroundColor3"),
                WidthRequest = 32,
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = new Image { Source = ImageFromResources("ZENRAREN.Images.Icones.plus.png") }
            };
            AddTapCommand(plus, "ScrollObjectifs");

            var objectifs = CreateLabel("DimTextColor", "NormalFont", NamedSize.Body);
            objectifs.Margin = new Thickness(20, 0);
            objectifs.SetBinding(Label.TextProperty, "TexteObjectifs");
            Objectifs = objectifs;
            Objectifs.LineBreakMode = LineBreakMode.WordWrap;
            var swipeHaut = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
            swipeHaut.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(ProgrammeStartViewModel.ScrollObjectifs));
            var swipeBas = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
            swipeBas.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(ProgrammeStartViewModel.ScrollObjectifs));
            Objectifs.GestureRecognizers.Add(swipeHaut);
            Objectifs.GestureRecognizers.Add(swipeBas);

            Content = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 20),
                Spacing = 10,
                Children =
                {
                    new MiniProfil(),
                    entete,
                    cadreImage,
                    carte,
                    plus,
                    objectifs,
                    new Avertissements()
                }
            };
        }

        /// <summary>
        /// The visibility path names a bool, so "EnCours" shows the percentage and end lines only
        /// while a programme is under way, and "NonDemarre" shows the duration only before it
        /// starts.
        /// </summary>
        private static StackLayout CreateInfo(string textPath, TextType textType, string visibilityPath)
        {
            var texte = CreateLabel("AltTextColor", "NormalFont", NamedSize.Small);
            texte.SetBinding(Label.TextProperty, textPath);
            texte.TextType = textType;
            texte.Margin = new Thickness(2, 0, 0, 0);
            texte.VerticalOptions = LayoutOptions.Center;

            var info = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new BoxView
                    {
                        BackgroundColor = FromResources<Color>("AccentColor"),
                        WidthRequest = 2,
                        HeightRequest = 32
                    },
                    texte
                }
            };
            info.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return info;
        }

        private static FancyFrameView CreateButton(string text, string commandPath)
        {
            var texte = CreateLabel("NormalTextColor", "BoldFont", NamedSize.Small);
            texte.Text = text;
            texte.HorizontalTextAlignment = TextAlignment.Center;
            texte.VerticalTextAlignment = TextAlignment.Center;

            // A corner radius of 18 on a height of 36 gives a pill shape.
            var bouton = new FancyFrameView { HeightRequest = 36 };
            bouton.SetValue(FancyFrameView.CornerRadiusProperty, new CornerRadius(18));
            AddTapCommand(bouton, commandPath);
            bouton.SetValue(FancyFrameView.ContentProperty, texte);
            return bouton;
        }

        private static Label CreateLabel(string colorKey, string styleKey, NamedSize size)
        {
            return new Label
            {
                TextColor = FromResources<Color>(colorKey),
                Style = FromResources<Style>(styleKey),
                FontSize = Device.GetNamedSize(size, typeof(Label))
            };
        }

        private static void AddTapCommand(View view, string commandPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
        }

        private static ImageSource ImageFromResources(string resource)
        {
            return (ImageSource)new ImageResourceExtension { Source = resource }.ProvideValue(null);
        }

        private static T FromResources<T>(string key)
        {
            // A missing key or a value of another type throws here.
            return (T)Application.Current.Resources[key];
        }
    }
}
