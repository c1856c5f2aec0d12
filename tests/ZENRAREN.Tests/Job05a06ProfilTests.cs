// Jobs 5 et 6 sur le téléphone : les onglets et le retour (MainPage, MainViewModel), le profil
// (ProfilView, InfosUserPage, MiniProfil, BadgePage). Puis les règles : couleurs de l'IMC, le
// premier poids comme base de la variation, un champ vide ou une photo non choisie ne change rien,
// les données de chaque utilisateur sous ses propres clés, la page courante après un retour.
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZENRAREN.Tests
{
    [Collection("Serveur")]
    public class Job05a06ProfilTests
    {
        readonly Serveur serveur;

        public Job05a06ProfilTests(Serveur serveur) { this.serveur = serveur; }

        string Abonne(string email, string pseudo = "Sportif")
        {
            serveur.Compte(email, "secret", pseudo, "--app", "--subscribed");
            return serveur.NouveauDossier();
        }

        const string Edite = "tap PhotoProfil\n";

        [Fact]
        public void Job5_les_onglets_montrent_leur_racine_et_retour_revient_a_la_page_precedente_de_l_onglet()
        {
            var sortie = serveur.Connecte("j05-onglets@zen.fr", Abonne("j05-onglets@zen.fr"),
                "tap tab_programmes.png\ntap tab_seances.png\ntap HIIT\ntap Niveau 1\nback\nback\nback\n"
                + "tap HIIT\ntap tab_recettes.png\ntap tab_seances.png\ntap tab_profil.png\n");

            Assert.Contains("label: Tous nos programmes", Serveur.Apres(sortie, "tap tab_programmes.png"));
            Assert.Contains("label: Cardio boxe", Serveur.Apres(sortie, "tap tab_seances.png"));
            Assert.Contains("label: Niveau 2 - #2", Serveur.Apres(sortie, "tap HIIT"));
            Assert.Contains("label: Avec Julie Martin", Serveur.Apres(sortie, "tap Niveau 1"));
            // Retour : la liste, puis la racine de l'onglet, puis rien de plus (l'app reste à l'écran)
            Assert.Contains("label: Niveau 2 - #2", Serveur.Apres(sortie, "back", 1));
            Assert.Contains("Apparition du contenu ZENRAREN.Views.SeancesListeView", Serveur.Suite(sortie, "back", 1));
            Assert.Contains("label: Cardio boxe", Serveur.Apres(sortie, "back", 2));
            Assert.Contains("label: Cardio boxe", Serveur.Apres(sortie, "back", 3));
            Assert.DoesNotContain("the app leaves the screen", sortie);
            // Le chargeur s'est fermé à chaque fois : les onglets répondent encore, et un onglet
            // quitté sur une sous-page revient à sa racine
            Assert.Contains("label: Par repas", Serveur.Apres(sortie, "tap tab_recettes.png"));
            var seances = Serveur.Apres(sortie, "tap tab_seances.png", 2);
            Assert.Contains("label: Cardio boxe", seances);
            Assert.DoesNotContain("Niveau 1", seances);
            Assert.Contains("label: Sportif", Serveur.Apres(sortie, "tap tab_profil.png"));
        }

        [Fact]
        public void Job6_le_profil_ses_liens_ses_badges_et_l_edition_avec_photo_et_image()
        {
            var fichiers = serveur.NouveauDossier();
            string selfie = Path.Combine(fichiers, "selfie.jpg"), image = Path.Combine(fichiers, "galerie.png");
            File.WriteAllText(selfie, "jpeg");
            File.WriteAllText(image, "png");
            var donnees = Abonne("j06-profil@zen.fr");
            var sortie = serveur.Connecte("j06-profil@zen.fr", donnees,
                "tap Signaler un bug\ntap Aucune séance programmée\ntap tab_profil.png\n"
                + "tap Je démarre un nouveau programme\ntap Remise en forme express\ntap Commencer\nwait 1000\n"
                + "tap tab_profil.png\ntap Remise en forme express\ntap tab_profil.png\ntap HIIT express #1\n"
                + "tap app_get_video_thumb\nwait 4000\ntap Séance terminée\nback\ntap tab_profil.png\ntap premier_pas\nback\n"
                + Edite + "type Pseudo Zorro\ntype Taille 180\ntype Poids 72.5\ntap Enregistrer\n"
                + Edite + "tap Selfie\nback\n" + Edite + "tap Fichier\ntap chevron-gauche\ntap tab_seances.png\n",
                "--camera", selfie, "--gallery", image);

            var profil = Serveur.Apres(sortie, "tap C'est parti !");
            foreach (var ligne in new[] { "image #PhotoProfil: ZENRAREN.Images.portrait-default.png", "label: Sportif", "label: taille nc",
                "label: poids nc", "label: IMC\nlabel: -\n", "label: Je démarre un nouveau programme...", "label: Aucune séance programmée",
                "label: Aucun badge pour le moment" })
                Assert.Contains(ligne, profil);
            Assert.Contains("[device] open mailto:contact@fitness-club.example?subject=Signalement%20d%27erreur%20%3A%20profil", sortie);
            // Sans programme, les deux cadres ouvrent leur onglet
            Assert.Contains("label: Cardio boxe", Serveur.Apres(sortie, "tap Aucune séance programmée"));
            Assert.Contains("label: Tous nos programmes", Serveur.Apres(sortie, "tap Je démarre un nouveau programme"));
            // Le programme en cours et la séance du jour, chacun ouvre sa page
            profil = Serveur.Apres(sortie, "tap tab_profil.png", 2);
            Assert.Contains("label: Remise en forme express", profil);
            Assert.Contains("label: HIIT express #1", profil);
            Assert.Contains("label: Continuer", Serveur.Apres(sortie, "tap Remise en forme express", 2));
            Assert.Contains("label: Avec Julie Martin", Serveur.Apres(sortie, "tap HIIT express #1"));
            // La séance terminée : le mois compte 1 séance et 120 calories, le badge gagné est listé
            Assert.Contains("label #Titre: PREMIER PAS", Serveur.Apres(sortie, "tap Séance terminée"));
            profil = Serveur.Apres(sortie, "tap tab_profil.png", 4);
            Assert.Contains("label: 120\nlabel: calories\nlabel: 1\nlabel: séances", profil);
            Assert.Contains("image: ZENRAREN.Images.Succes.premier_pas.png", profil);
            Assert.DoesNotContain("Aucun badge", profil);
            var badge = Serveur.Apres(sortie, "tap premier_pas");
            Assert.StartsWith("== BadgePage ==", badge);
            Assert.Contains("label #Accroche: BADGE ACQUIS", badge);
            Assert.StartsWith("== MainPage ==", Serveur.Apres(sortie, "back", 2));
            // L'édition : pseudo, taille, poids ; la photo puis l'image deviennent le portrait
            Assert.Contains("label: Editer mon profil", Serveur.Apres(sortie, Edite.Trim()));
            profil = Serveur.Apres(sortie, "tap Enregistrer");
            foreach (var ligne in new[] { "label: Zorro", "label: 180 cm", "label: 72,5 kg", "label: IMC\nlabel: 22,4\n", "label: Ce mois-ci\nlabel: 0\nlabel: kg" })
                Assert.Contains(ligne, profil);
            Assert.StartsWith("== InfosUserPage ==", Serveur.Apres(sortie, "tap Selfie"));
            Assert.Contains("image #PhotoProfil: " + Path.Combine(donnees, "cache", "selfie.jpg"), Serveur.Apres(sortie, "back", 3));
            Assert.Contains("image #PhotoProfil: " + image, Serveur.Apres(sortie, "tap chevron-gauche"));
            // et le petit portrait des autres onglets (MiniProfil) le suit
            Assert.Contains("image: " + image, Serveur.Apres(sortie, "tap tab_seances.png"));
        }

        [Fact]
        public void L_IMC_prend_sa_couleur_de_sa_valeur_non_arrondie_et_attend_taille_et_poids()
        {
            var sortie = serveur.Connecte("j06-imc@zen.fr", Abonne("j06-imc@zen.fr"),
                Edite + "type Poids 70\ntap Enregistrer\nscreen colors\n" + Edite + "type Taille 180\ntap Enregistrer\nscreen colors\n"
                + Edite + "type Poids 59.9\ntap Enregistrer\nscreen colors\n" + Edite + "type Poids 81.1\ntap Enregistrer\nscreen colors\n");

            // Sans taille, pas d'IMC ; puis vert de 18,5 à 25, bleu en dessous, rouge au-dessus,
            // même quand la valeur montrée, arrondie, est 18,5 ou 25
            Assert.Contains("\nlabel: - (", Serveur.Apres(sortie, "screen colors", 1));
            Assert.Contains("label: 21,6 (#FF008000)", Serveur.Apres(sortie, "screen colors", 2));
            Assert.Contains("label: 18,5 (#FF00BFFF)", Serveur.Apres(sortie, "screen colors", 3));
            Assert.Contains("label: 25 (#FFFF0000)", Serveur.Apres(sortie, "screen colors", 4));
        }

        [Fact]
        public void Le_premier_poids_est_la_base_de_la_variation_et_rien_de_vide_ne_change_le_profil()
        {
            var donnees = Abonne("j06-poids@zen.fr");
            var sortie = serveur.Connecte("j06-poids@zen.fr", donnees,
                Edite + "type Pseudo Zorro\ntype Taille 180\ntype Poids 81.5\ntap Enregistrer\n"
                + Edite + "type Poids 80\ntap Enregistrer\n" + Edite + "tap Selfie\ntap Fichier\nback\n");

            Assert.Contains("label: Ce mois-ci\nlabel: 0\nlabel: kg", Serveur.Apres(sortie, "tap Enregistrer", 1));
            Assert.Contains("label: Ce mois-ci\nlabel: -1,5\nlabel: kg", Serveur.Apres(sortie, "tap Enregistrer", 2));
            // Ni photo ni image choisie : rien ne change, rien n'est levé
            Assert.StartsWith("== InfosUserPage ==", Serveur.Apres(sortie, "tap Fichier"));
            Assert.Contains("image #PhotoProfil: ZENRAREN.Images.portrait-default.png", Serveur.Apres(sortie, "back"));
            Assert.DoesNotContain("Erreur", Serveur.Suite(sortie, "tap Selfie") + Serveur.Suite(sortie, "tap Fichier"));

            // Au démarrage suivant : le pseudo est resté, bien que le champ soit laissé vide la 2e fois
            var profil = Serveur.Apres(serveur.Connecte("j06-poids@zen.fr", donnees, ""), "tap C'est parti !");
            foreach (var ligne in new[] { "label: Zorro", "label: 180 cm", "label: 80 kg", "label: IMC\nlabel: 24,7\n", "label: Ce mois-ci\nlabel: -1,5\nlabel: kg" })
                Assert.Contains(ligne, profil);
        }

        [Fact]
        public void Deux_utilisateurs_d_un_appareil_gardent_chacun_leur_profil()
        {
            var fichiers = serveur.NouveauDossier();
            string image = Path.Combine(fichiers, "galerie.png");
            File.WriteAllText(image, "png");
            var donnees = Abonne("j06-alice@zen.fr", "Alice");
            serveur.Compte("j06-bruno@zen.fr", "secret", "Bruno", "--app", "--subscribed");

            serveur.Connecte("j06-alice@zen.fr", donnees, Edite + "type Pseudo Ali\ntype Taille 170\ntype Poids 80\ntap Enregistrer\n" + Edite + "tap Fichier\nback\n",
                "--gallery", image);
            // Bruno sur le même téléphone : son profil est vierge, et son premier poids est sa propre base
            var sortie = serveur.Connecte("j06-bruno@zen.fr", donnees, Edite + "type Poids 60\ntap Enregistrer\n");
            var profil = Serveur.Apres(sortie, "tap C'est parti !");
            foreach (var ligne in new[] { "image #PhotoProfil: ZENRAREN.Images.portrait-default.png", "label: Bruno", "label: taille nc", "label: poids nc" })
                Assert.Contains(ligne, profil);
            Assert.Contains("label: 60 kg", Serveur.Apres(sortie, "tap Enregistrer"));
            Assert.Contains("label: Ce mois-ci\nlabel: 0\nlabel: kg", Serveur.Apres(sortie, "tap Enregistrer"));
            // Alice retrouve le sien
            profil = Serveur.Apres(serveur.Connecte("j06-alice@zen.fr", donnees, ""), "tap C'est parti !");
            foreach (var ligne in new[] { "image #PhotoProfil: " + image, "label: Ali", "label: 170 cm", "label: 80 kg", "label: IMC\nlabel: 27,7\n" })
                Assert.Contains(ligne, profil);
        }

        [Fact]
        public void Apres_un_retour_la_page_courante_est_celle_montree_meme_apres_un_aller_retour()
        {
            var sortie = serveur.Connecte("j05-retour@zen.fr", Abonne("j05-retour@zen.fr"),
                "tap tab_seances.png\ntap HIIT\nback\ntap Cardio boxe\ntap Niveau 2 - #1\nback\n");

            Assert.Contains("label: Avec Karim", Serveur.Apres(sortie, "tap Niveau 2 - #1"));
            var retour = Serveur.Suite(sortie, "back", 2);
            Assert.Contains("Apparition du contenu ZENRAREN.Views.SeancesListeView", retour);
            Assert.Contains("label: Cardio boxe", Serveur.Ecrans(retour).Last());
        }
    }
}
