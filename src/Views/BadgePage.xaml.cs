/*
 * Shows a modal page announcing an earned badge, in either a full animated version or a short
 * faded one, and closes it when the back button is used. The constructor fills the labels from the
 * badge and, in full mode, from randomly picked messages, then starts one of the two entry
 * animations. While the full animation runs, App.canInteract is false, so back presses are ignored
 * until it ends. Closing animates the layout away, pops the modal page and then asks whichever
 * view model was passed to show its next badge.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENRAREN.Models;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgePage : ContentPage
    {
        private bool fullAnimation;
        private SeanceViewModel seanceViewModel;
        private ProgrammeStartViewModel programmeStartViewModel;
        /// <summary>
        /// Set once closing starts, so repeated back presses during the exit animation cannot pop
        /// the page twice.
        /// </summary>
        private bool isClosing = false;

        public BadgePage(Badge badge, bool full = true, SeanceViewModel svm = null, ProgrammeStartViewModel psvm = null)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            seanceViewModel = svm;
            programmeStartViewModel = psvm;


            // Hidden until an entry animation has placed or faded it, so it never flashes at its
            // final position first.
            MainLayout.IsVisible = false;
            ImageFond.Source = ImageSource.FromResource("ZENRAREN.Images.Succes.rayons_succes.jpg");
            int nb;
            string[] msg;

            string titre;
            if (full)
            {
                titre = "Tu as gagné\nun badge";
                msg = new string[7]
                {
                    "Félicitations",
                    "Bravo",
                    "Bien joué",
                    "Super",
                    "Génial",
                    "Formidable",
                    "Cool"
                };
                // The upper bound is exclusive, so with 7 messages nb is 0 to 6 and always a valid
                // index.
                nb = App.random.Next(0, msg.Length);
                Felicitations.Text = msg[nb].ToUpper() + " !";
            }
            else
            {
                titre = "Badge acquis";
                // Felicitations stays empty in this mode, so a top margin gives the heading some
                // space instead.
                Accroche.Margin = new Thickness(0, 20, 0, 0);
            }
            Accroche.Text = titre.ToUpper();

            Titre.Text = badge.titre.ToUpper();
            Descriptif.Text = badge.description;

            this.fullAnimation = full;
            if (this.fullAnimation)
            {
                msg = new string[11]
                {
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
                nb = App.random.Next(0, msg.Length);
                Encouragements.Text = msg[nb] + " !";
            }

            
            // For example, an imageSource of "a.png" gives "ZENRAREN.Images.Succes.a.png".
            string imageFilename = "ZENRAREN.Images.Succes." + badge.imageSource;
            ImageBadge.Source = ImageSource.FromResource(imageFilename);

            if (this.fullAnimation)
            {
                // Not awaited: the animation runs up to its first await and the constructor then
                // returns while it continues.
                AnimeSucces();
            }
            else
            {
                AfficheSucces();
            }
        }

        private async void AfficheSucces()
        {
            Felicitations.IsVisible = false;
            Encouragements.IsVisible = false;
            // Made transparent before being shown so the fade starts from invisible.
            MainLayout.Opacity = 0;
            MainLayout.IsVisible = true;

            await MainLayout.FadeTo(1, 500, Easing.CubicIn);

        }

        private async void AnimeSucces()
        {
            // Blocks OnBackPage until the last animation step finishes.
            App.canInteract = false;
            // On cache les éléments
            ImageBadge.Opacity = 0;
            // Negative offsets move the elements one screen height or width off-screen;
            // TranslateTo(0, 0) later brings each back to its layout position.
            Felicitations.TranslationY = -App.screenHeight;
            Accroche.TranslationY = -App.screenHeight;
            Titre.TranslationX = -App.screenWidth;
            Descriptif.TranslationX = App.screenWidth;
            Encouragements.TranslationX = App.screenWidth;
            MainLayout.TranslationY = -App.screenHeight;
            MainLayout.IsVisible = true;

            // Scale normal = 1
            ImageBadge.Scale = 2;

            // Maintenant on démarre l'animation...

            await Task.Delay(500);

            await MainLayout.TranslateTo(0, 0, 1000, Easing.BounceOut);   // maintenant on affiche le background en premier


            // Discarded rather than awaited, so the heading slides in alongside Felicitations; the
            // heading takes 500 ms and the await waits the full 1000 ms.
            _ = Accroche.TranslateTo(0, 0, 500, Easing.CubicOut);
            await Felicitations.TranslateTo(0, 0, 1000, Easing.CubicOut);

            await Task.Delay(250);
            ImageBadge.Opacity = 1;
            await ImageBadge.ScaleTo(1, 500, Easing.BounceOut);

            // The title, description and encouragement slide in together, and only the last one is
            // awaited.
            _ = Titre.TranslateTo(0, 0, 250, Easing.CubicOut);
            _ = Descriptif.TranslateTo(0, 0, 250, Easing.CubicOut);
            _ = await Encouragements.TranslateTo(0, 0, 250, Easing.CubicOut);

            App.canInteract = true;
        }

        private async void DisparitionSucces()
        {
            if (isClosing)
            {
                return;
            }
            isClosing = true;
            if (fullAnimation)
            {
                // The full version leaves the way it entered, upwards; the short version fades as
                // it appeared.
                await MainLayout.TranslateTo(0, -App.screenHeight, 500, Easing.CubicOut);
            }
            else
            {
                await MainLayout.FadeTo(0, 500, Easing.CubicOut);
            }

            // Popped without a transition because the content has already been animated off.
            await Navigation.PopModalAsync(false);   // On ferme le success (sans animation)
            // Each view model is only notified when it was passed in; if both were given, both are
            // asked for their next badge.
            if (seanceViewModel != null)
            {
                seanceViewModel.AfficheSuccesSuivant(); // On affiche le suivant (s'il existe)
            }

            if (programmeStartViewModel != null)
            {
                programmeStartViewModel.AfficheSuccesSuivant(); // On affiche le suivant (s'il existe)
            }
        }

        private void OnBackButtonClicked(System.Object sender, System.EventArgs e)
        {
            OnBackPage();
        }
        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            // Returning true stops the default back navigation, so the page only closes through
            // DisparitionSucces.
            return true;
        }
        private async void OnBackPage()
        {
            // Ignored while the entry animation is still running.
            if (!App.canInteract)
            {
                return;
            }
            DisparitionSucces();
        }
    }
}
