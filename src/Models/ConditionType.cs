namespace ZENRAREN.Models
{
    /// <summary>
    /// Ce que mesure une BadgeCondition. Pour SeancesMemeCategorie, valeur2 est l'id de la
    /// catégorie (0 : n'importe laquelle).
    /// </summary>
    public enum ConditionType
    {
        NombreProgrammes,
        HeuresFitness,
        CaloriesPerdues,
        SeancesMemeCategorie,
        SeancesParSemaine,
        SeancesParMois,
        VarieteCategorieSeance
    }
}
