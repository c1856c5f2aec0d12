/*
 * Programme.Jours lists Jour Ids; each Jour holds twelve integer slots in four groups (PetitDej,
 * Dejeuner, Collation, Diner) plus Seance and Note. ShoppingViewModel reads a slot as a Recette Id
 * only when it is above zero.
 */
namespace ZENRAREN.Models
{
    public class Jour
    {
        public int Id { get; set; }
        public int PetitDej { get; set; }
        public int PetitDej2 { get; set; }
        public int PetitDej3 { get; set; }
        public int Dejeuner { get; set; }
        public int Dejeuner2 { get; set; }
        public int Dejeuner3 { get; set; }
        public int Collation { get; set; }
        public int Collation2 { get; set; }
        public int Collation3 { get; set; }
        public int Diner { get; set; }
        public int Diner2 { get; set; }
        public int Diner3 { get; set; }
        public int Seance { get; set; }
        public string Note { get; set; }
    }
}
