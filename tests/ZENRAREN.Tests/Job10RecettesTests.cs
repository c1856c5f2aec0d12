// Job 10, recettes sur le téléphone (RecettesView, RecettesListeView, RecetteView) : l'onglet par
// repas et par thématique avec le nombre de recettes de chacun ; la liste d'une catégorie ou d'un
// thème avec ses marques de favori ; la page de la recette ; le favori après confirmation, la marque
// de la liste qui suit ; retour. Puis les règles : drapeaux de thématique, étapes vides sautées,
// favoris des recettes tenus à part de ceux des séances.
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace ZENRAREN.Tests
{
    [Collection("Serveur")]
    public class Job10RecettesTests
    {
        readonly Serveur serveur;

        public Job10RecettesTests(Serveur serveur) { this.serveur = serveur; }

        // Un abonné de l'app neuf, connecté, puis les commandes données
        string Connecte(string email, string commandes)
        {
            serveur.Compte(email, "secret", "Gourmand", "--app", "--subscribed");
            return serveur.Appareil(Serveur.Connexion(email) + commandes);
        }

        // Le premier écran imprimé après la n-ième fois que la commande a été passée
        static string Apres(string sortie, string commande, int fois = 1) => Serveur.Ecrans(Serveur.Suite(sortie, commande, fois))[0];

        // La rangée d'une liste : de son nom jusqu'à la flèche de la rangée suivante ou aux onglets
        static string Rangee(string ecran, string nom) =>
            Regex.Match(ecran, "^label: " + Regex.Escape(nom) + "$.*?(?=fleche\\.png|TabBar)", RegexOptions.Multiline | RegexOptions.Singleline).Value;

        [Fact]
        public void Par_repas_par_thematique_la_liste_la_page_et_le_favori_suivi_par_la_liste()
        {
            var sortie = Connecte("job10-parcours@zen.fr",
                "tap tab_recettes.png\nwait 500\ntap Par thématique\nwait 500\ntap Workout\ntap Poulet rôti et quinoa\n"
                + "tap favori.png\nanswer Oui\nback\n"
                + "tap Poulet rôti et quinoa\ntap favori.png\nanswer Oui\ntap chevron-gauche.png\ntap chevron-gauche.png\n");

            // Les catégories, puis les thèmes, chacun avec son nombre de recettes
            var repas = Apres(sortie, "wait 500");
            Assert.Contains("label: Plats\nlabel: 5 recettes\n", repas);
            Assert.Contains("label: Petits-déjeuners\nlabel: 3 recettes\n", repas);
            Assert.DoesNotContain("Accompagnements", repas);
            Assert.Contains("label: Workout\nlabel: 2 recettes\n", Apres(sortie, "wait 500", 2));

            var liste = Apres(sortie, "tap Workout");
            Assert.Contains("label: Workout\n", liste);
            Assert.Contains("label: Poulet rôti et quinoa\nlabel: 450 Kcal.\nlabel: 2 p.\nlabel: 35 mn\n", liste);
            Assert.Contains("label: Energy balls dattes-amandes\n", liste);
            Assert.DoesNotContain("favori.png", liste);

            var page = Apres(sortie, "tap Poulet rôti et quinoa");
            foreach (var ligne in new[] { "image: https://www.vitalis.example/app/gestion/assets/uploads/images/resized/poulet-quinoa.jpg",
                "label: Poulet rôti et quinoa", "label: Sans gluten", "label: Plats", "label: Personnes : 2 pers.",
                "label: Préparation : 10 mn", "label: Cuisson : 25 mn", "label: Protéines +", "label: Famille",
                "label: Lipides\nlabel: 9 g", "label: Calories\nlabel: 450 kcal",
                "label: Etape 4\nlabel: Servir sur le quinoa.", "label: Astuce\nlabel: Remplacez le poulet par de la dinde pour varier." })
                Assert.Contains(ligne + "\n", page);
            Assert.Matches("label: Blanc de poulet\nlabel: .*\nlabel: 300 g\n", page);   // nom | quantité

            Assert.Contains("Ajouter cette recette aux favoris ?", Apres(sortie, "tap favori.png"));
            liste = Apres(sortie, "back");
            Assert.Contains("favori.png", Rangee(liste, "Poulet rôti et quinoa"));
            Assert.DoesNotContain("favori.png", Rangee(liste, "Energy balls dattes-amandes"));

            Assert.Contains("Retirer cette recette des favoris ?", Apres(sortie, "tap favori.png", 2));
            liste = Apres(sortie, "tap chevron-gauche.png");
            Assert.Contains("label: Energy balls dattes-amandes\n", liste);
            Assert.DoesNotContain("favori.png", liste);
            Assert.Contains("label: Entre amis\nlabel: 2 recettes\n", Apres(sortie, "tap chevron-gauche.png", 2));
        }

        // Les drapeaux Icones choisissent les thèmes, dans l'ordre de nomTheme, pour la liste d'un
        // thème comme pour la page ; une étape vide n'est pas montrée, une astuce vide non plus
        [Fact]
        public void Les_drapeaux_font_les_themes_et_les_etapes_vides_sont_sautees()
        {
            var sortie = Connecte("job10-themes@zen.fr",
                "tap tab_recettes.png\nwait 500\ntap Par thématique\nwait 500\ntap Entre amis\ntap Houmous et bâtonnets de légumes\n");

            var liste = Apres(sortie, "tap Entre amis");
            Assert.Equal(2, Regex.Matches(liste, "fleche\\.png").Count);
            Assert.Contains("label: Mousse au chocolat légère\n", liste);
            Assert.Contains("label: Houmous et bâtonnets de légumes\n", liste);

            var page = Apres(sortie, "tap Houmous et bâtonnets de légumes");
            foreach (var theme in new[] { "Vegan", "A emporter", "Entre amis" })
                Assert.Contains("label: •\nlabel: " + theme + "\n", page);
            foreach (var theme in new[] { "IG bas", "Protéines +", "10 mn.", "Workout", "Famille" })
                Assert.DoesNotContain("label: " + theme + "\n", page);
            Assert.Contains("label: Etape 3\nlabel: Servir le houmous avec les bâtonnets.\n", page);
            Assert.DoesNotContain("Etape 4", page);
            Assert.DoesNotContain("Astuce", page);
        }

        // La recette 5 en favori ne marque pas la séance 5, la séance 6 en favori ne marque pas la
        // recette 6 (l'onglet Recettes, touché, revient à sa racine : la liste des plats est relue)
        [Fact]
        public void Les_favoris_des_recettes_sont_tenus_a_part_de_ceux_des_seances()
        {
            var sortie = Connecte("job10-favoris@zen.fr",
                "tap tab_recettes.png\nwait 500\ntap Plats\ntap Poulet rôti et quinoa\ntap favori.png\nanswer Oui\n"
                + "tap tab_seances.png\ntap Renforcement\nwait 500\ntap Abdos-fessiers\ntap (Sophie L.)\ntap favori.png\nanswer Oui\n"
                + "tap tab_recettes.png\nwait 500\ntap Plats\n");

            var seances = Apres(sortie, "tap Abdos-fessiers");
            Assert.Contains("Niveau 1 - #1", seances);
            Assert.DoesNotContain("favori.png", seances);
            Assert.Contains("Ajouter cette séance aux favoris ?", Apres(sortie, "tap favori.png", 2));

            var plats = Apres(sortie, "tap Plats", 2);
            Assert.Contains("favori.png", Rangee(plats, "Poulet rôti et quinoa"));
            Assert.DoesNotContain("favori.png", Rangee(plats, "Saumon vapeur et brocolis"));
            Assert.Single(Regex.Matches(plats, "favori\\.png"));
        }
    }
}
