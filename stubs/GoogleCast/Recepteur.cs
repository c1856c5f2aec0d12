// Stand-in for a Chromecast on the network, with the GoogleCast channels the cast pages drive
// (IMediaChannel, IReceiverChannel): media loaded from ContentId (duration from its
// Content-Duration header, fetched with an HTTP GET), player state PLAYING/PAUSED/IDLE, current
// time advancing while playing (repeating, the pages ask RepeatSingle), volume level and mute.
// Each call prints a "[device] cast ..." line.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GoogleCast.Models;
using GoogleCast.Models.Media;
using GoogleCast.Models.Receiver;

namespace GoogleCast.Channels
{
    public interface IMediaChannel
    {
        Task QueueLoadAsync(RepeatMode repeatMode, params MediaInformation[] medias);
        Task SeekAsync(double seconds);
        Task<MediaStatus> GetStatusAsync();
        Task PlayAsync();
        Task PauseAsync();
        Task StopAsync();
    }

    public interface IReceiverChannel
    {
        Task<ReceiverStatus> GetStatusAsync();
        Task SetVolumeAsync(float level);
        Task SetIsMutedAsync(bool isMuted);
    }
}

namespace GoogleCast
{
    using GoogleCast.Channels;

    class Recepteur : IReceiver, IMediaChannel, IReceiverChannel
    {
        static readonly HttpClient http = new HttpClient();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        MediaInformation media;
        string etat = "IDLE";
        double depart;
        DateTime depuis;
        float niveau = 1;
        bool muet;

        public Recepteur(string nom) => FriendlyName = nom;

        public string FriendlyName { get; }

        public void Affiche(string quoi) => Console.WriteLine("[device] cast " + FriendlyName + ": " + quoi);

        double Temps
        {
            get
            {
                var t = etat == "PLAYING" ? depart + (DateTime.UtcNow - depuis).TotalSeconds : depart;
                return media?.Duration > 0 ? t % media.Duration.Value : t;
            }
        }

        void Place(double secondes, string nouvelEtat)
        {
            depart = secondes;
            depuis = DateTime.UtcNow;
            etat = nouvelEtat;
        }

        /// <summary>
        /// Only the first media is kept, and repeatMode is ignored: Temps loops over any media
        /// whose duration is known, whereas a Chromecast queues every item it is given and follows
        /// the repeat mode it receives.
        /// </summary>
        public async Task QueueLoadAsync(RepeatMode repeatMode, params MediaInformation[] medias)
        {
            var m = medias.First();
            using (var reponse = await http.GetAsync(m.ContentId, HttpCompletionOption.ResponseHeadersRead))
            {
                reponse.EnsureSuccessStatusCode();
                // A Chromecast reads the duration from the media itself; this stub takes it only
                // from this response header, so without the header Duration keeps whatever the
                // sender set.
                if (reponse.Headers.TryGetValues("Content-Duration", out var d))
                    m.Duration = double.Parse(d.First(), inv);
            }
            media = m;
            Place(0, "PLAYING");
            Affiche($"load {m.ContentId} ({m.Duration?.ToString(inv) ?? "?"} s), playing");
        }

        public Task SeekAsync(double seconds)
        {
            Place(seconds, etat);
            Affiche("seek " + seconds.ToString("0.#", inv));
            return Task.CompletedTask;
        }

        public Task<MediaStatus> GetStatusAsync()
        {
            var statut = new MediaStatus { Media = media, PlayerState = etat, CurrentTime = Temps };
            Affiche($"status {etat} {statut.CurrentTime.ToString("0.#", inv)}");
            return Task.FromResult(statut);
        }

        public Task PlayAsync() => Change("PLAYING", Temps);

        public Task PauseAsync() => Change("PAUSED", Temps);

        public Task StopAsync() => Change("IDLE", 0);

        Task Change(string nouvelEtat, double secondes)
        {
            Place(secondes, nouvelEtat);
            Affiche(nouvelEtat == "PLAYING" ? "play" : nouvelEtat == "PAUSED" ? "pause" : "stop");
            return Task.CompletedTask;
        }

        Task<ReceiverStatus> IReceiverChannel.GetStatusAsync()
        {
            Affiche($"volume {niveau.ToString("0.##", inv)}{(muet ? " muted" : "")}");
            return Task.FromResult(new ReceiverStatus { Volume = new Volume { Level = niveau, IsMuted = muet } });
        }

        public Task SetVolumeAsync(float level)
        {
            niveau = level;
            Affiche("set volume " + level.ToString("0.##", inv));
            return Task.CompletedTask;
        }

        public Task SetIsMutedAsync(bool isMuted)
        {
            muet = isMuted;
            Affiche(isMuted ? "mute" : "unmute");
            return Task.CompletedTask;
        }
    }
}
