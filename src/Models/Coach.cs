/*
 * Record that Seance.Coach points at by Id, found through Donnees.Coach.
 */
namespace ZENRAREN.Models
{
    public class Coach
    {
        public int Id { get; set; }
        public string Nom { get; set; }
    }
}
