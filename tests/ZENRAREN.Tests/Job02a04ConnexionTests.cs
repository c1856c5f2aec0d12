// Jobs 2 à 4 sur le téléphone : connexion (LoginPage, LoginViewModel) d'un membre de club et d'un
// abonné de l'app, "Se souvenir" puis un redémarrage, les erreurs de connexion ; mot de passe oublié
// (la feuille d'actions ouvre l'URL de la réponse) ; infos (InfoPage, MisesEnGardePage, liens, mails).
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENRAREN.Tests
{
    /// <summary>
    /// Shares the Serveur fixture with the other classes of the collection; each test creates its
    /// own accounts under distinct emails, so they do not collide.
    /// </summary>
    [Collection("Serveur")]
    public class Job02a04ConnexionTests
    {
        readonly Serveur serveur;

        public Job02a04ConnexionTests(Serveur serveur) { this.serveur = serveur; }

        [Fact]
        public void Club_et_abonne_arrivent_au_premier_onglet_et_Se_souvenir_remplit_le_formulaire_au_demarrage_suivant()
        {
            // One club member and one subscribed app user; both must reach MainPage with the same
            // login form.
            serveur.Compte("j02-club@zen.fr", "secret", "JEAN CLUB", "--club");
            serveur.Compte("j02-app@zen.fr", "secret", "Appli", "--app", "--subscribed");

            // Connexion builds the input lines for typing the email and password and tapping the
            // login button.
            var ecrans = Serveur.Ecrans(serveur.Appareil(Serveur.Connexion("j02-club@zen.fr", "secret")));
            Assert.StartsWith("== MainPage ==", ecrans.Last());
            // The account pseudo "JEAN CLUB" is shown as "Jean Club", so the first tab shows a
            // reformatted name.
            Assert.Contains("label: Jean Club", ecrans.Last());
            Assert.Contains("Mes badges", ecrans.Last());

            var donnees = serveur.NouveauDossier();
            // "check checkbox" ticks "Se souvenir" before logging in, in a data folder of its own,
            // so the remembered credentials are stored there.
            ecrans = Serveur.Ecrans(serveur.Appareil("check checkbox\n" + Serveur.Connexion("j02-app@zen.fr", "secret"), "--data", donnees));
            Assert.StartsWith("== MainPage ==", ecrans.Last());
            Assert.Contains("label: Appli", ecrans.Last());

            // Third start with the same folder: the script only taps the button, so the login
            // works only if the form was refilled from the saved values.
            var sortie = serveur.Appareil("tap C'est parti !\n", "--data", donnees);
            ecrans = Serveur.Ecrans(sortie);
            // The first LoginPage screen is taken, since screens after the tap belong to the login
            // result.
            var formulaire = ecrans.First(e => e.StartsWith("== LoginPage =="));
            Assert.Contains("entry #Email: j02-app@zen.fr", formulaire);
            // The password shows one bullet per character: "secret" has six letters, hence six
            // bullets.
            Assert.Contains("entry #Password: ••••••", formulaire);
            Assert.Contains("checkbox #checkbox: [x]", formulaire);
            Assert.StartsWith("== MainPage ==", ecrans.Last());
        }

        [Fact]
        public void Chaque_erreur_de_connexion_montre_son_message_et_le_non_abonne_va_vers_l_adhesion()
        {
            serveur.Compte("j02e-club@zen.fr", "secret", "Club", "--club");
            serveur.Compte("j02e-invite@zen.fr", "secret", "Invite", "--club", "--invite");
            serveur.Compte("j02e-app@zen.fr", "secret", "Appli", "--app", "--subscribed");
            // Four accounts cover an active club member, an inactive club guest, a subscribed app
            // user and an app user with no subscription.
            serveur.Compte("j02e-nonabo@zen.fr", "secret", "Nonabo", "--app");

            // Dans une même session : les essais précédents ne changent pas le message du suivant
            var sortie = serveur.Appareil(
                "tap C'est parti !\nanswer Fermer\n"
                + "type Email pas-un-email\ntap C'est parti !\nanswer Fermer\n"
                + "type Email j02e-club@zen.fr\ntap C'est parti !\nanswer Fermer\n"
                + "type Password faux\ntap C'est parti !\nanswer Fermer\n"
                + Serveur.Connexion("j02e-inconnu@zen.fr", "secret") + "answer Fermer\n"
                + Serveur.Connexion("j02e-invite@zen.fr", "secret") + "answer Fermer\n"
                + Serveur.Connexion("j02e-app@zen.fr", "faux") + "answer Fermer\n"
                + Serveur.Connexion("j02e-nonabo@zen.fr", "secret") + "answer OK\n");

            // Splitting on each "> tap C'est parti !" line and skipping the text before the first
            // gives one segment per attempt; eight taps give eight segments.
            var essais = Regex.Split(sortie, "^> tap C'est parti !$", RegexOptions.Multiline).Skip(1).ToList();
            // Expected messages for attempts one to seven: empty form, malformed email, valid
            // email without password, wrong club password, unknown email, inactive guest, wrong
            // app password; the eighth is checked apart.
            var messages = new[] {
                "Aucun email n'a été entré.",
                "L'adresse email fournie ne semble pas valide.",
                "Aucun mot de passe n'a été entré.",
                "Le mot de passe ne correspond pas à l'email utilisé.",
                "Cet email n'a pas été trouvé dans notre base de données.",
                "Votre accès club n'est pas actif.",
                "Le mot de passe ne correspond pas à l'email utilisé.",
            };
            Assert.True(essais.Count == 8, sortie);
            for (int i = 0; i < messages.Length; i++)
            {
                // The message must sit on the indented line right after the "Problème !" title, so
                // a stale message from an earlier attempt would fail here.
                Assert.True(essais[i].Contains("alert: Problème !\n    " + messages[i]), essais[i]);
                Assert.DoesNotContain("alert: Echec !", essais[i]);
                Assert.DoesNotContain("== MainPage ==", essais[i]);
            }
            // The unsubscribed user gets "Echec !" instead, the subscriptions page is opened, and
            // MainPage never shows.
            Assert.Contains("alert: Echec !\n    Ton abonnement ne semble plus actif !", essais[7]);
            Assert.Contains("[device] open https://www.club-tonus.example/nos-abonnements", essais[7]);
            Assert.DoesNotContain("== MainPage ==", essais[7]);
        }

        [Fact]
        public void Mot_de_passe_oublie_ouvre_l_adresse_de_chaque_reponse()
        {
            // Three taps on "Mot de passe oublié", each answering the action sheet differently;
            // the last cancels.
            var sortie = serveur.Appareil(
                "tap Mot de passe oublié\nanswer Je suis abonné Club Tonus ou Google Play\n"
                + "tap Mot de passe oublié\nanswer Je suis abonné par mon club\n"
                + "tap Mot de passe oublié\nanswer Annuler\n");

            Assert.Contains("sheet: Réinitialisation du mot de passe !", sortie);
            var ouvertes = Regex.Matches(sortie, @"^\[device\] open (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            // Exactly two URLs in this order: the cancelled sheet must open nothing.
            Assert.Equal(new[] { "https://www.club-tonus.example/mon-compte/lost-password",
                "https://www.club-tonus.example/clubs/lost_password.php" }, ouvertes);
        }

        [Fact]
        public void Infos_mises_en_garde_et_leurs_liens_confidentialite_les_trois_contacts_puis_retour()
        {
            // Opens InfoPage by its icon, then MisesEnGardePage and its two links, goes back with
            // the chevron, then taps the privacy link, the three contact entries, and presses
            // back.
            var sortie = serveur.Appareil(
                "tap ZENRAREN.Images.Icones.info.png\n"
                + "tap Mises en garde relatives à l'utlisation de l'application\n"
                + "tap https://www.mangerbouger.fr/\ntap https://www.club-sante.example/conditions-generales-de-ventes\n"
                + "tap ZENRAREN.Images.Icones.chevron-gauche.png\n"
                + "tap Politique de confidentialité\ntap Nous contacter\ntap Contacter #1\ntap Contacter #2\nback\n");

            var ecrans = Serveur.Ecrans(sortie);
            Assert.Contains(ecrans, e => e.StartsWith("== InfoPage ==") && e.Contains("Crédits"));
            Assert.Contains(ecrans, e => e.StartsWith("== MisesEnGardePage ==") && e.Contains("label #CgvUrl: https://www.club-sante.example/conditions-generales-de-ventes"));
            var ouvertes = Regex.Matches(sortie, @"^\[device\] open (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            // Six openings in order: the two links of MisesEnGardePage, the privacy page, then the
            // three contact mails; the first link tapped shows www but the address opened has
            // none.
            Assert.Equal(new[] { "https://mangerbouger.fr/", "https://www.club-sante.example/conditions-generales-de-ventes",
                "https://www.fitness-club.example/mentions-legales", "mailto:contact@fitness-club.example",
                "mailto:dev@app-studio.example", "mailto:contact@web-agency.example" }, ouvertes);
            // Output from the chevron tap onwards: the first screen that is not MisesEnGardePage
            // must be InfoPage, proving the chevron goes back one page.
            var chevron = sortie.Substring(sortie.IndexOf("> tap ZENRAREN.Images.Icones.chevron-gauche.png"));
            Assert.StartsWith("== InfoPage ==", Serveur.Ecrans(chevron).First(e => !e.StartsWith("== MisesEnGardePage ==")));
            // The final back from InfoPage returns to the login page.
            Assert.StartsWith("== LoginPage ==", ecrans.Last());
        }
    }
}
