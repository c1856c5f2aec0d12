/*
 * Data record with an integer Id and a Nom, found by Id through Donnees.Accessoire.
 */
namespace ZENRAREN.Models
{
    public class Accessoire
    {
        public int Id { get; set; }
        public string Nom { get; set; }
    }
}
