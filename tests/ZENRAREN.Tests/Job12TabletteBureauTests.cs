// Job 12, les jobs 1 à 11 sur tablette et sur ordinateur (--idiom tablet, --idiom desktop) : la
// tablette demande le paysage au démarrage ; LoginPageLS, puis MainPageLS et ses vues LS (profil,
// programmes, séances, recettes) ; la séance dans SeanceViewLS (tablette : lecture, plein écran,
// fin de séance) ou SeanceViewDesktop (ordinateur : lecture/pause, curseur, fin de séance) ; le
// badge gagné dans BadgePageLS ; une recette dans RecetteViewLS.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENRAREN.Tests
{
    /// <summary>
    /// The Serveur collection fixture gives this class the one running server shared with the other
    /// classes of the collection, so each test signs up its own address and never relies on another
    /// test's account.
    /// </summary>
    [Collection("Serveur")]
    public class Job12TabletteBureauTests
    {
        /// <summary>
        /// The fixture whose Dispose stops the server process and deletes every data folder it
        /// created, including the device folders made in Appareil.
        /// </summary>
        readonly Serveur serveur;

        public Job12TabletteBureauTests(Serveur serveur) { this.serveur = serveur; }

        // Un abonné de l'app neuf, connecté sur l'idiome donné (un Chromecast "Salon" sur le réseau),
        // puis les commandes données
        string Connecte(string idiome, string email, string commandes)
        {
            serveur.Compte(email, "secret", "Paysage", "--app", "--subscribed");
            // Appareil puts --server and a new --data ahead of these options because they name
            // neither, so each run starts a device with no saved state.
            return serveur.Appareil(Serveur.Connexion(email) + commandes, "--idiom", idiome, "--cast", "Salon");
        }


        [Fact]
        public void Sur_tablette_le_paysage_la_connexion_les_onglets_le_programme_la_seance_en_plein_ecran_et_la_recette()
        {
            // The whole session is one device run; the assertions below slice its output by the
            // n-th occurrence of a command, so the first "wait 500" follows the programmes tab,
            // the second the sessions tab and the third the recipes tab, and "back" is counted the
            // same way.
            var sortie = Connecte("tablet", "j12-tablette@zen.fr",
                "tap tab_programmes.png\nwait 500\ntap Remise en forme express\ntap Commencer ce programme\ntap Porridge aux fruits rouges\n"
                + "tap tab_seances.png\nwait 500\ntap HIIT\ntap Niveau 1\ntap cast_lecture_icone.png\nwait 1000\n"
                + "tap 3points.png\ntap cast.png\nanswer Salon\nback\ntap 3points.png\ntap exit-fullscreen.png\nback\ntap Séance terminée\nback\n"
                + "tap tab_recettes.png\nwait 500\ntap tab_profil.png\n");

            var ecrans = Serveur.Ecrans(sortie);
            // The order is checked on the raw output, not on screens, because the rotation line is
            // printed outside any "== … ==" block; the full output is the failure message.
            Assert.True(sortie.IndexOf("[device] rotate to landscape") < sortie.IndexOf("== InitialisationPage =="), sortie);
            // Index 1 because the first printed screen is the one before login.
            Assert.StartsWith("== LoginPageLS ==", ecrans[1]);
            // Serveur.Apres returns the last screen printed after the command, since a page that
            // leaves is printed before the one that replaces it.
            var profil = Serveur.Apres(sortie, "tap C'est parti !");
            Assert.StartsWith("== MainPageLS ==", profil);
            Assert.Contains("label: Profil\n", profil);
            Assert.Contains("label: Paysage\n", profil);

            Assert.Contains("label: Tous nos programmes\n", Serveur.Apres(sortie, "wait 500"));
            Assert.Contains("label: Durée : 7 jours\n", Serveur.Apres(sortie, "tap Remise en forme express"));
            var jour = Serveur.Apres(sortie, "tap Commencer ce programme");
            Assert.Contains("label: Jour 1\n", jour);
            Assert.Contains("button: HIIT express #1 avec Julie M. (1 min)\n", jour);
            var recette = Serveur.Apres(sortie, "tap Porridge aux fruits rouges");
            Assert.Contains("image #ImageRecette: https://www.vitalis.example/app/gestion/assets/uploads/images/resized/porridge-fruits-rouges.jpg\n", recette);
            Assert.Contains("label: Etape 3\nlabel: Servir avec les fruits rouges et un filet de miel.\n", recette);

            Assert.Contains("label: HIIT\nlabel: 2 séances\n", Serveur.Apres(sortie, "wait 500", 2));
            Assert.Contains("label: Niveau 1 - Séance #1 avec Julie Martin\n", Serveur.Apres(sortie, "tap HIIT"));
            Assert.Contains("label: Durée : 1 min\n", Serveur.Apres(sortie, "tap Niveau 1"));
            // The trailing "(" matches only the start of the video line, whatever follows the URL.
            Assert.Contains("video #Video: " + serveur.Url + "/videos/1/1080.mp4 (", Serveur.Apres(sortie, "wait 1000"));
            // Le cast : la page qui pilote le récepteur, que le relevé de chaque seconde ne fait pas sauter
            var cast = Serveur.Suite(sortie, "answer Salon");
            Assert.StartsWith("== CastPageLS ==", Serveur.Ecrans(cast).Last());
            Assert.Contains("[device] cast Salon: volume 1", cast);   // relevé au moins une fois
            // Exactly one seek over the whole stay on the cast page: the per-second volume reading
            // must not trigger any more.
            Assert.Single(Regex.Matches(cast, "cast Salon: seek "));
            // Le plein écran : la page vidéo, puis le retour à la séance, le chargement refermé
            Assert.StartsWith("== VideoPage ==\nvideo #VideoFS: " + serveur.Url + "/videos/1/1080.mp4 (", Serveur.Apres(sortie, "tap exit-fullscreen.png"));
            // The second "back", after the fullscreen exit; the first one left the cast page.
            var retour = Serveur.Apres(sortie, "back", 2);
            Assert.StartsWith("== MainPageLS ==", retour);
            Assert.Contains("label: Séance terminée\n", retour);
            var badge = Serveur.Apres(sortie, "tap Séance terminée");
            Assert.StartsWith("== BadgePageLS ==", badge);
            Assert.Contains("label #Titre: PREMIER PAS\n", badge);
            // The third "back" leaves the badge page and returns to the main page.
            Assert.StartsWith("== MainPageLS ==", Serveur.Apres(sortie, "back", 3));

            Assert.Contains("label: Plats\nlabel: 5 recettes\n", Serveur.Apres(sortie, "wait 500", 3));
            profil = Serveur.Apres(sortie, "tap tab_profil.png");
            // The totals come from the one completed session; each test uses a new account, so
            // nothing else adds to them.
            Assert.Contains("label: 120\nlabel: calories\nlabel: 1\nlabel: séances\n", profil);
            Assert.Contains("label: Remise en forme express\n", profil);
            Assert.Contains("image: ZENRAREN.Images.Succes.premier_pas.png\n", profil);
        }

        [Fact]
        public void Sur_ordinateur_la_connexion_les_onglets_la_seance_et_ses_commandes_et_la_recette()
        {
            // ▶ starts playback, the two PlayPauseButton taps pause then resume, and ‹ leaves the
            // session page for the list.
            var sortie = Connecte("desktop", "j12-bureau@zen.fr",
                "tap tab_programmes.png\nwait 500\ntap tab_seances.png\nwait 500\ntap HIIT\ntap Niveau 1\ntap ▶\n"
                + "tap PlayPauseButton\ntap PlayPauseButton\ntap Séance terminée\nback\ntap ‹\n"
                + "tap tab_recettes.png\nwait 500\ntap Plats\ntap Salade de lentilles\ntap tab_profil.png\n");

            var ecrans = Serveur.Ecrans(sortie);
            // On desktop the startup message replaces the rotation, and the screen-on request is
            // absent too.
            Assert.Contains("Démarrage de l'application en mode paysage Desktop", sortie);
            Assert.DoesNotContain("[device] rotate", sortie);
            Assert.DoesNotContain("[device] keep screen on", sortie);
            Assert.StartsWith("== LoginPageLS ==", ecrans[1]);
            var profil = Serveur.Apres(sortie, "tap C'est parti !");
            Assert.StartsWith("== MainPageLS ==", profil);
            Assert.DoesNotContain("logo-small.png", profil);

            Assert.Contains("label: Objectif minceur\nlabel: 10 jours\n", Serveur.Apres(sortie, "wait 500"));
            Assert.Contains("label: HIIT\nlabel: 2 séances\n", Serveur.Apres(sortie, "wait 500", 2));
            Assert.Contains("label: Niveau 1 - Séance #1 avec Julie Martin\n", Serveur.Apres(sortie, "tap HIIT"));
            Assert.Contains("label: ▶\n", Serveur.Apres(sortie, "tap Niveau 1"));
            var lecture = Serveur.Apres(sortie, "tap ▶");
            Assert.Contains("video #Video: " + serveur.Url + "/videos/1/1080.mp4 (", lecture);
            Assert.Contains("image #PlayPauseButton: ZENRAREN.Images.Icones.Teleco.cast_pause_icone.png\n", lecture);
            // The cursor value lies in 0–1 and may print with a comma or a dot depending on the
            // culture; the time label is mm:ss against the 01:30 total.
            Assert.Matches("slider #Curseur: 0[.,]\\d+ \\(0-1\\)\nlabel #TempsCurseur: \\d\\d:\\d\\d / 01:30\n", lecture);
            Assert.Contains("label: Séance terminée\n", lecture);
            // A tap while playing pauses, so the icon turns to play; the second tap below restores
            // the pause icon.
            Assert.Contains("image #PlayPauseButton: ZENRAREN.Images.Icones.Teleco.cast_lecture_icone.png\n", Serveur.Apres(sortie, "tap PlayPauseButton"));
            Assert.Contains("image #PlayPauseButton: ZENRAREN.Images.Icones.Teleco.cast_pause_icone.png\n", Serveur.Apres(sortie, "tap PlayPauseButton", 2));
            var badge = Serveur.Apres(sortie, "tap Séance terminée");
            Assert.StartsWith("== BadgePageLS ==", badge);
            Assert.Contains("label #Titre: PREMIER PAS\n", badge);
            // Once the badge page is closed, the session page no longer offers "Séance terminée".
            Assert.DoesNotContain("label: Séance terminée\n", Serveur.Apres(sortie, "back"));
            // Back on the list, the finished session shows its calories followed by the completed
            // icon.
            Assert.Contains("label: 120 Kcal.\nimage: ZENRAREN.Images.Icones.termine.png\n", Serveur.Apres(sortie, "tap ‹"));

            Assert.Contains("label: Plats\nlabel: 5 recettes\n", Serveur.Apres(sortie, "wait 500", 3));
            Assert.Contains("label: Salade de lentilles\nlabel: 240 Kcal.\nlabel: 2 pers.\nlabel: 10 min.\n", Serveur.Apres(sortie, "tap Plats"));
            var recette = Serveur.Apres(sortie, "tap Salade de lentilles");
            Assert.Contains("label: Personnes : 2 pers.\n", recette);
            Assert.Contains("label: Calories\nlabel: 240 kcal\n", recette);
            // Same totals as on tablet: one finished session worth 120 calories on a new account.
            Assert.Contains("label: 120\nlabel: calories\nlabel: 1\nlabel: séances\n", Serveur.Apres(sortie, "tap tab_profil.png"));
        }
    }
}
