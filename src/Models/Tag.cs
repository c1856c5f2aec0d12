/*
 * Holds a tag as an integer Id paired with its Nom text.
 */
namespace ZENRAREN.Models
{
    public class Tag
    {
        public int Id { get; set; }
        public string Nom { get; set; }
    }
}
