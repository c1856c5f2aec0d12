/*
 * Record grouped by Type: Donnees.CategoriesSeanceType filters on it, and Seance.Categorie points
 * at Id.
 */
using System;

namespace ZENRAREN.Models
{
    public class CategorieSeance
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        public int Type { get; set; }
        public string Image { get; set; }
        public string ImageFull { get; set; }
    }
}
