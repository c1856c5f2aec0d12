// Jobs 7, 8 et 11 sur le téléphone : programmes (ProgrammesView, ProgrammeStartView, ProgrammeView),
// liste de courses (ShoppingPage, depuis la page de départ du programme), badges d'un programme
// terminé. Puis les règles : progression et jours restants, jours et regroupement de la liste de
// courses, programme terminé compté une fois.
// Les jours d'un programme ne passent qu'avec la date : le téléphone stand-in n'a pas d'horloge à
// régler, alors entre deux démarrages un test recule de N jours les deux dates que l'app a elle-même
// écrites en démarrant le programme ("<uid>_ProgrammeDateDemarrage" et "_ProgrammeDateFin" de
// preferences.json), comme si le programme avait été commencé N jours plus tôt. Rien d'autre.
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
    /// <summary>
    /// xUnit never runs test classes of the same named collection in parallel. Every test here
    /// writes accounts, phone folders and mails through the one Serveur, so they run one at a time.
    /// </summary>
    [Collection("Serveur")]
    public class Job07ProgrammesTests
    {
        /// <summary>
        /// Every test here goes through this object: it creates accounts and phone folders, runs
        /// the app, and gives the path of the outbox that Mails reads.
        /// </summary>
        readonly Serveur serveur;

        public Job07ProgrammesTests(Serveur serveur) { this.serveur = serveur; }

        /// <summary>
        /// Script that starts the first programme. Tests find the day screen it leads to with
        /// Apres(sortie, "wait 1000"). Where a second wait is needed, they write "wait 1001" so
        /// that command text is distinct and its first occurrence is enough.
        /// </summary>
        const string Demarre = "tap tab_programmes.png\ntap Remise en forme express\ntap Commencer\nwait 1000\n";

        // Un abonné neuf et le dossier de son téléphone
        string Abonne(string email)
        {
            // The account is created first. The returned folder starts empty, and the phone only
            // becomes tied to the account when Connecte is given the same email.
            serveur.Compte(email, "secret", "Sportif", "--app", "--subscribed");
            return serveur.NouveauDossier();
        }

        // Le premier écran imprimé après la n-ième fois que la commande a été passée
        static string Apres(string sortie, string commande, int fois = 1) => Serveur.Ecrans(Serveur.Suite(sortie, commande, fois))[0];

        /// <summary>
        /// Keys are stored as "&lt;uid&gt;_&lt;name&gt;", so matching the end finds the key without
        /// knowing the uid. Single throws if no key or more than one key ends that way, for example
        /// if two accounts had used the same folder.
        /// </summary>
        static string Preference(string donnees, string cle) =>
            Serveur.Preferences(donnees).Single(p => p.Key.EndsWith("_" + cle)).Value;

        /// <summary>
        /// The app stores dates as DateTime.ToBinary longs written as text, and FromBinary turns
        /// them back into dates. DateTime equality compares ticks only, so a start written at
        /// midnight today equals DateTime.Today whatever its Kind.
        /// </summary>
        static DateTime Date(string donnees, string cle) => DateTime.FromBinary(long.Parse(Preference(donnees, cle)));

        // Le programme en cours recule de n jours (voir en tête)
        static void Recule(string donnees, int jours)
        {
            // Reads the whole preference dictionary, changes the two date entries and writes all
            // of it back, so every other key is kept as it was.
            var prefs = Serveur.Preferences(donnees);
            // ToList copies the matching keys first, because assigning to the dictionary while
            // enumerating Keys would throw. For example, a programme started today with end
            // today+6 becomes, after Recule(6), start today-6 and end today: day 7 of 7.
            foreach (var cle in prefs.Keys.Where(k => k.EndsWith("_ProgrammeDateDemarrage") || k.EndsWith("_ProgrammeDateFin")).ToList())
                prefs[cle] = DateTime.FromBinary(long.Parse(prefs[cle])).AddDays(-jours).ToBinary().ToString(CultureInfo.InvariantCulture);
            Serveur.Preferences(donnees, prefs);
        }

        // Les mails de la boîte d'envoi du serveur adressés à cet email, dans l'ordre d'envoi
        List<string> Mails(string email)
        {
            // The outbox sits in the server's data folder. A missing folder means nothing was
            // sent, so the result is an empty list rather than an exception.
            var boite = Path.Combine(serveur.Donnees, "outbox");
            // Files are sorted by path, and the tests take that as send order (mails[0], then
            // mails[1]). A mail is kept only if its first line is exactly "To: <email>", so a mail
            // to "pas-une-adresse" never counts for another address.
            return !Directory.Exists(boite) ? new List<string>() : Directory.GetFiles(boite).OrderBy(f => f)
                .Select(File.ReadAllText).Where(m => m.StartsWith("To: " + email + "\n")).ToList();
        }

        /// <summary>
        /// Counts non-overlapping literal occurrences. Escape keeps characters such as "&lt;", "."
        /// or "%" from acting as regex syntax.
        /// </summary>
        static int Nombre(string texte, string morceau) => Regex.Matches(texte, Regex.Escape(morceau)).Count;

        /// <summary>
        /// One session covers the list, the start, day navigation, a recipe, Continuer, and a
        /// refused switch to a second programme. Each screen is picked from the single output by
        /// the command that precedes it.
        /// </summary>
        [Fact]
        public void Job7_la_liste_demarrer_le_jour_et_ses_voisins_seance_et_recette_continuer_et_Non_ne_change_rien()
        {
            var donnees = Abonne("j07-prog@zen.fr");
            var sortie = serveur.Connecte("j07-prog@zen.fr", donnees, Demarre
                + "tap >\ntap < #2\ntap Poulet rôti et quinoa\n"
                + "tap tab_programmes.png\ntap Remise en forme express\ntap Continuer\nwait 1001\ntap HIIT express\n"
                + "tap tab_programmes.png\ntap Objectif minceur\ntap Commencer\nanswer Non\ntap tab_profil.png\n");
            // Day names and months are checked in French whatever the test machine's culture. The
            // numeric dates use the current culture's calendar with an explicit pattern.
            var fr = CultureInfo.GetCultureInfo("fr-FR");
            var aujourdhui = DateTime.Today;

            var liste = Apres(sortie, "tap tab_programmes.png");
            Assert.Contains("label: Tous nos programmes\n", liste);
            Assert.Contains("label: Remise en forme express\nlabel: 7 jours\n", liste);
            Assert.Contains("label: Objectif minceur\nlabel: 10 jours\n", liste);
            Assert.DoesNotContain("En cours", liste);
            var depart = Apres(sortie, "tap Remise en forme express");
            Assert.Contains("label: 7 jours\nlabel: Commencer\n", depart);
            Assert.DoesNotContain("Continuer", depart);

            var jour = Apres(sortie, "wait 1000");
            // A 7-day programme started today runs from today to today+6, and both dates are shown
            // on the first day.
            Assert.Contains("label: " + aujourdhui.ToString("dd/MM/yyyy") + "\nlabel: " + aujourdhui.AddDays(6).ToString("dd/MM/yyyy") + "\n", jour);
            Assert.Contains("label: Jour 1\nlabel: " + aujourdhui.ToString("dddd d MMMM", fr) + "\nbutton: >\n", jour);
            // On day 1, the only "<" button is the back button.
            Assert.Equal(1, Nombre(jour, "button: <"));   // le retour seul : pas de jour avant le premier
            Assert.Contains("label: HIIT express #1 avec Julie M. (1 min)\nlabel: Porridge aux fruits rouges\nlabel: Salade de lentilles\n"
                + "label: Poulet rôti et quinoa\nlabel: Energy balls dattes-amandes\nlabel: Velouté de courgettes\nlabel: Saumon vapeur et brocolis\n", jour);
            // ">" moves one day forward, to today+1. Day 2 then starts with another session.
            Assert.Contains("label: Jour 2\nlabel: " + aujourdhui.AddDays(1).ToString("dddd d MMMM", fr) + "\nbutton: >\nlabel: Abdos-fessiers #1", Apres(sortie, "tap >"));
            // Two "<" buttons are now on screen (back and previous day), so "#2" targets the
            // previous-day one and returns to Jour 1.
            Assert.Contains("label: Jour 1\n", Apres(sortie, "tap < #2"));
            Assert.Contains("label: Blanc de poulet\n", Apres(sortie, "tap Poulet rôti et quinoa"));

            liste = Apres(sortie, "tap tab_programmes.png", 2);
            // Progress is 1 day done out of 7: 1/7 = 14.28, shown as 14%. The days left are from
            // tomorrow to today+6: 6.
            Assert.Contains("label: Remise en forme express\nlabel: En cours\nimage: ZENRAREN.Images.Icones.marque.png\nlabel: 14%\nlabel: 6 jours\nlabel: Tous nos programmes\n", liste);
            // The programme in progress is shown once, at the top, and not again under "Tous nos
            // programmes".
            Assert.Equal(1, Nombre(liste, "Remise en forme express"));
            Assert.Contains("label: Continuer\nlabel: Liste de courses\n", Apres(sortie, "tap Remise en forme express", 2));
            Assert.Contains("label: Jour 1\n", Apres(sortie, "wait 1001"));
            Assert.Contains("label: HIIT express #1\n", Apres(sortie, "tap HIIT express"));

            // Commencer on another programme while one is in progress asks first, naming the
            // programme that would be dropped.
            Assert.Contains("Souhaitez-vous abandonner\n    * Remise en forme express", Apres(sortie, "tap Commencer", 2));
            var apresNon = Apres(sortie, "answer Non");
            Assert.Contains("label: Objectif minceur\nlabel: 10 jours\nlabel: Commencer\n", apresNon);
            Assert.DoesNotContain("alert:", apresNon);
            Assert.Contains("label: Mon programme\nlabel: Remise en forme express\n", Apres(sortie, "tap tab_profil.png"));
            // After "Non", the first programme is still the one in progress and its dates are
            // unchanged.
            Assert.Equal("1", Preference(donnees, "ProgrammeEnCours"));
            Assert.Equal(aujourdhui, Date(donnees, "ProgrammeDateDemarrage"));
            Assert.Equal(aujourdhui.AddDays(6), Date(donnees, "ProgrammeDateFin"));
        }

        /// <summary>
        /// Started today, so "Pour 3 jours" covers days 1 to 3. Ingredients of day 4 must be
        /// absent.
        /// </summary>
        [Fact]
        public void Job8_la_liste_de_courses_de_3_jours_part_par_le_serveur()
        {
            var sortie = serveur.Connecte("j08-courses@zen.fr", Abonne("j08-courses@zen.fr"),
                Demarre + "back\ntap Liste de courses\ntap Pour 3 jours\ntap Envoyer\nanswer Fermer\n");

            Assert.Contains("entry: j08-courses@zen.fr\n", Apres(sortie, "tap Liste de courses"));
            Assert.Contains("alert: Email envoyé !\n    La liste de courses a été envoyée avec succès à l'adresse email j08-courses@zen.fr.", Apres(sortie, "tap Envoyer"));
            // Closing the confirmation leaves the app on MainPage.
            Assert.StartsWith("== MainPage ==", Serveur.Ecrans(sortie).Last());
            // Assert.Single fails if the mail was not sent, or sent twice, and otherwise returns
            // it.
            var mail = Assert.Single(Mails("j08-courses@zen.fr"));
            Assert.Contains("Programme Remise en forme express - jours 1 à 3\n", mail);
            Assert.Contains("\n\nPommes\n- 4 pommes pour Compote pomme-cannelle\n\n", mail);          // jour 2
            Assert.Contains("\n\nLentilles vertes\n- 250 g pour Salade de lentilles\n\n", mail);         // jour 1
            Assert.DoesNotContain("Chocolat", mail);                                                    // jour 4
        }

        // L'envoi de la liste ne reçoit aucune réponse : l'app le dit
        [Fact]
        public void Sans_reponse_du_serveur_la_liste_de_courses_dit_le_probleme()
        {
            // The app is given the address from Panne as its server, and Panne names the
            // shopping-list mail endpoint. The alert after Envoyer is the server error, not an
            // address check.
            var sortie = serveur.Connecte("j08-panne@zen.fr", Abonne("j08-panne@zen.fr"), Demarre + "back\ntap Liste de courses\ntap Envoyer\nanswer Fermer\n",
                "--server", serveur.Panne(0, "/app/gestion/helpers/app_shoppinglist_mail.php"));
            Assert.Contains("alert: Problème !\n    Un problème est survenu lors de l'accès à notre serveur.", Apres(sortie, "tap Envoyer"));
        }

        [Fact]
        public void Job11_le_dernier_jour_Continuer_termine_le_programme_montre_le_badge_puis_le_jour()
        {
            // Two sessions share one folder: the first starts the programme, then Recule(6) moves
            // it to its last day before the second.
            var donnees = Abonne("j11-fin@zen.fr");
            serveur.Connecte("j11-fin@zen.fr", donnees, Demarre);
            Recule(donnees, 6);
            var sortie = serveur.Connecte("j11-fin@zen.fr", donnees,
                "tap tab_programmes.png\ntap Remise en forme express\ntap Continuer\nback\nwait 1000\ntap tab_profil.png\n");

            // On the last day progress is 7/7 = 100%, with no day left, shown in the singular.
            Assert.Contains("label: 100%\nlabel: 0 jour\n", Apres(sortie, "tap tab_programmes.png"));
            // Continuer on a finished programme shows the badge page first. The day screen only
            // follows later, in the output after "wait 1000".
            var badge = Apres(sortie, "tap Continuer");
            Assert.StartsWith("== BadgePage ==", badge);
            Assert.Contains("label #Titre: PREMIER PROGRAMME\nlabel #Descriptif: Tu as terminé ton premier programme.\n", badge);
            var jour = Apres(sortie, "wait 1000");
            Assert.Contains("label: Jour 7\nlabel: " + DateTime.Today.ToString("dddd d MMMM", CultureInfo.GetCultureInfo("fr-FR")) + "\n", jour);
            // Day 7 is the last, so there is no ">" to a next day.
            Assert.DoesNotContain("button: >", jour);                                                  // pas de jour après le dernier
            Assert.Contains("label: Mes badges\nimage: ZENRAREN.Images.Succes.programme_1.png\n", Apres(sortie, "tap tab_profil.png"));
            // Finished programme ids are stored comma-prefixed. Here it holds only programme 1.
            Assert.Equal(",1", Preference(donnees, "ProgrammesTerminesId"));
            Assert.Equal(",15", Preference(donnees, "Badges"));
        }

        [Fact]
        public void La_progression_compte_le_jour_de_depart_et_un_programme_fini_laisse_la_place_sans_question()
        {
            // Recule(3) gives start today-3 and end today+3. The start day counts as done, so 4/7
            // = 57.1 shows as 57%, with 3 days left.
            var donnees = Abonne("j07-progression@zen.fr");
            serveur.Connecte("j07-progression@zen.fr", donnees, Demarre);
            Recule(donnees, 3);                                                                         // jour 4 sur 7
            var sortie = serveur.Connecte("j07-progression@zen.fr", donnees, "tap tab_programmes.png\ntap Remise en forme express\n");
            Assert.Contains("label: 57%\nlabel: 3 jours\n", Apres(sortie, "tap tab_programmes.png"));
            Assert.Contains("label: 57%\nlabel: 3 jours\nlabel: Continuer\n", Apres(sortie, "tap Remise en forme express"));

            // Five more days back gives start today-8 and end today-2, so the programme ended two
            // days ago. It is no longer in progress, and Commencer asks nothing.
            Recule(donnees, 5);                                                                         // fini depuis deux jours
            sortie = serveur.Connecte("j07-progression@zen.fr", donnees,
                "tap tab_programmes.png\ntap Remise en forme express\ntap Commencer\nwait 1000\n");
            var liste = Apres(sortie, "tap tab_programmes.png");
            Assert.DoesNotContain("En cours", liste);
            // With nothing in progress, the programme appears only in the full list, with its
            // image, under the heading.
            Assert.Contains("label: Tous nos programmes\nimage: https://www.vitalis.example/app/gestion/assets/uploads/images/resized/programme-remise-en-forme.jpg\n"
                + "label: Remise en forme express\nlabel: 7 jours\n", liste);
            Assert.Contains("label: Commencer\n", Apres(sortie, "tap Remise en forme express"));
            Assert.DoesNotContain("alert:", Apres(sortie, "tap Commencer"));
            Assert.Contains("label: Jour 1\n", Apres(sortie, "wait 1000"));
            // Starting again writes a new start date of today in place of the old one.
            Assert.Equal(DateTime.Today, Date(donnees, "ProgrammeDateDemarrage"));
        }

        [Fact]
        public void La_liste_de_courses_part_du_jour_courant_regroupe_par_nom_et_refuse_une_adresse_vide_ou_invalide()
        {
            // The entry starts filled with the account email. Only after the invalid address and
            // then an empty one both fail does the test check that no mail went to either address.
            var donnees = Abonne("j08-regles@zen.fr");
            // L'entrée de l'adresse n'a ni nom ni indication : on la vise par le texte qu'elle montre
            var sortie = serveur.Connecte("j08-regles@zen.fr", donnees, Demarre + "back\ntap Liste de courses\n"
                + "type j08-regles@zen.fr pas-une-adresse\ntap Envoyer\nanswer Fermer\ntype pas-une-adresse\ntap Envoyer\nanswer Fermer\n");
            Assert.Contains("alert: Problème !\n    L'email renseigné n'est pas valide.\n", Apres(sortie, "tap Envoyer"));
            // The second alert is the one for an empty address, so after the second type command
            // the entry holds no text.
            Assert.Contains("alert: Problème !\n    Aucun adresse mail n'a été renseignée.\n", Apres(sortie, "tap Envoyer", 2));
            Assert.Empty(Mails("j08-regles@zen.fr"));
            Assert.Empty(Mails("pas-une-adresse"));

            // Total shift is now 5 days: start today-5, so today is day 6 of 7.
            Recule(donnees, 5);                                                                         // jour 6 sur 7
            serveur.Connecte("j08-regles@zen.fr", donnees, "tap tab_programmes.png\ntap Remise en forme express\n"
                + "tap Liste de courses\ntap Pour 7 jours\ntap Envoyer\nanswer Fermer\ntap Liste de courses\ntap Envoyer\nanswer Fermer\n");
            var mails = Mails("j08-regles@zen.fr");
            Assert.Equal(2, mails.Count);

            // 7 jours demandés au jour 6 : les jours 6 et 7 seulement, chaque ingrédient sous un seul titre
            Assert.Contains("Programme Remise en forme express - jours 6 à 12\n", mails[0]);
            Assert.Contains("\n\nChocolat noir 70 %\n- 100 g pour Mousse au chocolat légère\n\n", mails[0]);   // jour 7
            Assert.Contains("\n\nPain complet\n- 2 tranches en complément de repas\n\n", mails[0]);
            Assert.DoesNotContain("Fruits rouges", mails[0]);                                                   // jours 1, 3, 5
            Assert.DoesNotContain("Pommes", mails[0]);                                                          // jours 2, 4, 5
            // Captures every "- " line that directly follows the "Huile d'olive" heading, up to
            // the first line without that prefix.
            var huile = Regex.Match(mails[0], @"\n\nHuile d'olive\n((- .*\n)*)").Groups[1].Value;
            // The ingredient appears under one heading only, even though several recipes use it.
            Assert.Equal(1, Nombre(mails[0], "\nHuile d'olive\n"));
            foreach (var recette in new[] { "Salade de lentilles", "Poulet rôti et quinoa", "Wok de tofu aux légumes", "Houmous et bâtonnets de légumes", "Velouté de courgettes" })
                Assert.Contains(" pour " + recette + "\n", huile);
            // Five lines, one for each recipe above.
            Assert.Equal(5, Nombre(huile, "- "));

            // Le choix par défaut, aujourd'hui seulement : le jour 6
            Assert.Matches(@"Programme Remise en forme express -\s+jour 6\n", mails[1]);
            Assert.Contains("\n\nYaourt grec\n- 150 g pour Yaourt grec et noix", mails[1]);
            Assert.DoesNotContain("Chocolat", mails[1]);
        }

        [Fact]
        public void Un_programme_termine_ne_compte_qu_une_fois_et_un_badge_acquis_ne_revient_pas()
        {
            var donnees = Abonne("j11-regles@zen.fr");
            serveur.Connecte("j11-regles@zen.fr", donnees, Demarre);
            // After Recule(6) the first programme is on its last day, so the first Continuer
            // finishes it.
            Recule(donnees, 6);
            var sortie = serveur.Connecte("j11-regles@zen.fr", donnees, "tap tab_programmes.png\ntap Remise en forme express\ntap Continuer\nback\n"
                + "tap tab_programmes.png\ntap Remise en forme express\ntap Continuer\nwait 1001\n"
                + "tap tab_programmes.png\ntap Objectif minceur\ntap Commencer\nanswer Oui\nwait 1000\n");
            // Only the first Continuer shows the badge. A second Continuer on the same last day
            // goes to the day screen.
            Assert.StartsWith("== BadgePage ==", Apres(sortie, "tap Continuer"));
            // Continuer une seconde fois le dernier jour : le jour, sans badge ni nouveau compte
            Assert.Contains("label: Jour 7\n", Apres(sortie, "wait 1001"));
            // Counted over the whole output, so a second unlock anywhere would fail the test.
            Assert.Equal(1, Nombre(sortie, "Badge débloqué"));
            Assert.Equal(",1", Preference(donnees, "ProgrammesTerminesId"));

            // Le second programme terminé fait 2 : le badge du premier est déjà acquis, aucun n'est montré
            Recule(donnees, 9);
            sortie = serveur.Connecte("j11-regles@zen.fr", donnees, "tap tab_programmes.png\ntap Objectif minceur\ntap Continuer\nwait 1000\n");
            Assert.Contains("label: 100%\nlabel: 0 jour\nlabel: Continuer\n", Apres(sortie, "tap Objectif minceur"));
            Assert.Contains("Badge Premier programme déjà acquis", sortie);
            Assert.DoesNotContain("== BadgePage ==", sortie);
            Assert.Contains("label: Jour 10\n", Apres(sortie, "wait 1000"));
            // The second finished programme is appended after the first.
            Assert.Equal(",1,2", Preference(donnees, "ProgrammesTerminesId"));
            // The badge list stays the same, because the only badge involved was already earned.
            Assert.Equal(",15", Preference(donnees, "Badges"));
        }
    }
}
