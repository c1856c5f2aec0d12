// Stand-in for the GoogleCast package's discovery and connection (DeviceLocator, IReceiver,
// Sender), as SeanceViewModel, VideoPage, CastPage and CastPageLS use them, and for the Chromecast
// itself: one receiver per name in StandInSettings.Receivers, kept in memory (Recepteur).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GoogleCast.Channels;

namespace GoogleCast
{
    public static class StandInSettings
    {
        public static string[] Receivers { get; set; } = new string[0];
    }

    public interface IReceiver
    {
        string FriendlyName { get; }
    }

    public class DeviceLocator
    {
        // Les récepteurs gardent leur état d'une recherche à l'autre.
        static readonly Dictionary<string, Recepteur> recepteurs = new Dictionary<string, Recepteur>();

        public Task<IEnumerable<IReceiver>> FindReceiversAsync()
        {
            lock (recepteurs)
            {
                var trouves = (StandInSettings.Receivers ?? new string[0]).Select(nom =>
                    recepteurs.TryGetValue(nom, out var r) ? r : recepteurs[nom] = new Recepteur(nom)).ToList();
                Console.WriteLine("[device] cast search: " + trouves.Count + " receiver(s)");
                return Task.FromResult<IEnumerable<IReceiver>>(trouves);
            }
        }
    }

    public class Sender
    {
        Recepteur recepteur;

        public Task ConnectAsync(IReceiver receiver)
        {
            recepteur = (Recepteur)receiver;
            recepteur.Affiche("connect");
            return Task.CompletedTask;
        }

        public T GetChannel<T>() => (T)(object)recepteur;

        public Task LaunchAsync(IMediaChannel channel)
        {
            recepteur.Affiche("launch media receiver");
            return Task.CompletedTask;
        }
    }
}
