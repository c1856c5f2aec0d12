using System.Collections.Generic;

namespace ZENRAREN.Models
{
    /// <summary>
    /// Le catalogue des badges. Les ids sont ceux gardés dans la donnée "Badges" : ne jamais les
    /// changer. Les images sont sous Images/Succes/.
    /// </summary>
    public class Succes
    {
        private readonly List<Badge> badges = new List<Badge>
        {
            // Variété : la première séance terminée compte 1 catégorie, d'où "Premier pas".
            new Badge(1, "Premier pas", "Tu as terminé ta première séance.", "premier_pas.png", new BadgeCondition(ConditionType.VarieteCategorieSeance, 1)),
            new Badge(2, "Curieux", "Tu as fait des séances de 3 catégories différentes.", "curieux.png", new BadgeCondition(ConditionType.VarieteCategorieSeance, 3)),
            new Badge(3, "Touche-à-tout", "Tu as fait des séances de 5 catégories différentes.", "touche_a_tout.png", new BadgeCondition(ConditionType.VarieteCategorieSeance, 5)),
            // Heures de fitness cumulées
            new Badge(4, "Première heure", "Tu as cumulé 1 heure de fitness.", "heures_1.png", new BadgeCondition(ConditionType.HeuresFitness, 1)),
            new Badge(5, "Dix heures", "Tu as cumulé 10 heures de fitness.", "heures_10.png", new BadgeCondition(ConditionType.HeuresFitness, 10)),
            new Badge(6, "Cinquante heures", "Tu as cumulé 50 heures de fitness.", "heures_50.png", new BadgeCondition(ConditionType.HeuresFitness, 50)),
            // Calories brûlées au total
            new Badge(7, "Brûleur", "Tu as brûlé 1 000 calories.", "calories_1000.png", new BadgeCondition(ConditionType.CaloriesPerdues, 1000)),
            new Badge(8, "Fournaise", "Tu as brûlé 10 000 calories.", "calories_10000.png", new BadgeCondition(ConditionType.CaloriesPerdues, 10000)),
            // Séances dans la même semaine
            new Badge(9, "Régulier", "Tu as fait 3 séances dans la même semaine.", "semaine_3.png", new BadgeCondition(ConditionType.SeancesParSemaine, 3)),
            new Badge(10, "Infatigable", "Tu as fait 5 séances dans la même semaine.", "semaine_5.png", new BadgeCondition(ConditionType.SeancesParSemaine, 5)),
            // Séances dans le mois
            new Badge(11, "Mois actif", "Tu as fait 10 séances dans le mois.", "mois_10.png", new BadgeCondition(ConditionType.SeancesParMois, 10)),
            new Badge(12, "Mois de champion", "Tu as fait 20 séances dans le mois.", "mois_20.png", new BadgeCondition(ConditionType.SeancesParMois, 20)),
            // Séances d'une même catégorie (valeur2 à 0 : n'importe laquelle)
            new Badge(13, "Spécialiste", "Tu as fait 5 séances de la même catégorie.", "categorie_5.png", new BadgeCondition(ConditionType.SeancesMemeCategorie, 5)),
            new Badge(14, "Expert", "Tu as fait 20 séances de la même catégorie.", "categorie_20.png", new BadgeCondition(ConditionType.SeancesMemeCategorie, 20)),
            // Programmes terminés
            new Badge(15, "Premier programme", "Tu as terminé ton premier programme.", "programme_1.png", new BadgeCondition(ConditionType.NombreProgrammes, 1)),
            new Badge(16, "Marathonien", "Tu as terminé 3 programmes.", "programme_3.png", new BadgeCondition(ConditionType.NombreProgrammes, 3))
        };

        /// <summary>
        /// Le badge de cet id, null s'il n'existe pas.
        /// </summary>
        public Badge GetBadge(int id)
        {
            return badges.Find(b => b.id == id);
        }

        /// <summary>
        /// Tous les badges dont le déclencheur est atteint par la condition réalisée, déjà acquis
        /// ou non : l'appelant écarte ceux qu'il a.
        /// </summary>
        public List<Badge> TesteSucces(BadgeCondition conditionRealisee)
        {
            return badges.FindAll(b => b.EstObtenu(b, conditionRealisee, b.declencheur));
        }
    }
}
