/*
 * Code-behind for a session video view that sends media events to its SeanceViewModel and offers
 * play, pause, stop, seek and control-visibility methods. The view model gets a back-reference to
 * this view. RemoveVideo empties the video container. While retourDePleinEcran is set, PlayVideo
 * puts the stored video view back with a spinner showing, and the next media-opened event hides
 * the spinner and clears the flag.
 */
using System;
using System.Threading.Tasks;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeanceView : ContentView
    {
        private SeanceViewModel vm;
        private TimeSpan startPosition { get; set; }
        /// <summary>
        /// Keeps the Video element so it can be added back to ConteneurVideo after RemoveVideo has
        /// cleared the container.
        /// </summary>
        private View videoView;
        public bool retourDePleinEcran;
        
        public SeanceView(int id)
        {
            InitializeComponent();

            vm = new SeanceViewModel(id);
            
            BindingContext = vm;
            vm.seanceView = this;

            videoView = Video;
        }
        
        private async void OnMediaOpened(object sender, EventArgs e)
        {
            vm.OnMediaOpened();
            // The 250 ms wait means the seek to startPosition is applied some time after the media
            // reports it has opened.
            await Task.Delay(250);
            Video.Position = startPosition;

            if (retourDePleinEcran)
            {
                SpinningIndicator.IsVisible = false;
                retourDePleinEcran = false;
            }
        }
        
        private void OnMediaFailed(object sender, EventArgs e)
        {
           vm.OnMediaFailed();
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            vm.OnMediaEnded();
        }
        
        //POSITION
        public TimeSpan GetVideoPosition()
        {
            return Video.Position;
        }
        public void SetVideoPosition(TimeSpan pos)
        {
            Video.Position = pos;
        }
        
        //BASE
        public void PauseVideo()
        {
            Video.Pause();
        }
        
        public void PlayVideo()
        {
            // While the flag is set, the video is re-added instead of played, and the spinner
            // stays up until OnMediaOpened clears the flag.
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
            
            ConteneurVideo.Children.Add(videoView);
        }
        
        //CONTROLS
        public void ShowControls()
        {
            Video.ShowsPlaybackControls = true;
        }
        
        public void HideControls()
        {
            Video.ShowsPlaybackControls = false;
        }
        
        //BOUTON FIN DE SEANCE
        public async void AfficheBoutonFinDeSeance()
        {
            // The button appears 3 seconds after the call and then fades in; the fade is not
            // awaited.
            await Task.Delay(3000);
            BoutonFinSeance.IsVisible = true;
            Utils.Fade(BoutonFinSeance, 1,750);
        }
        
        public async void CacheBoutonFinDeSeance()
        {
            // Awaiting the fade keeps the button visible until it has faded out.
            await Utils.Fade(BoutonFinSeance,0,250);
            BoutonFinSeance.IsVisible = false;
        }
    }
}
