/*
 * Record found by Id through Donnees.Ingredient; the shopping list in ShoppingViewModel reads only
 * its Nom and takes quantities from the recipe's PoidsInfo.
 */
namespace ZENRAREN.Models
{
    public class Ingredient
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        public bool Allergene { get; set; }
        public string BasePoids { get; set; }
        public int Calories { get; set; }
        public float Lipides { get; set; }
        public float Glucides { get; set; }
        public float Proteines { get; set; }
        public string Alternative { get; set; }
        public string Descriptif { get; set; }
    }
}
