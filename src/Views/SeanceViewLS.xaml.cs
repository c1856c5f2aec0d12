/*
 * Plays a session video, shows tag chips and passes media events to its SeanceViewModel. The
 * constructor gives the view model a reference to this view, and the view model then drives
 * playback through the public methods here. The video element is kept in a field so it can be
 * removed from its container and added back. While retourDePleinEcran is set, PlayVideo re-adds
 * the video instead of playing it, and the next media-opened event seeks to startPosition and
 * hides the spinner.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using System;
using System.Threading.Tasks;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeanceViewLS : ContentView
    {
        SeanceViewModel vm;

        /// <summary>
        /// Holds the Video element so ReplaceVideo can add it back after RemoveVideo clears the
        /// container.
        /// </summary>
        View videoView;

        /// <summary>
        /// While true, PlayVideo re-inserts the video instead of playing it, and OnMediaOpened
        /// resets it to false after hiding the spinner.
        /// </summary>
        public bool retourDePleinEcran;

        TimeSpan startPosition { get; set; }

        public SeanceViewLS(int id)
        {
            InitializeComponent();
            vm = new SeanceViewModel(id);
            BindingContext = vm;

            vm.seanceViewLS = this;

            videoView = Video;

            // The small player is the screen width minus 80, with a 16:9 height; a 400-wide screen
            // gives 320 by 180.
            double widthRequest = App.screenWidth - 80;
            SmallVideo.WidthRequest = widthRequest;
            SmallVideo.HeightRequest = widthRequest * 9 / 16;

            BindableLayout.SetItemTemplate(ListeTags, CreateTagDataTemplate());
        }

        async void OnMediaOpened(object sender, EventArgs e)
        {
            vm.OnMediaOpened();
            // Waits 250 ms after the view model handles the open event before seeking to
            // startPosition.
            await Task.Delay(250);
            Video.Position = startPosition;
            if (retourDePleinEcran)
            {
                SpinningIndicator.IsVisible = false;
                retourDePleinEcran = false;
            }
        }

        void OnMediaFailed(object sender, EventArgs e)
        {
            vm.OnMediaFailed();
        }

        void OnMediaEnded(object sender, EventArgs e)
        {
            vm.OnMediaEnded();
        }

        public TimeSpan GetVideoPosition()
        {
            return Video.Position;
        }

        public void SetVideoPosition(TimeSpan pos)
        {
            Video.Position = pos;
        }

        public void PauseVideo()
        {
            Video.Pause();
        }

        public void PlayVideo()
        {
            if (retourDePleinEcran)
            {
                ReplaceVideo();
                return;
            }
            Video.Play();
        }

        public void StopVideo()
        {
            Video.Stop();
        }

        public void RemoveVideo()
        {
            ConteneurVideo.Children.Clear();
        }

        public async void ReplaceVideo()
        {
            SpinningIndicator.IsRunning = true;
            SpinningIndicator.IsVisible = true;
            // The spinner shown here is hidden only by OnMediaOpened, and only while
            // retourDePleinEcran is still true.
            ConteneurVideo.Children.Add(videoView);
        }

        public void ShowControls()
        {
            Video.ShowsPlaybackControls = true;
        }

        public void HideControls()
        {
            Video.ShowsPlaybackControls = false;
        }

        public async void AfficheBoutonFinDeSeance()
        {
            // The button appears 3 s after the call; in landscape it dims to 0.25 opacity after
            // another 5 s.
            await Task.Delay(3000);
            BoutonFinSeance.IsVisible = true;
            Utils.Fade(BoutonFinSeance, 1);
            if (App.landscapeMode)
            {
                await Task.Delay(5000);
                Utils.Fade(BoutonFinSeance, 0.25);
            }
        }

        public async void CacheBoutonFinDeSeance()
        {
            // The fade to 0 over 250 ms completes before the button is hidden.
            await Utils.Fade(BoutonFinSeance, 0, 250);
            BoutonFinSeance.IsVisible = false;
        }

        private DataTemplate CreateTagDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    TextColor = (Color)FindResource("AltTextColor"),
                    Style = (Style)FindResource("NormalFont"),
                    FontSize = 12,
                    TextTransform = TextTransform.Uppercase,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Each chip shows the item's Nom, uppercased by the label's text transform.
                label.SetBinding(Label.TextProperty, "Nom");

                return new Frame
                {
                    CornerRadius = 5,
                    HasShadow = false,
                    BackgroundColor = Color.Transparent,
                    BorderColor = (Color)FindResource("AltTextColor"),
                    Margin = new Thickness(0, 0, 10, 10),
                    Padding = new Thickness(15, 5),
                    Content = label
                };
            });
        }

        private object FindResource(string key)
        {
            // Looks up the key in this view's own resources first and falls back to the
            // application's resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
