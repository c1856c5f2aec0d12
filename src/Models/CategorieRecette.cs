/*
 * Record that Recette.Categorie points at by Id, found through Donnees.CategorieRecette.
 */
namespace ZENRAREN.Models
{
    public class CategorieRecette
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        public string ImageFull { get; set; }
    }
}
