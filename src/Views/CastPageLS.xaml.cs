/*
 * Drives a remote-control page for a stream cast to a Chromecast receiver. The constructor fills
 * in the title and thumbnail, then ConnectToChromecast connects, loads the stream on loop, seeks
 * to the start time, sets up the slider and starts a one-second poll. Each tick, GetMediaStatus
 * moves the slider to the receiver's playback time and GetVolume reads the level and mute state.
 * The play/pause, restart, mute, volume and slider handlers act on the media and receiver
 * channels, gated by the init flag and by the busy flags canPressButton, changeVolume and
 * changeMute. Leaving the page stops the cast, nulls the channels and ends polling.
 */
using System;
using System.Xml.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GoogleCast;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using GoogleCast.Models.Receiver;
using ZENRAREN.ViewModels;
using ZENRAREN.Interfaces;
using ZENRAREN.Models;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CastPageLS : ContentPage
    {
        /// <summary>
        /// Supplies the cast device, stream address, title, thumbnail and start time; when it is
        /// null the page is built but nothing connects.
        /// </summary>
        StreamInfo streamInfo;
        IMediaChannel mediaChannel;
        IReceiverChannel receiverChannel;
        /// <summary>
        /// Last status read from the receiver; if a poll stores null here, the next tick ends
        /// polling.
        /// </summary>
        MediaStatus mediaStatus;
        ReceiverStatus receiverStatus;

        /// <summary>
        /// Returned by the poll's timer callback, so setting it false ends the one-second loop at
        /// its next tick.
        /// </summary>
        bool videoPolling = true;
        bool isPlaying;

        double dureeVideo;
        // Les temps affichés, avec les heures pour une vidéo d'une heure ou plus
        string formatTemps => dureeVideo < 3600 ? @"mm\:ss" : @"h\:mm\:ss";
        TimeSpan timeSpan;
        bool? isMuted = false;
        /// <summary>
        /// Null until GetVolume first reads the receiver; adding 0.01f to null stays null under C#
        /// lifted arithmetic, so SetVolume sends nothing until the level is known.
        /// </summary>
        float? castVolume;

        /// <summary>
        /// Set only at the end of a successful connection; most handlers return early until then.
        /// </summary>
        bool init;
        /// <summary>
        /// True while the slider is not being dragged: the poll moves the slider only when it is
        /// true, and slider changes seek only when it is false.
        /// </summary>
        bool updateCast;
        /// <summary>
        /// True while a volume button is held; it suspends GetVolume's reads so the local level is
        /// not overwritten, and stops a second press from starting another timer.
        /// </summary>
        bool changeVolume;
        bool changeMute;

        /// <summary>
        /// A held button ticks every 50 ms and, once 200 ms have passed, steps the volume 0.01 per
        /// tick, which is 0.2 per second; a shorter press gets one step on release.
        /// </summary>
        int timerInterval = 50;
        float minPressTime = 200f;
        float pressTime;

        ImageSource pauseImage;
        ImageSource lectureImage;
        ImageSource muteImage;
        ImageSource unMuteImage;

        double curseurPosition;
        double newValue;
        double newLabelPos;

        /// <summary>
        /// Cleared while a play/pause or restart request is in flight, so repeated taps are
        /// ignored.
        /// </summary>
        bool canPressButton = true;

        /// <summary>
        /// With a null StreamInfo the constructor returns before loading icons or connecting.
        /// </summary>
        public CastPageLS(StreamInfo si = null)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            streamInfo = si;

            if (streamInfo == null)
                return;

            Titre.Text = streamInfo.Titre;
            Vignette.Source = streamInfo.ImgSource;

            pauseImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_pause_icone.png");
            lectureImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_lecture_icone.png");
            muteImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_mute_icone.png");
            unMuteImage = ImageSource.FromResource("ZENRAREN.Images.Icones.Teleco.cast_unmute_icone.png");

            PlayPause.Source = pauseImage;
            Volume.Source = unMuteImage;

            // This is async void, so the constructor returns before the connection completes and
            // the loading indicator stays visible until it succeeds.
            ConnectToChromecast();
        }

        async void ConnectToChromecast()
        {
            try
            {
                Sender castSender = new Sender();
                await castSender.ConnectAsync(streamInfo.CastDevice);

                mediaChannel = castSender.GetChannel<IMediaChannel>();
                await castSender.LaunchAsync(mediaChannel);

                // RepeatSingle makes the receiver loop the stream.
                await mediaChannel.QueueLoadAsync(RepeatMode.RepeatSingle, new MediaInformation
                {
                    ContentId = streamInfo.CastStream
                });

                // Resumes from the position handed over in StreamInfo.
                await mediaChannel.SeekAsync(streamInfo.CurrentTime);

                mediaStatus = await mediaChannel.GetStatusAsync();

                dureeVideo = (double)mediaStatus.Media.Duration;

                // The format follows the duration: 300 s shows "05:00", while 4000 s shows
                // "1:06:40".
                DureeVideo.Text = "Durée: " + TimeSpan.FromSeconds(dureeVideo).ToString(formatTemps);

                // A zero duration would leave the slider with no range, so 1 is used instead.
                Curseur.Maximum = dureeVideo > 0 ? dureeVideo : 1;
                curseurPosition = Curseur.X;

                Curseur.Value = streamInfo.CurrentTime;

                timeSpan = TimeSpan.FromSeconds(streamInfo.CurrentTime);
                TempsCurseur.Text = timeSpan.ToString(formatTemps);

                receiverChannel = castSender.GetChannel<IReceiverChannel>();

                // The poll starts before init is set, so GetVolume skips ticks until the flags
                // below are in place.
                StartMediaTick();
                isPlaying = true;
                init = true;
                updateCast = true;
                LoadingIndicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                // The user is told and the page closes.
                await Application.Current.MainPage.DisplayAlert("Problème !",
                    "Un problème est survenu lors de la connexion au Chromecast.\n\nMerci de réessayer ultérieurement.",
                    "Fermer");
                OnBackPage();
            }
        }
        /// <summary>
        /// Device.StartTimer runs the callback on the UI thread each second for as long as it
        /// returns true.
        /// </summary>
        void StartMediaTick()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                if (mediaStatus == null)
                {
                    CastStopped();
                    videoPolling = false;
                    return false;
                }

                GetMediaStatus();
                GetVolume();

                return videoPolling;
            });
        }
        /// <summary>
        /// Skipped while the slider is dragged, so the poll does not fight the user's thumb.
        /// </summary>
        async void GetMediaStatus()
        {
            if (mediaChannel == null || !updateCast)
                return;

            try
            {
                mediaStatus = await mediaChannel.GetStatusAsync();

                // The slider only follows the receiver while it reports PLAYING; paused or
                // buffering states leave it where it is.
                if (mediaStatus == null || mediaStatus.PlayerState != "PLAYING")
                    return;

                // This raises OnSliderValueChanged, which updates the time label but does not seek
                // because updateCast is true.
                Curseur.Value = mediaStatus.CurrentTime;
            }
            catch (Exception ex)
            {

            }
        }
        async void GetVolume()
        {
            if (receiverChannel == null || !init || changeVolume)
                return;

            try
            {
                receiverStatus = await receiverChannel.GetStatusAsync();

                castVolume = (float)receiverStatus.Volume.Level;
            }
            catch (Exception ex)
            {

            }

            // The mute icon is left alone while OnMute's request is pending, so the read does not
            // undo its toggle.
            if (changeMute || receiverStatus == null)
                return;

            isMuted = receiverStatus.Volume.IsMuted;
            Volume.Source = (bool)isMuted ? muteImage : unMuteImage;
        }
        /// <summary>
        /// Starts a repeating timer that raises the volume while the button stays held; the release
        /// handler ends it.
        /// </summary>
        void OnVolumePlusPressed(System.Object sender, System.EventArgs e)
        {
            if (changeVolume)
                return;

            changeVolume = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(timerInterval), () =>
            {
                if (pressTime >= minPressTime)
                {
                    castVolume = castVolume + 0.01f;
                    SetVolume();
                }

                pressTime += timerInterval;

                // The timer keeps running until the release handler clears changeVolume.
                return changeVolume;
            });

            Volume.Source = unMuteImage;
        }
        void OnVolumeMoinsPressed(System.Object sender, System.EventArgs e)
        {
            if (changeVolume)
                return;

            changeVolume = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(timerInterval), () =>
            {
                if (pressTime >= minPressTime)
                {
                    castVolume = castVolume - 0.01f;
                    SetVolume();
                }

                pressTime += timerInterval;

                return changeVolume;
            });

            Volume.Source = unMuteImage;
        }
        void OnVolumePlusReleased(System.Object sender, System.EventArgs e)
        {
            // A release within 200 ms counts as a tap and applies one 0.01 step, since the timer
            // never reached its stepping threshold.
            if (pressTime < minPressTime)
            {
                castVolume = castVolume + 0.01f;
                SetVolume();
            }
            // Reset so the next press measures its hold time from zero.
            pressTime = 0;
            changeVolume = false;
        }
        void OnVolumeMoinsReleased(System.Object sender, System.EventArgs e)
        {
            if (pressTime < minPressTime)
            {
                castVolume = castVolume - 0.01f;
                SetVolume();
            }
            pressTime = 0;
            changeVolume = false;
        }
        async void SetVolume()
        {
            if (receiverChannel == null || !init)
                return;

            // A volume that is still unknown sends nothing. The level is clamped to 0–1 before it
            // is sent.
            if (castVolume == null)
                return;
            // For example, 0.995 + 0.01 gives 1.005, which is sent as 1.
            castVolume = castVolume < 0 ? 0 : castVolume;
            castVolume = castVolume > 1 ? 1 : castVolume;

            try
            {
                await receiverChannel.SetVolumeAsync((float)castVolume);
            }
            catch (Exception ex) { }
        }
        async void OnMute(object sender, EventArgs e)
        {
            if (receiverChannel == null || changeMute || !init)
                return;

            changeMute = true;
            try
            {
                // The flag flips before the request is sent; the icon changes only after the
                // request returns without throwing.
                isMuted = !isMuted;
                await receiverChannel.SetIsMutedAsync((bool)isMuted);

                Volume.Source = (bool)isMuted ? muteImage : unMuteImage;
            }
            catch (Exception ex) { }

            changeMute = false;
        }
        /// <summary>
        /// Seeks to the start, then plays; the pause icon and playing state are set even when
        /// either request throws.
        /// </summary>
        async void OnRestart(object sender, EventArgs e)
        {
            if (!canPressButton || mediaChannel == null || !init)
                return;

            canPressButton = false;
            try
            {
                await mediaChannel.SeekAsync(0);
                await mediaChannel.PlayAsync();
            }
            catch (Exception ex) { }

            isPlaying = true;
            PlayPause.Source = pauseImage;
            canPressButton = true;
        }
        /// <summary>
        /// Only logs; it is called when the poll finds no media status.
        /// </summary>
        void CastStopped()
        {
            Utils.Print("L'utilisateur a mis fin au cast via le récepteur");
        }
        /// <summary>
        /// Fire-and-forget: callers go on without waiting for the receiver to stop.
        /// </summary>
        async void StopCast()
        {
            if (mediaChannel == null)
                return;

            try
            {
                await mediaChannel.StopAsync();
            }
            catch (Exception ex) 
            {

            }
        }
        async void OnPlayPause(object sender, EventArgs e)
        {
            if (!canPressButton || mediaChannel == null || !init)
                return;

            canPressButton = false;
            // isPlaying and the icon change only after the request succeeds, so a failed request
            // leaves the button as it was.
            if (isPlaying)
            {
                try
                {
                    await mediaChannel.PauseAsync();
                    PlayPause.Source = lectureImage;
                    isPlaying = false;
                }
                catch (Exception ex) 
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
                catch (Exception ex) 
                {

                }
            }
            canPressButton = true;
        }
        /// <summary>
        /// The drag start and end handlers toggle updateCast, which switches the slider between
        /// following the receiver and seeking it.
        /// </summary>
        void OnSliderDragStarted(System.Object sender, System.EventArgs e)
        {
            updateCast = false;
        }
        void OnSliderDragCompleted(System.Object sender, System.EventArgs e)
        {
            updateCast = true;
        }
        async void OnSliderValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs args)
        {
            if (mediaChannel == null || !init)
                return;

            newValue = args.NewValue;

            timeSpan = TimeSpan.FromSeconds(newValue);
            TempsCurseur.Text = timeSpan.ToString(formatTemps);

            // Moves the time label along the track in proportion to the value: with a width of 337
            // and a maximum of 600, a value of 300 gives 300 × (300 / 600) = 150.
            newLabelPos = newValue * ((Curseur.Width-37) / Curseur.Maximum);
            TempsCurseur.TranslationX = newLabelPos;

            // Only the user's drag seeks; the poll's moves of the slider leave the receiver alone.
            if (updateCast)
                return;

            try
            {
                // Each value change during a drag sends its own seek.
                await mediaChannel.SeekAsync(newValue);
            }
            catch (Exception ex) 
            {

            }
        }
        void BackPage(object sender, EventArgs e)
        {
            OnBackPage();
        }
        /// <summary>
        /// Nulling the channels and the polling flag after starting the stop keeps late timer ticks
        /// and handlers from touching the receiver.
        /// </summary>
        async void OnBackPage()
        {
            StopCast();
            // With the channels null, the control handlers return early after leaving the page;
            // the poll stops at its next tick.
            mediaChannel = null;
            receiverChannel = null;
            videoPolling = false;
            // The page is expected to have been pushed modally.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        /// <summary>
        /// Returning true stops the system's default back handling; OnBackPage closes the page
        /// itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // In a full-screen video with landscape mode off, portrait is forced while this page
            // shows, and OnDisappearing turns landscape back on.
            if (!App.landscapeMode && App.videoFullScreen)
                DependencyService.Get<IRotate>().SetOrientationPortrait();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (!App.landscapeMode && App.videoFullScreen)
                DependencyService.Get<IRotate>().SetOrientationLandscape();
        }
    }
}
