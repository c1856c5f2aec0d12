/*
 * Record whose Ingredients and PoidsInfo run in step: ShoppingViewModel reads PoidsInfo[j] as the
 * quantity text for Ingredients[j], so PoidsInfo must be at least as long. Categorie may list
 * several category Ids, and Icones is a flag array indexed by theme number in
 * Donnees.RecettesTheme.
 */
namespace ZENRAREN.Models
{
    public class Recette
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        /// <summary>
        /// Complement recipes are left out of Donnees.RecettesCategorie and appear under their own
        /// name in the shopping list.
        /// </summary>
        public bool Complement { get; set; }
        public int[] Categorie { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Adds the .jpg extension to Image.
        /// </summary>
        public string ImagePath { get { return "https://www.vitalis.example/app/gestion/assets/uploads/images/resized/" + Image + ".jpg"; } }
        public string Video { get; set; }
        public string Personnes { get; set; }
        public int Preparation { get; set; }
        public int Cuisson { get; set; }
        public int[] Ingredients { get; set; }
        public string[] PoidsInfo { get; set; }
        public int[] Poids { get; set; }
        public string Etape1 { get; set; }
        public string Etape2 { get; set; }
        public string Etape3 { get; set; }
        public string Etape4 { get; set; }
        public string Etape5 { get; set; }
        public string Note { get; set; }
        public bool[] Icones { get; set; }
        public int[] Tags { get; set; }
        public int Calories { get; set; }
        public float Lipides { get; set; }
        public float Glucides { get; set; }
        public float Proteines { get; set; }
    }
}
