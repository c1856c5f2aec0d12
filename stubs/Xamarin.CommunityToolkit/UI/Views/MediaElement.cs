// Stand-in for Xamarin.CommunityToolkit's MediaElement, as VideoPage, SeanceView, SeanceViewLS and
// SeanceViewDesktop use it: setting Source opens it with an HTTP GET; success raises MediaOpened
// with Duration from the response's Content-Duration header (seconds), failure raises MediaFailed;
// while playing, Position advances with real time; reaching Duration raises MediaEnded; setting
// Position raises SeekCompleted; taken out of the page and put back, it opens its source again (a new
// renderer). Events come on the Xamarin.Forms main thread. No picture is drawn.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Source is a plain string here, where the toolkit's MediaElement takes a MediaSource and
        /// converts strings to it.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(MediaElement),
                propertyChanged: (b, o, n) => ((MediaElement)b).Ouvre((string)n));

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        /// <summary>
        /// ShowsPlaybackControls, Aspect and Volume are only stored in this stub; nothing reads
        /// them, so no controls appear and the volume changes no sound.
        /// </summary>
        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);

        public static readonly BindableProperty VolumeProperty =
            BindableProperty.Create(nameof(Volume), typeof(double), typeof(MediaElement), 1.0);

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public double Volume
        {
            get => (double)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        public event EventHandler MediaOpened;
        public event EventHandler MediaFailed;
        public event EventHandler MediaEnded;
        public event EventHandler SeekCompleted;

        public TimeSpan? Duration { get; private set; }

        bool lecture;
        TimeSpan depart;
        DateTime depuis;
        // Change à chaque ouverture, lecture, pause ou déplacement : une fin planifiée avant est caduque.
        int tour;

        /// <summary>
        /// Position is computed from the system clock since the last play or seek, not reported by
        /// a platform player, so it can run ahead of a stalled stream.
        /// </summary>
        public TimeSpan Position
        {
            get
            {
                if (!lecture || Duration == null)
                    return depart;
                var p = depart + (DateTime.UtcNow - depuis);
                return p > Duration.Value ? Duration.Value : p;
            }
            set
            {
                depart = value;
                depuis = DateTime.UtcNow;
                PlanifieFin();
                Device.BeginInvokeOnMainThread(() => SeekCompleted?.Invoke(this, EventArgs.Empty));
            }
        }

        public void Play()
        {
            if (!lecture)
                depuis = DateTime.UtcNow;
            lecture = true;
            PlanifieFin();
        }

        public void Pause()
        {
            depart = Position;
            lecture = false;
            tour++;
        }

        public void Stop()
        {
            lecture = false;
            depart = TimeSpan.Zero;
            tour++;
        }

        // Retiré de la page, son lecteur est libéré ; remis, il rouvre sa source
        bool retire;
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
                retire = true;
            else if (retire)
            {
                retire = false;
                Ouvre(Source);
            }
        }

        async void Ouvre(string source)
        {
            Stop();
            Duration = null;
            if (string.IsNullOrEmpty(source))
                return;
            TimeSpan? duree = null;
            bool ok;
            try
            {
                using (var reponse = await http.GetAsync(source, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    ok = reponse.IsSuccessStatusCode;
                    if (reponse.Headers.TryGetValues("Content-Duration", out var d))
                        duree = TimeSpan.FromSeconds(double.Parse(d.First(), CultureInfo.InvariantCulture));
                }
            }
            catch (Exception)
            {
                ok = false;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (source != Source)
                    return;
                if (!ok)
                {
                    MediaFailed?.Invoke(this, EventArgs.Empty);
                    return;
                }
                Duration = duree;
                MediaOpened?.Invoke(this, EventArgs.Empty);
                // Une lecture demandée avant l'ouverture part d'ici.
                if (AutoPlay || lecture)
                {
                    lecture = false;
                    Play();
                }
            });
        }

        async void PlanifieFin()
        {
            var t = ++tour;
            if (!lecture || Duration == null)
                return;
            await Task.Delay(Duration.Value - Position).ConfigureAwait(false);
            Device.BeginInvokeOnMainThread(() =>
            {
                if (t != tour || !lecture)
                    return;
                depart = Duration.Value;
                lecture = false;
                MediaEnded?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
