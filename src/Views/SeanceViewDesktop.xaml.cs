/*
 * Plays a session video and keeps its controls in step, forwarding the media element's opened,
 * failed and ended events to a view model. A 200 ms timer moves a slider and time label until
 * playback ends. Only the id constructor creates the view model and loads the play and pause
 * icons, so the handlers that call into the view model need it. The `play` toggle and the
 * `updateVideoPosition` flag are shared by the button, slider and seek handlers and by the timer
 * callback. Moving the slider pauses and seeks, and the seek-completed event resumes playback
 * after a short delay when the toggle is on.
 */
using System;
using System.Threading.Tasks;
using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZENRAREN.Models;
using ZENRAREN.FancyFrame.Extensions;
using System.Timers;
using System.ComponentModel.Design;
using System.IO.IsolatedStorage;
using Device = Xamarin.Forms.Device;
using System.Runtime;
using ZENRAREN.FancyFrame.Control;
using Plugin.FilePicker;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeanceViewDesktop : ContentView
    {
        /// <summary>
        /// Created from the session id in the second constructor; every media handler calls into
        /// it.
        /// </summary>
        SeanceViewModel vm;

        TimeSpan dureeVideo;

        ImageSource pauseImage;
        ImageSource lectureImage;

        bool isPlaying;

        bool showingControls;

        bool updateVideoPosition;

        /// <summary>
        /// Last fraction the timer wrote to the slider, which lets the slider handler tell its own
        /// updates apart from user moves.
        /// </summary>
        double currentCursorPosition;

        /// <summary>
        /// Denominator for the slider fraction; a 5-minute video gives 3,000,000,000 ticks.
        /// </summary>
        long totalTicks;

        string dureeTotaleStr;

        /// <summary>
        /// Returned by the timer callback, so setting it false ends the timer on its next tick.
        /// </summary>
        bool videoPolling;

        TimeSpan startPosition { get; set; }

        /// <summary>
        /// User's play/pause toggle; it starts true, matching the pause icon set in the
        /// constructor.
        /// </summary>
        bool play = true;

        public SeanceViewDesktop()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(ListeTags, CreateTagTemplate());
        }

        public SeanceViewDesktop(int id) : this()
        {
            vm = new SeanceViewModel(id);

            BindingContext = vm;
            vm.seanceViewDesktop = this;

            pauseImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_pause_icone.png");
            lectureImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_lecture_icone.png");

            // Pause icon, because `play` starts true.
            PlayPauseButton.Source = pauseImage;
        }

        private void OnMediaOpened(object sender, EventArgs e)
        {
            isPlaying = true;
            vm.OnMediaOpened();
            // Must follow the opened event, since StartMediaTick reads `Video.Duration.Value`.
            StartMediaTick();
        }

        private void OnMediaFailed(object sender, EventArgs e)
        {
            vm.OnMediaFailed();
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            vm.OnMediaEnded();

            videoPolling = false;

            PlayPauseButton.Source = lectureImage;

            isPlaying = false;

            play = false;
        }

        /// <summary>
        /// Turns cursor updates back on; if the toggle is on, it waits 250 ms and resumes, which
        /// also stops the spinner the slider handler started.
        /// </summary>
        private async void OnSeekCompleted(object sender, EventArgs e)
        {
            updateVideoPosition = true;

            if (!play)
            {
                return;
            }

            await Task.Delay(250);

            PlayVideo();
        }

        private void OnPlayPauseVideo(object sender, EventArgs e)
        {
            play = !play;

            if (!play)
            {
                PauseVideo(true);

                return;
            }

            // After the media has ended, replay rewinds to zero and reruns the opened steps, which
            // starts a new timer before playing.
            if (!isPlaying)
            {
                SetVideoPosition(new TimeSpan(0));

                OnMediaOpened(null, null);
            }

            PlayVideo();
        }

        public TimeSpan GetVideoPosition()
        {
            return Video.Position;
        }

        public void SetVideoPosition(TimeSpan pos)
        {
            Video.Position = pos;
        }

        public void PauseVideo(bool showPlayImage = false)
        {
            Video.Pause();

            updateVideoPosition = false;

            if (showPlayImage)
            {
                PlayPauseButton.Source = lectureImage;
            }
        }

        public void PlayVideo()
        {
            Video.Play();

            updateVideoPosition = true;

            SpinningIndicator.IsRunning = false;

            PlayPauseButton.Source = pauseImage;
        }

        public void StopVideo()
        {
            Video.Stop();

            updateVideoPosition = false;

            PlayPauseButton.Source = lectureImage;
        }

        /// <summary>
        /// Shows the end button after 3 s and fades it in over 750 ms; in landscape it dims to 25%
        /// opacity 5 s later.
        /// </summary>
        public async void AfficheBoutonFinDeSeance()
        {
            await Task.Delay(3000);

            BoutonFinSeance.IsVisible = true;

            _ = Models.Utils.Fade(BoutonFinSeance, 1, 750);

            if(App.landscapeMode)
            {
                await Task.Delay(5000);

                _ = Models.Utils.Fade(BoutonFinSeance, 0.25, 750);
            }
        }

        public async void CacheBoutonFinDeSeance()
        {
            // Awaited so the button stays visible until the fade-out has finished.
            await Models.Utils.Fade(BoutonFinSeance, 0, 250);

            BoutonFinSeance.IsVisible = false;
        }

        public void RemoveVideo()
        {
            videoPolling = false;

            Video.Stop();

            // Clears the container, so the video element is removed from the layout.
            ConteneurVideo.Children.Clear();
        }

        public void ShowControls()
        {
            showingControls = !showingControls;

            VideoControls.IsVisible = showingControls;
        }

        private void StartMediaTick()
        {
            updateVideoPosition = true;
            videoPolling = true;

            dureeVideo = Video.Duration.Value;
            dureeTotaleStr = dureeVideo.ToString("mm\\:ss");

            totalTicks = dureeVideo.Ticks;

            Models.Utils.Print($"durée vidéo {dureeVideo}");

            Models.Utils.Print($"totalTicks {totalTicks}");

            // Refresh is skipped only while a slider seek is pending with the toggle on; when
            // paused by the toggle, the timer still runs and still checks for the end.
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                if (!updateVideoPosition && play)
                {
                    return true;
                }

                SpinningIndicator.IsRunning = false;

                // Fraction of the video played; 90 s into a 5-minute video gives 0.3.
                currentCursorPosition = (double)Video.Position.Ticks / totalTicks;

                Curseur.Value = currentCursorPosition;

                TempsCurseur.Text = Video.Position.ToString("mm\\:ss") + " / " + dureeTotaleStr;

                // End is caught once the position reaches the duration, or on the tick after the
                // ended event; this also runs the same steps as the ended event.
                if (Video.Position >= dureeVideo || !isPlaying)
                {
                    vm.OnSeanceTerminee();

                    OnMediaEnded(null, null);
                }

                // Stays true until ended or removed, keeping the timer alive through pauses.
                return videoPolling;
            });

        }

        private async void OnSliderValueChanged(object sender, ValueChangedEventArgs args)
        {
            double newValue = args.NewValue;

            // On vérifie que le slider n'est pas le résultat d'un clic ou d'un updateVideoPosition()
            if (newValue == 0 || newValue == 1 || newValue == currentCursorPosition)
            {
                return;
            }

            // Every other value counts as a user seek: show the spinner, pause without changing
            // the icon, then jump to the same fraction of the duration.
            SpinningIndicator.IsRunning = true;

            PauseVideo();

            // A value of 0.5 on 3,000,000,000 total ticks gives 1,500,000,000 ticks, which is
            // 2:30.
            long newPositionTicks = (long)(totalTicks * newValue);

            TimeSpan newPosition = new TimeSpan(newPositionTicks);

            SetVideoPosition(newPosition);

            Models.Utils.Print($"nouvelle position slider demandée={newPosition}");

        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            double largeur = width;

            // Keeps a 16:9 frame; an 800-wide view gives a height of 450.
            double hauteur = (width * 9) / 16;

            // Centres the 80-high play button vertically, so 450 gives a top of 185.
            double topMarginPlayButton = hauteur / 2 - 40;

            ImageVignette.WidthRequest = largeur;
            ImageVignette.HeightRequest = hauteur;

            AbsoluteLayout.SetLayoutBounds(BoutonLecture, new Rectangle(0.5, topMarginPlayButton, 80, 80));

            // Only X is proportional, so 0.5 centres the button horizontally while Y and the size
            // stay absolute.
            AbsoluteLayout.SetLayoutFlags(BoutonLecture, AbsoluteLayoutFlags.XProportional);
        }

        private DataTemplate CreateTagTemplate()
        {
            // Each tag is an uppercase label bound to `Tag.Nom`, inside a transparent rounded
            // frame whose border uses the alternate text colour.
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
                label.SetBinding(Label.TextProperty, nameof(Tag.Nom));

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
            // Checks this view's resources first and then the application's; it returns null when
            // neither has the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
