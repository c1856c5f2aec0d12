// Job 1, démarrage (App, InitialisationPage) : vérification de la version, téléchargement du
// contenu dans le dossier de données de l'app (ou la copie locale quand la version n'a pas changé),
// phrase de motivation, puis la page de connexion. Sans réseau, ou sur une erreur du serveur :
// l'alerte, et "Réessayer" relance la page.
using System.IO;
using System.Linq;
using Xunit;

namespace ZENRAREN.Tests
{
    /// <summary>
    /// Shares the Serveur fixture with the other classes in the "Serveur" collection, and xUnit
    /// does not run classes of one collection in parallel.
    /// </summary>
    [Collection("Serveur")]
    public class Job01DemarrageTests
    {
        readonly Serveur serveur;

        public Job01DemarrageTests(Serveur serveur) { this.serveur = serveur; }

        [Fact]
        public void Le_contenu_est_telecharge_puis_la_connexion_s_affiche_et_le_demarrage_suivant_lit_la_copie_locale()
        {
            // A fresh data folder makes the first start find no local content, so it must
            // download; the second start reuses this folder.
            var donnees = serveur.NouveauDossier();
            var sortie = serveur.Appareil("", "--data", donnees);

            var ecrans = Serveur.Ecrans(sortie);
            // The whole device output is the failure message, so a wrong screen count shows
            // everything that was printed.
            Assert.True(ecrans.Count == 2, sortie);
            Assert.StartsWith("== InitialisationPage ==", ecrans[0]);
            Assert.Contains("Préparation de la séance de sport...", ecrans[0]);
            Assert.Contains("Apparemment, il est en train d'enfiler sa nouvelle tenue.", ecrans[0]);
            Assert.Contains("C'est bon. Tout est prêt, la séance peut démarrer...", ecrans[0]);
            Assert.StartsWith("== LoginPage ==", ecrans[1]);
            Assert.Contains("C'est parti !", ecrans[1]);
            Assert.Contains("Téléchargement MAJ effectué", sortie);
            Assert.Contains("Phrase de motivation: " + Serveur.Contenu("motivation"), sortie);
            // The downloaded content must sit byte for byte under local/BRANOREX in the data
            // folder, matching what the server returns.
            var copie = Path.Combine(donnees, "local", "BRANOREX", "app_content.json");
            Assert.Equal(Serveur.Contenu("app_content.json"), File.ReadAllText(copie));

            // Same data folder again: the version is unchanged, so the app parses the local copy
            // instead of downloading, and the motivation text differs.
            sortie = serveur.Appareil("", "--data", donnees);
            ecrans = Serveur.Ecrans(sortie);
            Assert.True(ecrans.Count == 2, sortie);
            Assert.Contains("Allez, on se concentre, le coach vient d'arriver.", ecrans[0]);
            Assert.DoesNotContain("Téléchargement MAJ effectué", sortie);
            Assert.Contains("Fichier local correctement parsé", sortie);
            Assert.StartsWith("== LoginPage ==", ecrans[1]);
        }

        [Fact]
        public void Une_erreur_du_serveur_sur_la_version_ou_le_contenu_montre_l_alerte()
        {
            // The second argument names the request that fails with 500; a failing version check
            // gives code -1, a failing content download gives code -3.
            var sortie = serveur.Appareil("", "--server", serveur.Panne(500, "/app/json/update"));
            var ecran = Serveur.Ecrans(sortie).Last();
            Assert.Contains("alert: Oups!", ecran);
            Assert.Contains("(erreur code -1)", ecran);

            ecran = Serveur.Ecrans(serveur.Appareil("", "--server", serveur.Panne(500, "/app/json/app_content.json"))).Last();
            // No closing parenthesis, so the check still passes whatever follows the code inside
            // the brackets.
            Assert.Contains("(erreur code -3", ecran);
        }

        [Fact]
        public void Sans_reseau_l_alerte_s_affiche_et_Reessayer_relance_la_page()
        {
            // The input script answers the offline alert with its "Réessayer" button.
            var sortie = serveur.Appareil("answer Réessayer\n", "--offline");

            var ecrans = Serveur.Ecrans(sortie);
            // Three screens: the page showing the alert, the same page once the alert is answered,
            // then a new InitialisationPage that shows the alert again because the device is still
            // offline.
            Assert.True(ecrans.Count == 3, sortie);
            Assert.StartsWith("== InitialisationPage ==", ecrans[0]);
            Assert.Contains("alert: Attention", ecrans[0]);
            Assert.Contains("nécessite une connexion internet", ecrans[0]);
            Assert.Contains("[Réessayer]", ecrans[0]);
            // La page répondue s'en va (son dernier aspect), une nouvelle montre à nouveau l'alerte
            Assert.StartsWith("== InitialisationPage ==", ecrans[1]);
            Assert.DoesNotContain("alert:", ecrans[1]);
            Assert.StartsWith("== InitialisationPage ==", ecrans[2]);
            Assert.Contains("alert: Attention", ecrans[2]);
            // The answer must hit a real button of the dialog.
            Assert.DoesNotContain("[device] the dialog has no button", sortie);
        }
    }
}
