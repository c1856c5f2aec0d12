/*
 * Runs a remote-control page for a stream playing on a Google Cast device. The constructor shows
 * the title and thumbnail and starts ConnectToChromecast, which loads the stream, seeks to the
 * saved time, sets up the slider and starts a one-second poll. Each tick reads the media status to
 * move the slider and the receiver status to track volume and mute. Flags shared between the poll
 * and the button, slider and volume handlers keep them from undoing each other's changes. Leaving
 * the page stops playback, clears both channels and pops the modal page.
 */
using GoogleCast;
using ZENRAREN.Interfaces;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using GoogleCast.Models.Receiver;
using ZENRAREN.Models;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CastPage : ContentPage
    {
        /// <summary>
        /// Null only when the page is built without an argument; then nothing connects, init never
        /// becomes true and every control handler returns early.
        /// </summary>
        private StreamInfo? streamInfo;
        private IMediaChannel? mediaChannel;
        private IReceiverChannel? receiverChannel;
        private MediaStatus? mediaStatus;
        private ReceiverStatus? receiverStatus;
        /// <summary>
        /// Returned by the poll timer on each tick, so setting it false in OnBackPage ends polling
        /// at the next tick.
        /// </summary>
        private bool videoPolling = true;
        private bool isPlaying;
        private double dureeVideo;
        // Les temps affichés, avec les heures pour une vidéo d'une heure ou plus
        private string formatTemps => dureeVideo < 3600 ? @"mm\:ss" : @"h\:mm\:ss";
        private TimeSpan timeSpan;
        private float? castVolume;
        private bool? isMuted = false;
        /// <summary>
        /// Becomes true only after ConnectToChromecast succeeds; until then the volume, mute,
        /// restart, play/pause and slider handlers do nothing.
        /// </summary>
        private bool init = false;
        /// <summary>
        /// Has two roles: while true, the poll moves the slider and slider changes send no seek; a
        /// drag sets it false, so the poll leaves the slider alone and every value change seeks.
        /// </summary>
        private bool updateCast = false;
        /// <summary>
        /// True from the press to the release of a volume button; it blocks a second press, stops
        /// GetVolume from overwriting the level being stepped, and ends the repeat timer.
        /// </summary>
        private bool changeVolume = false;
        /// <summary>
        /// True while OnMute is sending, so GetVolume leaves the mute icon alone.
        /// </summary>
        private bool changeMute = false;
        private ImageSource pauseImage;
        private ImageSource lectureImage;
        private ImageSource muteImage;
        private ImageSource unMuteImage;
        private int timerInterval = 50;
        private float minPressTime = 200;
        private double curseurPosition;
        /// <summary>
        /// Milliseconds counted by the repeat timer since the press; a release before it reaches
        /// minPressTime counts as a single tap.
        /// </summary>
        private float pressTime = 0;
        /// <summary>
        /// Shared by OnPlayPause and OnRestart, so only one transport command runs at a time.
        /// </summary>
        private bool canPressButton = true;
        private double newValue;
        private double newLabelPos;

        public CastPage(StreamInfo? si = null)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            streamInfo = si;
            if (streamInfo is null)
            {
                // Returning here also leaves the four icon sources unset.
                return;
            }
            Titre.Text = streamInfo.Titre;
            Vignette.Source = streamInfo.ImgSource;

            pauseImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_pause_icone.png");
            lectureImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_lecture_icone.png");
            muteImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_mute_icone.png");
            unMuteImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_unmute_icone.png");
            PlayPause.Source = pauseImage;
            Volume.Source = unMuteImage;

            // Async void and not awaited, so the constructor returns while the connection is still
            // in progress.
            ConnectToChromecast();
        }

        /// <summary>
        /// On any failure the user is told and the page closes.
        /// </summary>
        private async void ConnectToChromecast()
        {
            try
            {
                Sender castSender = new Sender();
                await castSender.ConnectAsync(streamInfo.CastDevice);

                // Création du lecteur vidéo.
                mediaChannel = castSender.GetChannel<IMediaChannel>();
                await castSender.LaunchAsync(mediaChannel);

                // Configuration de la vidéo à lire.
                await mediaChannel.QueueLoadAsync(RepeatMode.RepeatSingle, new MediaInformation
                                                  {
                                                      ContentId = streamInfo.CastStream
                                                  });

                // Décalage de la lecture jusqu'à la position enregistrée.
                await mediaChannel.SeekAsync(streamInfo.CurrentTime);

                // Informations de lecture.
                mediaStatus = await mediaChannel.GetStatusAsync();
                // The cast throws if the receiver reports no duration, and the catch then closes
                // the page.
                dureeVideo = (double)mediaStatus.Media.Duration;
                DureeVideo.Text = $"Durée: { TimeSpan.FromSeconds(dureeVideo).ToString(formatTemps)}";

                // Mise en place du curseur.
                Curseur.Maximum = dureeVideo > 0 ? dureeVideo : 1;

                curseurPosition = Curseur.X;
                // init is still false here, so the slider's ValueChanged handler returns early;
                // the time label is set by hand on the next lines.
                Curseur.Value = streamInfo.CurrentTime;
                timeSpan = TimeSpan.FromSeconds(streamInfo.CurrentTime);
                TempsCurseur.Text = timeSpan.ToString(formatTemps);
                receiverChannel = castSender.GetChannel<IReceiverChannel>();

                // The first tick comes after one second, and the flags below are set before it
                // with no await in between, so that tick already sees init and updateCast as true.
                StartMediaTick();

                isPlaying = true;

                init = true;
                updateCast = true;
                LoadingIndicator.IsVisible = false;
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Problème !",
                    "Un problème est survenu lors de la connexion au Chromecast.\n\nMerci de réessayer ultérieurement.",
                    "Fermer");
                // Any failed step, including the receiver refusing the load or the seek, ends on
                // this path.
                OnBackPage();
            }
        }

        private void StartMediaTick()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                // mediaStatus becomes null when GetStatusAsync returns null in GetMediaStatus; the
                // next tick logs this and ends the timer.
                if(mediaStatus == null)
                {
                    CastStopped();
                    videoPolling = false;
                    return false;
                }
                // Both are async void and not awaited, so a slow request never delays the next
                // tick.
                GetMediaStatus();
                GetVolume();
                return videoPolling;
            });
        }

        private async void GetMediaStatus()
        {
            if (mediaChannel is null || !updateCast)
            {
                return;
            }
            try
            {
                mediaStatus = await mediaChannel.GetStatusAsync();
                if (mediaStatus is null)
                {
                    return;
                }

                // When paused or buffering, the slider stays where it was, although mediaStatus is
                // still replaced.
                if (mediaStatus.PlayerState != "PLAYING")
                {
                    return;
                }

                // This also raises ValueChanged, which moves the time label; outside a drag it sends
                // no seek.
                Curseur.Value = mediaStatus.CurrentTime;
            }
            catch (Exception)
            {
            }
        }

        private async void GetVolume()
        {
            if (receiverChannel is null || !init || changeVolume)
            {
                return;
            }
            try
            {
                receiverStatus = await receiverChannel.GetStatusAsync();
                // If the request or the cast fails, castVolume keeps its last value and
                // receiverStatus keeps its previous status.
                castVolume = (float)receiverStatus.Volume.Level;
            }
            catch (Exception)
            {
            }

            // While a mute toggle is in flight, the icon is left as OnMute set it; without a status
            // it is left as it is.
            if (changeMute || receiverStatus == null)
            {
                return;
            }

            isMuted = receiverStatus.Volume.IsMuted;
            Volume.Source = isMuted.Value ? muteImage : unMuteImage;
        }

        void OnVolumePlusPressed(object sender, EventArgs e)
        {
            if (changeVolume)
            {
                return;
            }
            changeVolume = true;
            // Trace: ticks at 50, 100, 150 and 200 ms only count up; from the fifth tick at about
            // 250 ms, each tick adds 0.01, which is 0.2 per second, until release.
            Device.StartTimer(TimeSpan.FromMilliseconds(timerInterval), () =>
            {
                if(pressTime >= minPressTime)
                {
                    castVolume += 0.01f;
                    SetVolume();
                }
                pressTime += timerInterval;
                return changeVolume;
            });


            // The unmuted icon is shown as soon as a volume button is pressed, before any level is
            // sent.
            Volume.Source = unMuteImage;
        }

        void OnVolumeMoinsPressed(object sender, EventArgs e)
        {
            if (changeVolume)
            {
                return;
            }
            changeVolume = true;

            Device.StartTimer(TimeSpan.FromMilliseconds(timerInterval), () =>
            {
                if (pressTime >= minPressTime)
                {
                    castVolume -= 0.01f;
                    SetVolume();
                }
                pressTime += timerInterval;
                return changeVolume;
            });

            Volume.Source = unMuteImage;
        }

        void OnVolumePlusReleased(object sender, EventArgs e)
        {
            // Repeat steps only start once pressTime reaches 200, so a quick tap still changes the
            // level by exactly one 0.01 step here.
            if (pressTime < minPressTime)
            {
                castVolume += 0.01f;
                SetVolume();
            }
            pressTime = 0;
            // The repeat timer sees this on its next tick and stops.
            changeVolume = false;
        }

        void OnVolumeMoinsReleased(object sender, EventArgs e)
        {
            if (pressTime < minPressTime)
            {
                castVolume -= 0.01f;
                SetVolume();
            }
            pressTime = 0;
            changeVolume = false;
        }

        private async void SetVolume()
        {
            if (receiverChannel is null || !init)
            {
                return;
            }

            // A level not yet read from the receiver sends nothing. The level is clamped to 0–1, so
            // 1.005 is sent as 1.
            if (castVolume == null)
            {
                return;
            }
            castVolume = castVolume < 0 ? 0 : castVolume;
            castVolume = castVolume > 1 ? 1 : castVolume;

            try
            {
                await receiverChannel.SetVolumeAsync((float)castVolume);
            }

            catch (Exception)
            {
            }
        }

        private async void OnMute(object sender, EventArgs e)
        {
            if (receiverChannel is null || changeMute || !init)
            {
                return;
            }

            changeMute = true;

            try
            {
                // The state is flipped before sending, and the icon changes only if the send
                // succeeds.
                isMuted = !isMuted;
                await receiverChannel.SetIsMutedAsync((bool)isMuted);
                Volume.Source = isMuted.Value ? muteImage : unMuteImage;
            }
            catch (Exception)
            {
            }

            changeMute = false;
        }

        private async void OnRestart(object sender, EventArgs e)
        {
            if (!canPressButton || mediaChannel is null || !init)
            {
                return;
            }
            canPressButton = false;

            try
            {
                // Seeking to zero and then playing restarts playback even from a paused state; the
                // icon and isPlaying are set to playing afterwards.
                await mediaChannel.SeekAsync(0);
                await mediaChannel.PlayAsync();
            }
            catch (Exception)
            {
            }

            isPlaying = true;
            PlayPause.Source = pauseImage;
            canPressButton = true;
        }

        void CastStopped()
        {
            Utils.Print("L'utilisateur a mis fin au cast via le récepteur");
        }

        private async void StopCast()
        {
            if (mediaChannel is null)
            {
                return;
            }

            try
            {
                await mediaChannel.StopAsync();
            }
            catch (Exception)
            {
            }
        }

        private async void OnPlayPause(object sender, EventArgs e)
        {
            if (!canPressButton || mediaChannel is null || !init)
            {
                return;
            }

            canPressButton = false;

            // The icon shows the action a tap will take: the play image while paused and the pause
            // image while playing. State changes only when the call succeeds.
            if (isPlaying)
            {
                try
                {
                    await mediaChannel.PauseAsync();
                    PlayPause.Source = lectureImage;
                    isPlaying = false;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    await mediaChannel.PlayAsync();
                    PlayPause.Source = pauseImage;
                    isPlaying = true;
                }
                catch (Exception)
                {
                }
            }
            canPressButton = true;
        }

        void OnSliderDragStarted(object sender, EventArgs e)
        {
            // From here until DragCompleted, each value change seeks the receiver and the poll
            // leaves the slider alone.
            updateCast = false;
        }

        void OnSliderDragCompleted(object sender, EventArgs e)
        {
            updateCast = true;
        }

        private async void OnSliderValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (mediaChannel is null || !init)
            {
                return;
            }

            newValue = args.NewValue;
            timeSpan = TimeSpan.FromSeconds(newValue);
            TempsCurseur.Text = timeSpan.ToString(formatTemps);

            // The label is placed in proportion to the value over a track of Width less 37; for
            // example, a width of 337, a maximum of 600 and a value of 300 give 300 × 300 / 600 =
            // 150.
            newLabelPos = newValue * ((Curseur.Width - 37) / Curseur.Maximum);
            TempsCurseur.TranslationX = newLabelPos;

            // Only the user's drag seeks, each step of it; the poll's moves leave the receiver alone.
            if (updateCast)
            {
                return;
            }
            try
            {
                await mediaChannel.SeekAsync(newValue);
            }
            catch (Exception)
            {
            }
        }

        void BackPage(object sender, EventArgs e)
        {
            OnBackPage();
        }

        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            // Returning true tells the platform the page handles back itself, so OnBackPage stops
            // the cast before popping.
            return true;
        }

        private async void OnBackPage()
        {
            // Not awaited; the stop request is sent on a channel reference captured before the
            // field is cleared below.
            StopCast();
            // With the channels cleared, control taps return early; the poll stops at its next tick.
            mediaChannel = null;
            receiverChannel = null;
            videoPolling = false;
            // The page is expected to sit on the modal stack of the main page.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When the app is not in landscape mode but the video-full-screen flag is set, the
            // page is forced to portrait while shown and switched back to landscape when it
            // disappears.
            if (!App.landscapeMode && App.videoFullScreen)
            {
                DependencyService.Get<IRotate>().SetOrientationPortrait();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (!App.landscapeMode && App.videoFullScreen)
            {
                DependencyService.Get<IRotate>().SetOrientationLandscape();
            }
        }
    }
}
