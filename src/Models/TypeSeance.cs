namespace ZENRAREN.Models
{
    /// <summary>
    /// CategorieSeance.Type donne la position (à partir de 1) de son TypeSeance.
    /// </summary>
    public class TypeSeance
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        public string Accroche { get; set; }
    }
}
