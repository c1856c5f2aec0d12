/*
 * Builds a landscape programme-start screen in code and binds it to a ProgrammeStartViewModel
 * created from the given id. InitializeComponent puts a header with a back button above two
 * columns: on the left a summary card, the action buttons and the objectives text, and on the
 * right an image. An AvertissementsLS view comes last. The view model's EnCours and NonDemarre
 * properties decide which blocks are shown. Static helpers read application resources and build
 * bound taps, separators and labels.
 */
using System;
using ZENRAREN.ViewModels;
using ZENRAREN.FancyFrame.Extensions;
using FancyFrameControl = ZENRAREN.FancyFrame.Control.FancyFrame;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeStartViewLS : ContentView
    {
        private Frame Bloc1;
        private StackLayout Bloc2, Bloc3, StackGauche, StackDroit;
        private Label Objectifs;

        public ProgrammeStartViewLS(int id)
        {
            InitializeComponent();
            // The binding paths were set during construction and resolve once this context is
            // assigned.
            BindingContext = new ProgrammeStartViewModel(id);
        }

        private void InitializeComponent()
        {
            var boutonRetour = new Frame
            {
                CornerRadius = 20,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = Resource<Color>("BackgroundColor2"),
                WidthRequest = 40,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { new Image { Source = ImageResource("ZENRAREN.Images.Icones.chevron-gauche.png") } }
                }
            };
            boutonRetour.GestureRecognizers.Add(CreerTap("BackPage"));

            var entete = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Margin = new Thickness(20, 0),
                Children =
                {
                    boutonRetour,
                    new Label
                    {
                        Text = "Programmes",
                        TextColor = Resource<Color>("NormalTextColor"),
                        Style = Resource<Style>("BoldFont"),
                        FontSize = 26,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };

            var titre = new Label
            {
                TextColor = Resource<Color>("NormalTextColor"),
                Style = Resource<Style>("BoldFont"),
                FontSize = 24,
                TextTransform = TextTransform.Uppercase
            };
            titre.SetBinding(Label.TextProperty, "Titre");

            var enCours = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 15,
                Children =
                {
                    new Label
                    {
                        Text = "En cours",
                        TextColor = Resource<Color>("DarkTextColor"),
                        Style = Resource<Style>("NormalFont"),
                        FontSize = 18,
                        VerticalOptions = LayoutOptions.Center
                    },
                    new Frame
                    {
                        CornerRadius = 16,
                        HasShadow = false,
                        Padding = new Thickness(0),
                        BackgroundColor = Resource<Color>("AccentColor"),
                        WidthRequest = 32,
                        HeightRequest = 32,
                        VerticalOptions = LayoutOptions.Center,
                        Content = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Children = { new Image { Source = ImageResource("ZENRAREN.Images.Icones.marque.png") } }
                        }
                    }
                }
            };
            Grid.SetColumn(enCours, 1);
            enCours.SetBinding(VisualElement.IsVisibleProperty, "EnCours");

            var duree = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 15,
                Children = { CreerSeparateur(), CreerLabelInfo("Durée : ", "TexteDuree") }
            };
            Grid.SetColumn(duree, 1);
            duree.SetBinding(VisualElement.IsVisibleProperty, "NonDemarre");

            var grille = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 150 }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 5,
                ColumnSpacing = 30
            };
            grille.Children.Add(titre);
            grille.Children.Add(enCours);
            grille.Children.Add(duree);

            var progression = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 15, 0, 0),
                Spacing = 15,
                Children = { CreerSeparateur(), CreerLabelInfo("Complété à ", "TextePourcentage") }
            };
            progression.SetBinding(VisualElement.IsVisibleProperty, "EnCours");

            var fin = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Spacing = 15,
                Children = { CreerSeparateur(), CreerLabelInfo("Fin dans ", "TexteFin") }
            };
            fin.SetBinding(VisualElement.IsVisibleProperty, "EnCours");

            Bloc1 = new Frame
            {
                Margin = new Thickness(0),
                CornerRadius = 10,
                BackgroundColor = Resource<Color>("BackgroundColor3"),
                Content = new StackLayout
                {
                    Padding = new Thickness(40, 20),
                    Spacing = 0,
                    Children =
                    {
                        grille,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { progression, fin }
                        }
                    }
                }
            };

            var continuer = new FancyFrameControl
            {
                BackgroundColor = Resource<Color>("AccentColor"),
                MinimumHeightRequest = 50,
                HeightRequest = 50
            };
            continuer.SetValue(FancyFrameControl.CornerRadiusProperty, new CornerRadius(25));
            continuer.GestureRecognizers.Add(CreerTap("Continuer"));
            var texteContinuer = CreerTexteBouton("Continuer");
            texteContinuer.Margin = new Thickness(20, 0);
            continuer.SetValue(FancyFrameControl.ContentProperty, texteContinuer);

            var listeCourses = new FancyFrameControl
            {
                BorderColor = Resource<Color>("AccentColor"),
                MinimumHeightRequest = 50,
                HeightRequest = 50
            };
            listeCourses.SetValue(FancyFrameControl.CornerRadiusProperty, new CornerRadius(25));
            listeCourses.SetValue(FancyFrameControl.BackgroundColorProperty, Color.Transparent);
            listeCourses.SetValue(FancyFrameControl.BorderThicknessProperty, 2);
            listeCourses.GestureRecognizers.Add(CreerTap("ListeCourses"));
            var texteListeCourses = CreerTexteBouton("Créer une liste de courses");
            texteListeCourses.Margin = new Thickness(20, 0);
            listeCourses.SetValue(FancyFrameControl.ContentProperty, texteListeCourses);

            Bloc2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 40),
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20,
                Children = { continuer, listeCourses }
            };
            Bloc2.SetBinding(VisualElement.IsVisibleProperty, "EnCours");

            var commencer = new FancyFrameControl
            {
                WidthRequest = 350,
                BackgroundColor = Resource<Color>("AccentColor"),
                MinimumHeightRequest = 50,
                HeightRequest = 50
            };
            commencer.SetValue(FancyFrameControl.CornerRadiusProperty, new CornerRadius(30));
            commencer.GestureRecognizers.Add(CreerTap("Commencer"));
            commencer.SetValue(FancyFrameControl.ContentProperty, CreerTexteBouton("Commencer ce programme"));

            Bloc3 = new StackLayout
            {
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                Children = { commencer }
            };
            Bloc3.SetBinding(VisualElement.IsVisibleProperty, "NonDemarre");

            Objectifs = new Label
            {
                Margin = new Thickness(20, 0),
                TextColor = Resource<Color>("DimTextColor"),
                Style = Resource<Style>("NormalFont"),
                FontSize = 20
            };
            Objectifs.SetBinding(Label.TextProperty, "TexteObjectifs");

            StackGauche = new StackLayout
            {
                BackgroundColor = Resource<Color>("BackgroundColor2"),
                Padding = new Thickness(20),
                Spacing = 0,
                Children = { Bloc1, Bloc2, Bloc3, Objectifs }
            };

            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, "Image");

            StackDroit = new StackLayout
            {
                Children =
                {
                    new Frame
                    {
                        CornerRadius = 20,
                        Padding = new Thickness(0),
                        BackgroundColor = Color.Black,
                        HeightRequest = 800,
                        IsClippedToBounds = true,
                        Content = image
                    }
                }
            };

            Content = new StackLayout
            {
                Margin = new Thickness(20),
                Spacing = 20,
                Children =
                {
                    entete,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 20,
                        Children = { StackGauche, StackDroit }
                    },
                    new AvertissementsLS()
                }
            };
        }

        private static T Resource<T>(string key)
        {
            // The cast throws if the key is missing or holds another type.
            return (T)Application.Current.Resources[key];
        }

        private static ImageSource ImageResource(string source)
        {
            return (ImageSource)new ImageResourceExtension { Source = source }.ProvideValue(null);
        }

        private static TapGestureRecognizer CreerTap(string commande)
        {
            var tap = new TapGestureRecognizer();
            // The command is found by name on the view model the element inherits, for example
            // "Continuer".
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commande);
            return tap;
        }

        private static BoxView CreerSeparateur()
        {
            return new BoxView
            {
                BackgroundColor = Resource<Color>("AccentColor"),
                WidthRequest = 2,
                HeightRequest = 40
            };
        }

        private static Label CreerLabelInfo(string prefixe, string chemin)
        {
            var valeur = new Span
            {
                Style = Resource<Style>("BoldFontSpan"),
                FontSize = 18
            };
            // Only this span is bound, so "Durée : " stays fixed and TexteDuree follows it.
            valeur.SetBinding(Span.TextProperty, chemin);

            return new Label
            {
                Margin = new Thickness(2, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                TextColor = Resource<Color>("AltTextColor"),
                Style = Resource<Style>("NormalFont"),
                FontSize = 18,
                FormattedText = new FormattedString
                {
                    Spans = { new Span { Text = prefixe }, valeur }
                }
            };
        }

        private static Label CreerTexteBouton(string texte)
        {
            return new Label
            {
                Text = texte,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Resource<Color>("NormalTextColor"),
                Style = Resource<Style>("BoldFont"),
                FontSize = 22
            };
        }
    }
}
