// Job 9, séances sur le téléphone (SeancesView, SeancesListeView, SeanceView, VideoPage, CastPage,
// BadgePage) : les types et leurs catégories ; la liste avec ses marques de favori et de séance vue ;
// la page de la séance, ses détails et ses tags ; le favori après confirmation, suivi par la liste ;
// la vidéo demandée au serveur, ses options, le plein écran et le retour ; le cast (la page qui pilote
// le récepteur, ou le message "aucun appareil") ; la fin de séance : marque vue, statistiques du mois,
// badges gagnés montrés l'un après l'autre. Puis les règles : compteurs du mois et de la semaine,
// seuils des badges et catégorie (valeur2), badge jamais donné deux fois, marques de la liste.
// Pour les règles, un test écrit dans preferences.json les compteurs d'un abonné qui aurait déjà fait
// des séances ("<uid>_SeancesDuMois"...), avant de terminer une séance dans l'app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENRAREN.Tests
{
    [Collection("Serveur")]
    public class Job09SeancesTests
    {
        readonly Serveur serveur;

        public Job09SeancesTests(Serveur serveur) { this.serveur = serveur; }

        const string Hiit = "tap tab_seances.png\ntap HIIT\n";
        // Lecture puis fin de la séance ouverte
        const string Termine = "tap cast_lecture_icone.png\ntap Séance terminée\n";

        // Un abonné neuf ; rend son uid
        string Abonne(string email) =>
            Regex.Match(serveur.Compte(email, "secret", "Sportif", "--app", "--subscribed"), @"uid (\d+)").Groups[1].Value;

        // La rangée d'une liste : de son nom jusqu'à la flèche de la rangée suivante ou aux onglets
        static string Rangee(string ecran, string nom) =>
            Regex.Match(ecran, "^label: " + Regex.Escape(nom) + "$.*?(?=fleche\\.png|TabBar)", RegexOptions.Multiline | RegexOptions.Singleline).Value;

        // Les données de l'abonné uid, écrites comme l'app les garde (les dates en DateTime.ToBinary)
        static void Ecrit(string donnees, string uid, params (string cle, object valeur)[] valeurs)
        {
            var prefs = Serveur.Preferences(donnees);
            foreach (var (cle, valeur) in valeurs)
                prefs[uid + "_" + cle] = valeur is DateTime d ? d.ToBinary().ToString(CultureInfo.InvariantCulture) : valeur.ToString();
            Serveur.Preferences(donnees, prefs);
        }

        // La semaine comme l'app la compte (lundi, première semaine complète)
        static int Semaine(DateTime d) => new GregorianCalendar().GetWeekOfYear(d, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);

        // Ce mois-ci, sur le profil : calories puis séances
        static string Mois(int calories, int seances) =>
            "label: " + calories + "\nlabel: calories\nlabel: " + seances + "\nlabel: séances\n";

        [Fact]
        public void Job9_types_categories_liste_page_favori_video_plein_ecran_et_cast()
        {
            var donnees = serveur.NouveauDossier();
            Abonne("j09-parcours@zen.fr");
            var sortie = serveur.Connecte("j09-parcours@zen.fr", donnees,
                "tap tab_seances.png\ntap Renforcement\ntap Cardio\ntap HIIT\ntap Niveau 1 - #1\ntap favori.png\nanswer Oui\n"
                + "tap chevron-gauche.png\ntap Niveau 1 - #1\ntap cast_lecture_icone.png\ntap 3points.png\ntap exit-fullscreen.png\nback\n"
                + "tap cast_lecture_icone.png\ntap 3points.png\ntap cast.png\nanswer Salon\ntap cast_pause_icone.png\n"
                + "tap cast_lecture_icone.png\ntap cast_rembobinage_icone.png\ntap cast_volume_moins.png\ntap cast_unmute_icone.png\nback\n",
                "--cast", "Salon");

            var types = Serveur.Apres(sortie, "tap tab_seances.png");
            Assert.Contains("label: Cardio\nlabel: Renforcement\n", types);
            Assert.Contains("label: HIIT\nlabel: 2 séances\n", types);
            Assert.Contains("label: Cardio boxe\nlabel: 1 séances\n", types);
            var renfo = Serveur.Apres(sortie, "tap Renforcement");
            Assert.Contains("\"Sculpte ton corps en douceur et en profondeur\"", renfo);
            Assert.Contains("label: Pilates\nlabel: 2 séances\n", renfo);
            Assert.DoesNotContain("HIIT", renfo);
            Assert.Contains("label: HIIT\nlabel: 2 séances\n", Serveur.Apres(sortie, "tap Cardio"));

            var liste = Serveur.Apres(sortie, "tap HIIT");
            Assert.Contains("label: Niveau 1 - #1\n    (Julie M.)\nlabel: 1 mn\nlabel: 120 Kcal.\n", liste);
            Assert.Contains("label: Niveau 2 - #2\n    (Karim B.)\nlabel: 2 mn\nlabel: 160 Kcal.\n", liste);
            Assert.DoesNotContain("favori.png", liste);
            Assert.DoesNotContain("termine.png", liste);

            var page = Serveur.Apres(sortie, "tap Niveau 1 - #1");
            foreach (var ligne in new[] { "label: HIIT express #1", "label: Avec Julie Martin",
                "label: Sans matériel\nlabel: Brûle-graisses\nlabel: Express", "label: Durée : 1 min", "label: Niveau : 1",
                "label: Calories : 120 kcal", "label: Matériel : -", "label: Cardio\nlabel: 5/5", "label: Fessiers\nlabel: 3/5",
                "label: Des intervalles courts et intenses pour réveiller tout le corps, sans matériel." })
                Assert.Contains(ligne + "\n", page);
            Assert.Contains("Ajouter cette séance aux favoris ?", Serveur.Apres(sortie, "tap favori.png"));
            liste = Serveur.Apres(sortie, "tap chevron-gauche.png");
            Assert.Contains("favori.png", Rangee(liste, "Niveau 1 - #1"));
            Assert.DoesNotContain("favori.png", Rangee(liste, "Niveau 2 - #2"));

            // La vidéo : le lien demandé au serveur pour cet abonné, le lecteur ouvert dessus
            Assert.Contains("video #Video: " + serveur.Url + "/videos/1/1080.mp4 (", Serveur.Apres(sortie, "tap cast_lecture_icone.png"));
            Assert.Contains("/ 01:30)", Serveur.Apres(sortie, "tap cast_lecture_icone.png"));
            var options = Serveur.Apres(sortie, "tap 3points.png");
            Assert.Contains("exit-fullscreen.png", options);
            Assert.Contains("cast.png", options);
            var pleinEcran = Serveur.Suite(sortie, "tap exit-fullscreen.png");
            Assert.Contains("[device] rotate to landscape", pleinEcran);
            Assert.StartsWith("== VideoPage ==\nvideo #VideoFS: " + serveur.Url + "/videos/1/1080.mp4 (", Serveur.Ecrans(pleinEcran).Last());
            var retour = Serveur.Suite(sortie, "back");
            Assert.Contains("[device] rotate to portrait", retour);
            Assert.StartsWith("== MainPage ==", Serveur.Ecrans(retour).Last());
            Assert.Contains("label: HIIT express #1\n", Serveur.Ecrans(retour).Last());
            Assert.Contains("video #Video: ", Serveur.Apres(sortie, "tap cast_lecture_icone.png", 2));
            Assert.DoesNotContain("activity #SpinningIndicator", Serveur.Apres(sortie, "tap cast_lecture_icone.png", 2));

            // Le cast : le récepteur choisi, puis la page qui le pilote
            Assert.Contains("sheet: Caster la vidéo vers\n    [Salon] [Annuler]", Serveur.Apres(sortie, "tap cast.png"));
            var cast = Serveur.Suite(sortie, "answer Salon");
            Assert.Contains("[device] cast Salon: load " + serveur.Url + "/videos/1/hls.m3u8 (90 s), playing", cast);
            Assert.Contains("[device] cast Salon: seek ", cast);
            Assert.Single(Regex.Matches(cast, "cast Salon: seek "));   // le relevé de chaque seconde ne relance pas la lecture
            Assert.Contains("label #Titre: HIIT express #1\n", Serveur.Ecrans(cast).Last());
            Assert.Contains("label #DureeVideo: Durée: 01:30\n", Serveur.Ecrans(cast).Last());
            Assert.Contains("[device] cast Salon: pause", Serveur.Suite(sortie, "tap cast_pause_icone.png"));
            Assert.Contains("image #PlayPause: ZENRAREN.Images.Icones.Teleco.cast_lecture_icone.png", Serveur.Apres(sortie, "tap cast_pause_icone.png"));
            Assert.Contains("[device] cast Salon: play", Serveur.Suite(sortie, "tap cast_lecture_icone.png", 3));
            Assert.Contains("[device] cast Salon: seek 0\n", Serveur.Suite(sortie, "tap cast_rembobinage_icone.png"));
            Assert.Contains("[device] cast Salon: set volume 0.99", Serveur.Suite(sortie, "tap cast_volume_moins.png"));
            Assert.Contains("[device] cast Salon: mute", Serveur.Suite(sortie, "tap cast_unmute_icone.png"));
            Assert.Contains("image #Volume: ZENRAREN.Images.Icones.Teleco.cast_mute_icone.png", Serveur.Apres(sortie, "tap cast_unmute_icone.png"));
            retour = Serveur.Suite(sortie, "back", 2);
            Assert.Contains("[device] cast Salon: stop", retour);
            Assert.Contains("label: HIIT express #1\n", Serveur.Ecrans(retour).Last());
        }

        [Fact]
        public void Job9_fin_de_seance_badge_marque_vue_et_statistiques_du_mois()
        {
            var donnees = serveur.NouveauDossier();
            Abonne("j09-fin@zen.fr");
            var sortie = serveur.Connecte("j09-fin@zen.fr", donnees,
                Hiit + "tap Niveau 2 - #2\n" + Termine + "tap Titre\ntap chevron-gauche.png\ntap tab_profil.png\n");

            Assert.Contains("label: Séance terminée\n", Serveur.Apres(sortie, "tap cast_lecture_icone.png"));
            var badge = Serveur.Apres(sortie, "tap Séance terminée");
            Assert.StartsWith("== BadgePage ==", badge);
            Assert.Contains("label #Titre: PREMIER PAS\nlabel #Descriptif: Tu as terminé ta première séance.\n", badge);
            Assert.Contains("image #ImageBadge: ZENRAREN.Images.Succes.premier_pas.png\n", badge);
            var page = Serveur.Apres(sortie, "tap Titre");
            Assert.Contains("label: HIIT express #2\n", page);
            Assert.DoesNotContain("Séance terminée", page);
            var liste = Serveur.Apres(sortie, "tap chevron-gauche.png");
            Assert.Contains("termine.png", Rangee(liste, "Niveau 2 - #2"));
            Assert.DoesNotContain("termine.png", Rangee(liste, "Niveau 1 - #1"));
            var profil = Serveur.Apres(sortie, "tap tab_profil.png");
            Assert.Contains(Mois(160, 1), profil);
            Assert.Contains("image: ZENRAREN.Images.Succes.premier_pas.png\n", profil);
            Assert.DoesNotContain("Aucun badge", profil);
        }

        [Fact]
        public void Seuils_atteints_badges_l_un_apres_l_autre_par_categorie_et_jamais_deux_fois()
        {
            // 59 min, 900 kcal, 9 séances ce mois-ci, 3 séances HIIT (catégorie 1) et 4 de Cardio boxe
            // (catégorie 2), deux catégories vues, "Premier pas" et "Régulier" déjà gagnés
            var donnees = serveur.NouveauDossier();
            var uid = Abonne("j09-seuils@zen.fr");
            Ecrit(donnees, uid, ("TotalMinutesFitness", 59), ("TotalCalories", 900), ("SeancesDuMois", 9), ("CaloriesDuMois", 1000),
                ("DateDerniereSeance", DateTime.Now), ("SeancesCategorie1", 3), ("SeancesCategorie2", 4),
                ("CategoriesSeancesVues", "2,3"), ("Badges", ",1,9"));
            var sortie = serveur.Connecte("j09-seuils@zen.fr", donnees, Hiit + "tap Niveau 1 - #1\n" + Termine
                + "tap Titre\ntap Titre\ntap Titre\ntap Titre\ntap chevron-gauche.png\ntap chevron-gauche.png\ntap Cardio boxe\n"
                + "tap Niveau 2 - #1\n" + Termine + "tap Titre\ntap chevron-gauche.png\ntap Niveau 2 - #1\n" + Termine + "tap tab_profil.png\n");

            // HIIT : 1 h, 1 020 kcal, 10 séances du mois, 3 catégories ; la 4e séance HIIT ne fait pas
            // "Spécialiste" (5 d'une même catégorie), même avec les 4 de Cardio boxe
            var titres = new[] { "PREMIÈRE HEURE", "BRÛLEUR", "MOIS ACTIF", "CURIEUX" };
            Assert.Contains("label #Titre: " + titres[0] + "\n", Serveur.Apres(sortie, "tap Séance terminée"));
            for (int i = 1; i < titres.Length; i++)
                Assert.Contains("label #Titre: " + titres[i] + "\n", Serveur.Apres(sortie, "tap Titre", i));
            Assert.StartsWith("== MainPage ==", Serveur.Apres(sortie, "tap Titre", 4));
            Assert.Contains("Badge Premier pas déjà acquis", Serveur.Suite(sortie, "tap Séance terminée"));
            Assert.DoesNotContain("Spécialiste", Serveur.Suite(sortie, "tap Séance terminée"));

            // Cardio boxe, la 5e de sa catégorie : "Spécialiste" seul, les autres déjà gagnés
            var fin = Serveur.Suite(sortie, "tap Séance terminée", 2);
            Assert.Contains("label #Titre: SPÉCIALISTE\n", Serveur.Ecrans(fin).Last());
            Assert.Single(Regex.Matches(fin, "Badge débloqué"));
            Assert.Contains("Badge Brûleur déjà acquis", fin);
            // La même séance ouverte à nouveau et terminée (3e de la semaine) : aucun badge
            fin = Serveur.Suite(sortie, "tap Séance terminée", 3);
            Assert.Contains("Badge Régulier déjà acquis", fin);
            Assert.DoesNotContain("Badge débloqué", fin);
            Assert.DoesNotContain("BadgePage", fin);

            var profil = Serveur.Apres(sortie, "tap tab_profil.png");
            Assert.Contains(Mois(1000 + 120 + 140 + 140, 12), profil);
            foreach (var image in new[] { "premier_pas", "semaine_3", "heures_1", "calories_1000", "mois_10", "curieux", "categorie_5" })
                Assert.Single(Regex.Matches(profil, "image: ZENRAREN.Images.Succes." + image + ".png\n"));
            Assert.Equal(",1,9,4,7,11,2,13", Serveur.Preferences(donnees)[uid + "_Badges"]);
        }

        [Fact]
        public void Compteurs_du_mois_et_de_la_semaine_repartent_a_zero_au_changement()
        {
            // La dernière séance date du mois dernier (9 séances, 999 kcal) ; cette semaine, déjà 2
            var donnees = serveur.NouveauDossier();
            var uid = Abonne("j09-compteurs@zen.fr");
            var maintenant = DateTime.Now;
            Ecrit(donnees, uid, ("SeancesDuMois", 9), ("CaloriesDuMois", 999), ("DateDerniereSeance", maintenant.AddMonths(-1)),
                ("DerniereSemaineSeance", Semaine(maintenant)), ("TotalSeancesSemaine", 2), ("Badges", ",1"));
            var sortie = serveur.Connecte("j09-compteurs@zen.fr", donnees, Hiit + "tap Niveau 1 - #1\n" + Termine + "tap Titre\ntap tab_profil.png\n");

            // 3e séance de la semaine : "Régulier" ; le mois repart de cette séance, sans "Mois actif"
            Assert.Contains("label #Titre: RÉGULIER\n", Serveur.Apres(sortie, "tap Séance terminée"));
            Assert.DoesNotContain("Mois actif", sortie);
            Assert.Contains(Mois(120, 1), Serveur.Apres(sortie, "tap tab_profil.png"));
            Assert.Equal("3", Serveur.Preferences(donnees)[uid + "_TotalSeancesSemaine"]);

            // Une autre semaine avec 4 séances : la suivante repart à 1, sans "Infatigable" ; le mois
            // continue
            Ecrit(donnees, uid, ("DerniereSemaineSeance", Semaine(maintenant) - 1), ("TotalSeancesSemaine", 4));
            sortie = serveur.Connecte("j09-compteurs@zen.fr", donnees, Hiit + "tap Niveau 2 - #2\n" + Termine + "tap tab_profil.png\n");
            Assert.DoesNotContain("Badge débloqué", sortie);
            Assert.Contains(Mois(280, 2), Serveur.Apres(sortie, "tap tab_profil.png"));
            Assert.Equal("1", Serveur.Preferences(donnees)[uid + "_TotalSeancesSemaine"]);
            Assert.Equal(Semaine(maintenant).ToString(), Serveur.Preferences(donnees)[uid + "_DerniereSemaineSeance"]);
        }

        [Fact]
        public void Sans_recepteur_le_message_et_les_marques_de_la_liste_suivent_favori_et_seance_vue()
        {
            var donnees = serveur.NouveauDossier();
            Abonne("j09-marques@zen.fr");
            var sortie = serveur.Connecte("j09-marques@zen.fr", donnees, Hiit
                + "tap Niveau 1 - #1\ntap favori.png\nanswer Non\ntap chevron-gauche.png\n"
                + "tap Niveau 1 - #1\ntap favori.png\nanswer Oui\ntap favori.png\nanswer Oui\ntap chevron-gauche.png\n"
                + "tap Niveau 2 - #2\ntap favori.png\nanswer Oui\n" + Termine + "tap Titre\ntap 3points.png\ntap cast.png\nanswer OK\n"
                + "tap chevron-gauche.png\ntap chevron-gauche.png\ntap HIIT\ntap Niveau 1 - #1\n" + Termine + "tap chevron-gauche.png\n"
                + "tap Niveau 2 - #2\ntap favori.png\nanswer Oui\ntap chevron-gauche.png\n");

            // Non : rien ne change ; ajouté puis retiré, une séance jamais vue n'a aucune marque
            Assert.DoesNotContain("favori.png", Rangee(Serveur.Apres(sortie, "tap chevron-gauche.png"), "Niveau 1 - #1"));
            Assert.Contains("Retirer cette séance des favoris ?", Serveur.Apres(sortie, "tap favori.png", 3));
            var liste = Serveur.Apres(sortie, "tap chevron-gauche.png", 2);
            Assert.DoesNotContain("favori.png", Rangee(liste, "Niveau 1 - #1"));
            Assert.DoesNotContain("termine.png", Rangee(liste, "Niveau 1 - #1"));

            // Sans récepteur Chromecast : le message, et la vidéo continue
            var cast = Serveur.Suite(sortie, "tap cast.png");
            Assert.Contains("[device] cast search: 0 receiver(s)", cast);
            Assert.Contains("alert: Information\n    Aucun appareil compatible Chromecast n'a été trouvé sur votre réseau Wifi.", cast);
            Assert.Contains("video #Video: ", Serveur.Apres(sortie, "answer OK"));

            // Une favorite terminée n'est marquée que favorite ; une autre terminée (la liste rouverte,
            // la favorite en dernier) est vue ; la favorite retirée des favoris est vue
            liste = Serveur.Apres(sortie, "tap chevron-gauche.png", 3);
            Assert.Contains("favori.png", Rangee(liste, "Niveau 2 - #2"));
            Assert.DoesNotContain("termine.png", Rangee(liste, "Niveau 2 - #2"));
            Assert.Contains("termine.png", Rangee(Serveur.Apres(sortie, "tap chevron-gauche.png", 5), "Niveau 1 - #1"));
            liste = Serveur.Apres(sortie, "tap chevron-gauche.png", 6);
            Assert.DoesNotContain("favori.png", Rangee(liste, "Niveau 2 - #2"));
            Assert.Contains("termine.png", Rangee(liste, "Niveau 2 - #2"));
        }
    }
}
