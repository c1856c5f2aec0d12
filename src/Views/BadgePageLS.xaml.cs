/*
 * Shows a badge award screen as a modal page. The constructor fills the title, description and
 * image from the badge, then either runs a full animated version with a random congratulation and
 * encouragement line, or a short fade-in. Both the on-screen back button and the hardware back
 * button close the page: the layout animates away, the modal is popped, and each view model passed
 * in is asked to show the next award. The shared App.canInteract flag is cleared during the bounce
 * animation so closing waits for it to end, and isClosing stops the close sequence from running
 * twice.
 */
using System;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgePageLS : ContentPage {

        private bool fullAnimation;
        private bool isClosing = false;
        SeanceViewModel seanceViewModel;
        ProgrammeStartViewModel programmeStartViewModel;

        public BadgePageLS( Badge badge, bool full = true, SeanceViewModel svm = null, ProgrammeStartViewModel psvm = null ) {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar( this, false );
            seanceViewModel = svm;
            programmeStartViewModel = psvm;

            // Kept hidden until AfficheSucces or AnimeSucces makes it visible, so the content is
            // never drawn before its animation starts.
            MainLayout.IsVisible = false;

            ImageFond.Source = ImageSource.FromResource( "ZENRAREN.Images.Succes.rayons_succes.jpg" );

            string accroche;
            string [] debut;
            if( full ) {
                accroche = "Tu as gagné\nun badge";
                Accroche.Margin = new Thickness( 0, 10, 0, 0 );
                debut = new string [ ] { "Félicitations", "Bravo", "Bien joué", "Super", "Génial", "Formidable", "Cool" };
                // The upper bound of Next is exclusive, so with seven words rnd ranges from 0 to
                // 6.
                int rnd = App.random.Next( 0, debut.Length );
                Felicitations.Text = debut[ rnd ].ToUpper() + " !";
            } else {
                accroche = "Badge acquis";
                ImageBadge.Margin = new Thickness( 0, 40, 0, 0 );
            }
            Accroche.Text = accroche.ToUpper();
            Titre.Text = badge.titre.ToUpper();
            Descriptif.Text = badge.description; 
            fullAnimation = full;
            if( fullAnimation ) {
                string [] encouragements = new string [ ] {
                    "Continue comme ça, c'est très bien",
                    "Tu es sur la bonne voie",
                    "Rien ne peux t'arrêter",
                    "Poursuis tes efforts, ne lâche rien",
                    "Garde à l'esprit tes objectifs",
                    "Tu progresses de jour en jour",
                    "Ce que tu accomplis est ta plus belle récompense",
                    "La team BRANOREX est vraiment fière de toi",
                    "Encore une belle performance à ton actif",
                    "Plein d'autres succès t'attendent",
                    "Allez, ne t'arrête pas en si bon chemin"
                };
                int rnd = App.random.Next( 0, encouragements.Length );
                Encouragements.Text = encouragements[ rnd ] + " !";
            }
            // The file name from the badge is appended to the folder prefix and must match an
            // embedded resource there.
            string imageName = "ZENRAREN.Images.Succes." + badge.imageSource;
            ImageBadge.Source = ImageSource.FromResource( imageName );
            if( fullAnimation ) {
                AnimeSucces();
            } else {
                AfficheSucces();
            }
        }

        private async void AfficheSucces() {
            Felicitations.IsVisible = false;
            Encouragements.IsVisible = false;

            // Opacity goes to 0 before the layout becomes visible, so the fade starts from fully
            // transparent.
            MainLayout.Opacity = 0;
            MainLayout.IsVisible = true;
            await MainLayout.FadeTo( 1, 200, Easing.CubicIn );
        }

        private async void AnimeSucces() {
            // While false, OnBackPage ignores back presses.
            App.canInteract = false;

            ImageBadge.Opacity = 0;
            MainLayout.IsVisible = true;
            ImageBadge.Scale = 2;
            // After 200 ms the badge appears at double size, then shrinks back to 1 with a bounce
            // over 500 ms.
            await System.Threading.Tasks.Task.Delay( 200 );
            ImageBadge.Opacity = 1;
            await ImageBadge.ScaleTo( 1, 500, Easing.BounceOut );

            App.canInteract = true;
        }
        private async void DisparitionSucces() {
            if( isClosing )
                return;
            isClosing = true;

            if( fullAnimation ) {
                // Slides the whole layout upward by one screen height.
                await MainLayout.TranslateTo( 0, -App.screenHeight, 500, Easing.CubicOut );
            } else {
                await MainLayout.FadeTo( 0, 200, Easing.CubicOut );
            }
            // The modal is popped without the platform animation because the page's own exit
            // animation has already played. If both view models were given, both are notified.
            await Navigation.PopModalAsync( false );
            if( seanceViewModel != null )
                seanceViewModel.AfficheSuccesSuivant();
            if( programmeStartViewModel != null )
                programmeStartViewModel.AfficheSuccesSuivant();
        }

        void OnBackButtonClicked( object sender, EventArgs e ) {
            OnBackPage();
        }

        protected override bool OnBackButtonPressed() {
            OnBackPage();
            // Returning true consumes the hardware back press, so the page closes only through the
            // animated path.
            return true;
        }

        async void OnBackPage() {
            if( !App.canInteract )
                return;
            DisparitionSucces();
        }
    }
}
