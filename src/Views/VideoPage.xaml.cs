/*
 * Plays a video stream full screen, seeking to the stream's saved position once the media opens,
 * with an options overlay for leaving full screen or sending the video to a Chromecast receiver.
 * Bound flags drive the spinner and the overlay, and each change is announced by an explicit
 * OnPropertyChanged call because the auto-properties raise nothing themselves. The end, failure,
 * quit and back-button paths all go through OnBackPage, which restores the phone layout, marks the
 * originating séance view and pops the modal page.
 */
using GoogleCast;
using System;
using System.Linq;
using System.Threading.Tasks;
using ZENRAREN.Interfaces;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : ContentPage
    {
        /// <summary>
        /// Supplies the source and start position, and later carries the chosen receiver and
        /// current time to CastPage.
        /// </summary>
        StreamInfo _streamInfo;
        /// <summary>
        /// Only one of these two views is set, depending on the constructor used; OnBackPage picks
        /// between them with App.landscapeMode.
        /// </summary>
        SeanceView _seanceView;
        SeanceViewLS _seanceViewLS;
        /// <summary>
        /// OptionsEcran and BoutonOptions are always set to opposite values: the overlay is shown
        /// while its button is hidden.
        /// </summary>
        public bool OptionsEcran { get; set; }
        public bool SpinnerRunning { get; set; } = true;
        public bool BoutonOptions { get; set; } = true;
        
        public VideoPage(StreamInfo streamInfo, SeanceView sv)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The page is its own binding source, so the XAML binds directly to the flags below.
            BindingContext = this;

            _streamInfo = streamInfo;
            _seanceView = sv;
            
            VideoFS.Source = streamInfo.FullStream;
            VideoFS.Volume = 1.0;
        }

        // Sur tablette (paysage), la vue de la séance est une SeanceViewLS
        public VideoPage(StreamInfo streamInfo, SeanceViewLS sv) : this(streamInfo, (SeanceView)null)
        {
            // The chained constructor left _seanceView null, so this page relies on
            // App.landscapeMode being true when OnBackPage runs.
            _seanceViewLS = sv;
        }

        void OnMediaOpened(object sender, EventArgs e)
        {
            SetStartPosition();
        }

        async void SetStartPosition()
        {
            // Waits 100 ms after the open event before seeking to the saved position and starting
            // playback.
            await Task.Delay(100);

            VideoFS.Position = _streamInfo.Position;

            VideoFS.Play();

            SpinnerRunning = false;
            OnPropertyChanged("SpinnerRunning");
        }

        async void OnMediaFailed(object sender, EventArgs e)
        {
            // The alert is awaited, so the page is only closed after the user dismisses it.
            await Application.Current.MainPage.DisplayAlert("Problème !",
                "Un problème est survenu lors du chargement de la vidéo.\n\nMerci de réessayer ultérieurement.",
                "Fermer"
                );

            OnBackPage();
        }

        void OnMediaEnded(object sender, EventArgs e)
        {
            OnBackPage();
        }

        void OnAfficheOptions(object sender, EventArgs e)
        {
            BoutonOptions = false;
            OptionsEcran = true;
            OnPropertyChanged("BoutonOptions");
            OnPropertyChanged("OptionsEcran");
        }

        void OnFermeOptions(object sender, EventArgs e)
        {
            OptionsEcran = false;
            BoutonOptions = true;
            OnPropertyChanged("BoutonOptions");
            OnPropertyChanged("OptionsEcran");
        }

        void OnQuittePleinEcran(object sender, EventArgs e)
        {
            OptionsEcran = false;
            BoutonOptions = true;
            OnPropertyChanged("BoutonOptions");
            OnPropertyChanged("OptionsEcran");

            OnBackPage();
        }

        async void OnLanceCast(object sender, EventArgs e)
        {
            OptionsEcran = false;
            BoutonOptions = true;
            OnPropertyChanged("BoutonOptions");
            OnPropertyChanged("OptionsEcran");

            StartCasting();
        }

        bool initCast = false;
        System.Collections.ObjectModel.ObservableCollection<IReceiver> castDevices;
        private IReceiver selectedCastDevice;

        async void StartCasting()
        {
            // Guards against overlapping discoveries; every return path below resets it to false.
            if (initCast)
                return;

            initCast = true;

            var receivers = await new DeviceLocator().FindReceiversAsync();

            castDevices = new System.Collections.ObjectModel.ObservableCollection<IReceiver>();
            foreach (IReceiver r in receivers)
            {
                castDevices.Add(r);
            }

            BindingContext = this;

            if (castDevices.Count == 0)
            {
                Utils.Info("Aucun appareil compatible Chromecast n'a été trouvé sur votre réseau Wifi.");
                initCast = false;
                return;
            }

            // Playback stays paused while the action sheet is open and resumes if the user
            // cancels.
            VideoFS.Pause();

            var action = await Application.Current.MainPage.DisplayActionSheet("Caster la vidéo vers", "Annuler", null,
                castDevices.Select((castDevice) => castDevice.FriendlyName).ToArray());

            // Matches the choice by FriendlyName; "Annuler" matches no receiver, so it yields null
            // and falls into the resume branch.
            selectedCastDevice = castDevices.SingleOrDefault((castDevice) => castDevice.FriendlyName == action);

            if (selectedCastDevice == null || action == "Annuler")
            {
                VideoFS.Play();
                initCast = false;
                return;
            }

            VideoFS.Pause();

            _streamInfo.CastDevice = selectedCastDevice;
            // Handed over in seconds, e.g. a position of 1:30 gives 90.
            _streamInfo.CurrentTime = VideoFS.Position.TotalSeconds;

            await Application.Current.MainPage.Navigation.PushModalAsync(new CastPage(_streamInfo));

            // Reached once the cast page has been pushed, so casting can be started again later.
            initCast = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only outside landscape mode does the page force landscape and hide the status bar;
            // OnBackPage undoes both.
            if (!App.landscapeMode)
            {
                DependencyService.Get<IRotate>().SetOrientationLandscape();

                DependencyService.Get<IStatusBar>().HideStatusBar();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Hides the loader that OnBackPage shows on the main page matching the current mode.
            if (App.landscapeMode)
                App.mainPageLS.HideLoader();
            else
                App.mainPage.HideLoader();
        }

        public async void OnBackPage()
        {
            var mainPage = App.mainPage;
            if (App.landscapeMode)
                await App.mainPageLS.ShowLoader(false);
            else
                await mainPage.ShowLoader(false);

            VideoFS.Pause();

            // Restores portrait orientation, the status bar, the logo bar and the tabs only in the
            // mode where OnAppearing changed them.
            if (!App.landscapeMode)
            {
                DependencyService.Get<IRotate>().SetOrientationPortrait();
                DependencyService.Get<IStatusBar>().ShowStatusBar();

                mainPage.DisplayLogoBar(true);
                mainPage.DisplayTabs(true);
            }

            // Tells the séance view it is being returned to from full screen before the modal page
            // is removed.
            App.videoFullScreen = false;
            if (App.landscapeMode)
                _seanceViewLS.retourDePleinEcran = true;
            else
                _seanceView.retourDePleinEcran = true;

            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            // Returning true consumes the hardware back press so that only OnBackPage closes the
            // page.
            return true;
        }
    }
}
