using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeStartView : ContentView
    {
        private Label Objectifs;

        public ProgrammeStartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both objective swipes trigger ScrollObjectifs with no parameter, so direction isn't
        /// passed.
        /// </summary>
        private void InitializeComponent()
        {
            var retour = new Button { Text = "Retour", HorizontalOptions = LayoutOptions.Start };
            retour.SetBinding(Button.CommandProperty, nameof(ProgrammeStartViewModel.BackPage));

            var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 200 };
            image.SetBinding(Image.SourceProperty, nameof(ProgrammeStartViewModel.Image));

            var titre = new Label { FontSize = 24, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            titre.SetBinding(Label.TextProperty, nameof(ProgrammeStartViewModel.Titre));

            var enCours = new Label { Text = "En cours", HorizontalTextAlignment = TextAlignment.Center };
            enCours.SetBinding(VisualElement.IsVisibleProperty, nameof(ProgrammeStartViewModel.EnCours));

            var duree = new Label { HorizontalTextAlignment = TextAlignment.Center };
            duree.SetBinding(VisualElement.IsVisibleProperty, nameof(ProgrammeStartViewModel.NonDemarre));
            duree.SetBinding(Label.TextProperty, nameof(ProgrammeStartViewModel.TexteDuree));

            var pourcentage = new Label { HorizontalTextAlignment = TextAlignment.Center };
            pourcentage.SetBinding(VisualElement.IsVisibleProperty, nameof(ProgrammeStartViewModel.EnCours));
            pourcentage.SetBinding(Label.TextProperty, nameof(ProgrammeStartViewModel.TextePourcentage));

            var fin = new Label { HorizontalTextAlignment = TextAlignment.Center };
            fin.SetBinding(VisualElement.IsVisibleProperty, nameof(ProgrammeStartViewModel.EnCours));
            fin.SetBinding(Label.TextProperty, nameof(ProgrammeStartViewModel.TexteFin));

            var continuer = new Button { Text = "Continuer" };
            continuer.SetBinding(VisualElement.IsVisibleProperty, nameof(ProgrammeStartViewModel.EnCours));
            continuer.SetBinding(Button.CommandProperty, nameof(ProgrammeStartViewModel.Continuer));

            var listeCourses = new Button { Text = "Liste de courses" };
            listeCourses.SetBinding(Button.CommandProperty, nameof(ProgrammeStartViewModel.ListeCourses));

            var commencer = new Button { Text = "Commencer" };
            commencer.SetBinding(VisualElement.IsVisibleProperty, nameof(ProgrammeStartViewModel.NonDemarre));
            commencer.SetBinding(Button.CommandProperty, nameof(ProgrammeStartViewModel.Commencer));

            Objectifs = new Label { LineBreakMode = LineBreakMode.WordWrap };
            var swipeHaut = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
            swipeHaut.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(ProgrammeStartViewModel.ScrollObjectifs));
            var swipeBas = new SwipeGestureRecognizer { Direction = SwipeDirection.Down };
            swipeBas.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(ProgrammeStartViewModel.ScrollObjectifs));
            Objectifs.GestureRecognizers.Add(swipeHaut);
            Objectifs.GestureRecognizers.Add(swipeBas);
            Objectifs.SetBinding(Label.TextProperty, nameof(ProgrammeStartViewModel.TexteObjectifs));

            Content = new StackLayout
            {
                Children =
                {
                    retour,
                    image,
                    titre,
                    enCours,
                    duree,
                    pourcentage,
                    fin,
                    continuer,
                    listeCourses,
                    commencer,
                    Objectifs
                }
            };
        }
    }
}
